using System.Collections.Generic;

namespace TrackIS.Service.Net.Domain
{
    public class MultiGPIOPortCondition
    {
        public enum LogicalCondition
        {
            None,
            AND,
            OR
        };

        public string hostname = "";
        public int port = -1;
        public int sequence = -1;
        public long timestamp = -1;
        public bool sequenceMatters = false;
        public bool portValue = false;
        public bool portRequiredValue = false;
        public LogicalCondition condition = LogicalCondition.None;

        public static bool EvaluateConditions(List<MultiGPIOPortCondition> conditions)
        {
            // Starts true, so an empty list returns true; the first entry sets the result
            // whatever its operator.
            bool result = true;

            // Loop through each condition
            for (int i = 0; i < conditions.Count; i++)
            {
                var condition = conditions[i];

                // Evaluate the condition itself
                bool conditionResult = (condition.portValue == condition.portRequiredValue);

                // Only the immediately preceding entry is checked, and both must have
                // sequenceMatters set. It is a violation only when both sequence and timestamp are
                // lower than the previous entry's; equal values, or only one lower, still pass.
                if (condition.sequenceMatters && i > 0)
                {
                    var prevCondition = conditions[i - 1];

                    // Check if sequence is respected
                    if (prevCondition.sequenceMatters && (condition.sequence < prevCondition.sequence && condition.timestamp < prevCondition.timestamp))
                    {
                        conditionResult = false;  // Sequence violation
                    }
                }

                // Apply logical condition (AND/OR)
                if (i == 0)
                {
                    result = conditionResult;
                }
                else if (condition.condition == LogicalCondition.AND)
                {
                    // The fold runs strictly left to right with no precedence. Later entries with
                    // None are ignored.
                    result &= conditionResult;
                }
                else if (condition.condition == LogicalCondition.OR)
                {
                    result |= conditionResult;
                }
            }

            return result;
        }
    }
}
