using System;
using System.Collections.Generic;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public class SiemensInputEventGroup
    {
        public int ReadpointId { get; set; }
        public int EventInputId { get; set; }
        public string EventInputName { get; set; }
        public string LastReadValue { get; set; }
        public List<SiemensInputEvent> Events { get; set; } = new List<SiemensInputEvent>();

        /// <summary>
        /// Evaluate all events (left → right) using AND / OR in a single pass.
        /// A missing 'condition' defaults to AND for all positions.
        /// </summary>
        public bool EvaluateEventGroup()
        {
            bool? result = null; // unknown until we process the first event 

            /* ----------------------------------------------------------
             * Evaluate every event, combining them with AND / OR logic
             * ----------------------------------------------------------*/
            foreach (SiemensInputEvent ev in Events)
            {
                bool match = ev.lastReadValue == ev.siemens_data_trigger_value;

                /* Missing condition → default to AND for all positions */
                string rawOp = string.IsNullOrWhiteSpace(ev.condition)
                               ? "AND"                 // default for gaps
                               : ev.condition.ToUpperInvariant();

                if (result is null)
                {
                    result = match;          // first operand
                }
                else
                {
                    if (rawOp == "AND")
                        result &= match;     
                    else if (rawOp == "OR")
                        result |= match;
                    else
                        throw new InvalidOperationException(
                            $"Unknown condition '{ev.condition}' in event input.");
                }
            }

            return result.GetValueOrDefault();   
        }
    }


}
