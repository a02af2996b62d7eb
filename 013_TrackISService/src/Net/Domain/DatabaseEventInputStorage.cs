/*
 * Holds database-triggered event inputs as read-only snapshots of their id, name, connection
 * string, trigger query and trigger value. The list constructor converts each event_input in
 * order, and the per-item constructor rejects any input whose event type id is not 1.
 */
using System;
using System.Collections.Generic;
using TrackIS.DataModel;

namespace TrackIS.Service.Net.Domain
{
    public class DatabaseEventInputStorage
    {
        public List<DatabaseEventInput> storage { get; set; }

        public DatabaseEventInputStorage()
        {
            storage = new List<DatabaseEventInput>();
        }

        /// <summary>
        /// A single input with another type id throws ArgumentException, so the whole conversion
        /// fails and no partly filled storage is returned.
        /// </summary>
        public DatabaseEventInputStorage(List<event_input> event_inputs)
        {
            storage = new List<DatabaseEventInput>();
            foreach (event_input ei in event_inputs)
            {
                storage.Add(new DatabaseEventInput(ei));
            }
        }

        /// <summary>
        /// Fields are readonly, so the values are fixed once constructed.
        /// </summary>
        public class DatabaseEventInput
        {
            public readonly int id_event_input;
            public readonly string name;
            public readonly string db_connection_string;
            public readonly string db_trigger_query;
            public readonly string db_trigger_value;

            public DatabaseEventInput(event_input ei )
            {
                if(ei.id_input_event_type == 1)  //Check if it is DATABASE
                {
                    this.id_event_input = ei.id;
                    this.name = ei.name;
                    this.db_connection_string = ei.db_connection_string;
                    this.db_trigger_query = ei.db_trigger_query;
                    this.db_trigger_value = ei.db_trigger_value;
                }
                else
                {
                    throw new ArgumentException("Input event type is not DATABASE");
                }
            }

            /// <summary>
            /// Skips the type check and leaves name null.
            /// </summary>
            public DatabaseEventInput(int id_event_input, string db_connection_string, string db_trigger_query, string db_trigger_value)
            {
                this.id_event_input = id_event_input;
                this.db_connection_string = db_connection_string;
                this.db_trigger_query = db_trigger_query;
                this.db_trigger_value = db_trigger_value;
            }
        }
    }
}
