/*
 * Reduces an ordered list of conditions to one bool. Each entry counts as true when portValue
 * equals portRequiredValue. An entry whose sequenceMatters is set is forced false when the entry
 * just before it also has sequenceMatters set and carries a higher sequence and a later timestamp.
 * Entries are folded into the running result by their AND or OR setting, and None entries are
 * skipped.
 */
using System.Collections.Generic;

namespace TrackIS.Service.Net.Domain
{
    public class PredicateLogicalCondition
    {
        public string hostname = "";
        public int port = -1;
        public int sequence = -1;
        public long timestamp = -1;
        public bool sequenceMatters = false;
        public bool portValue = false;
        public bool portRequiredValue = false;
        public LogicalCondition condition = LogicalCondition.None;
        public enum LogicalCondition
        {
            None,
            AND,
            OR
        }

        /// <summary>
        /// The result starts true, so an empty list returns true. Example: AND false then OR true
        /// gives true&amp;false=false, then false|true=true.
        /// </summary>
        public static bool EvaluateConditions(List<PredicateLogicalCondition> conditions)
        {
            bool result = true;
            for (int i = 0; i < conditions.Count; i++)
            {
                PredicateLogicalCondition condition = conditions[i];
                bool curval = (condition.portValue == condition.portRequiredValue);

                if (condition.sequenceMatters && i > 0) //first element is skipped
                {
                    PredicateLogicalCondition prevCondition = conditions[i - 1];
                    if (prevCondition.sequenceMatters)
                    {
                        // Both sequence and timestamp must be lower to reject the entry; a lower
                        // sequence with a later timestamp still passes.
                        if (condition.sequence < prevCondition.sequence && condition.timestamp < prevCondition.timestamp) //packs are in wrong order so they cannot satisfy the predicate
                        {
                            curval = false;
                        }
                    }
                }

                // The fold runs strictly left to right with no precedence, so reordering entries
                // can change the result.
                if (condition.condition == LogicalCondition.AND)
                {
                    result &= curval;
                }
                else if (condition.condition == LogicalCondition.OR)
                {
                    result |= curval;
                }
            }
            return result;
        }
    }
}
