/*
 * Holds one Siemens-triggered input's settings in public fields, plus the last value read and
 * whether the latest assignment changed it.
 */
using System;
using System.Collections.Concurrent;
using S7.Net;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public class SiemensInputEvent
    {
        public string siemens_IPv4;
        public bool readValueChanged { get; set; }
        private string _lastReadValue;
        public string lastReadValue
        {
            get { return _lastReadValue; }
            set {
                // While the stored value is null or empty, an assignment only stores it and leaves
                // readValueChanged as it was. After that, each assignment sets the flag to whether
                // the value differs. Example: "0", "1", "1" leave the flag unchanged, then true,
                // then false. Assigning "" flags a change and makes the next assignment count as a
                // first one.
                if (String.IsNullOrEmpty(_lastReadValue))
                {
                    _lastReadValue = value;
                }
                else
                {
                    if (_lastReadValue != value)
                    {
                        readValueChanged = true;
                        _lastReadValue = value;
                    }
                    else
                    {
                        readValueChanged = false;
                    }
                }
            }
        }
        public string siemens_field_definition;
        public VarType siemens_var_type;
        public string siemens_data_trigger_value;
        public int readpoint_id;
        public int id_event_input;
        public string readpoint_name;
        public string name;
        public bool negative_event;
        public string event_input_name;
        public string condition;
    }
}
