/*
 * Describes one GPIO port condition and folds a list of them into a single boolean. Each entry
 * compares the port's current value with its required value, may also require that it comes later
 * in sequence and time than the entry before it, and names with its Condition how it joins the
 * next entry.
 */
using System.Collections.Generic;

namespace TrackIS.Service.Net.Domain
{
    public class MultiGPIOPortCondition
    {
        public enum LogicalCondition { None, AND, OR }

        private int eventId = -1;
        private string hostname = "";
        private int port = -1;
        private int sequence = -1;
        private long timestamp = -1;
        private bool sequenceMatters = false;
        private bool portValue = false;
        private bool portRequiredValue = false;
        private LogicalCondition condition = LogicalCondition.None;

        #region Properties
        public int EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }
        public string Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }
        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
        public bool SequenceMatters
        {
            get { return sequenceMatters; }
            set { sequenceMatters = value; }
        }
        public bool PortValue
        {
            get { return portValue; }
            set { portValue = value; }
        }
        public bool PortRequiredValue
        {
            get { return portRequiredValue; }
            set { portRequiredValue = value; }
        }
        public LogicalCondition Condition
        {
            get { return condition; }
            set { condition = value; }
        }
        #endregion

        /// <summary>
        /// Combines left to right with no precedence, and an entry whose Condition is None ends the
        /// chain after it. Example: A matches with AND, B does not match with OR, C matches with
        /// None gives (true AND false) OR true = true, then stops at C. Null or empty input gives
        /// false; one entry gives whether it matches.
        /// </summary>
        public static bool EvaluateConditions(List<MultiGPIOPortCondition> conditions)
        {
            if (conditions == null || conditions.Count == 0)
                return false;

            bool result = (conditions[0].PortValue == conditions[0].PortRequiredValue);

            for (int i = 1; i < conditions.Count; i++)
            {
                MultiGPIOPortCondition current = conditions[i];
                MultiGPIOPortCondition previous = conditions[i - 1];

                bool currentMatching = (current.PortValue == current.PortRequiredValue);

                //Additional check for sequences
                if (current.SequenceMatters)
                {
                    // Both sequence and timestamp must be strictly greater than the previous
                    // entry's; equal values count as a mismatch.
                    if (!(current.Sequence > previous.Sequence && current.Timestamp > previous.Timestamp))
                    {
                        currentMatching = false;
                    }
                }

                // The joining operator comes from the previous entry. If the first entry's
                // Condition is None, nothing is combined for the second entry, and the loop still
                // goes on unless the second entry's Condition is None too.
                switch (previous.Condition)
                {
                    case LogicalCondition.AND:
                        result = result && currentMatching;
                        break;
                    case LogicalCondition.OR:
                        result = result || currentMatching;
                        break;
                    case LogicalCondition.None:
                        // Do nothing
                        break;
                }

                if (current.Condition == LogicalCondition.None) break;
            }

            return result;
        }
    }
}
