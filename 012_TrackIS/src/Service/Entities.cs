/*
 * Entity classes for readers, read points, antennas, input and output events, menus, tag data,
 * settings and log rows, plus the Web API Swagger registration. Each class keeps an integer
 * foreign key next to a virtual navigation property for the related row. Each one-to-many side
 * creates its ObservableCollection in the constructor, so new instances start with empty, non-null
 * collections. Nullable<int> keys mark relations that may be absent. read_point_events is the join
 * that ties one read point to an input event and an output event, ordered by
 * output_event_execution_order.
 */
#region

using Serilog.Events;
using System;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

#endregion

namespace TrackIS.Service
{
    /// <summary>
    /// One antenna attached to a read point; id_read_point is nullable, so an antenna row can exist
    /// with no read point related to it.
    /// </summary>
    public class antenna
    {
        public int id { get; set; }
        public Nullable<int> id_read_point { get; set; }
        /// <summary>
        /// Stored as a plain int with no range check in this class.
        /// </summary>
        public int power_level { get; set; }
        public string name { get; set; }
        public Nullable<int> physical_port_number { get; set; }
        public bool discrimination { get; set; }
    
        public virtual read_point read_point { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using Swashbuckle.Application;

    /// <summary>
    /// Registers Swagger document generation for the given Web API configuration under a single API
    /// version and enables the Swagger UI on top of it.
    /// </summary>
    public class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.EnableSwagger(c =>
            {
                c.SingleApiVersion("v1", "TrackIS Aggregator REST API");
                // The path is built from AppContext.BaseDirectory, so the XML documentation file
                // has to sit next to the deployed binaries for its descriptions to be included.
                c.IncludeXmlComments(System.IO.Path.Combine(AppContext.BaseDirectory, "TrackIS.Service.xml"));
            }).EnableSwaggerUi();
        }
    }
}

namespace TrackIS.Service
{
    using System;

    public class C__RefactorLog
    {
        public Guid OperationKey { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    public class database_version
    {
        public int id { get; set; }
        public int id_database_version { get; set; }
        /// <summary>
        /// read_point_count is stored as a string rather than a number, so any numeric use of it
        /// needs parsing.
        /// </summary>
        public string read_point_count { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Definition of an input event; its trigger fields cover several sources: a database
    /// connection with query and expected value, a block, byte and bit address with a trigger
    /// value, a reader IO port and value, and a service trigger value. id_input_event_type links it
    /// to its event type row.
    /// </summary>
    public class event_input
    {
        public event_input()
        {
            this.read_point_events = new ObservableCollection<read_point_events>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public string db_connection_string { get; set; }
        public string db_trigger_query { get; set; }
        public string db_trigger_value { get; set; }
        public Nullable<int> id_siemens_data_type { get; set; }
        public string siemens_IPv4 { get; set; }
        public Nullable<int> siemens_block { get; set; }
        public Nullable<int> siemens_start_byte { get; set; }
        public Nullable<int> siemens_start_bit { get; set; }
        public string siemens_data_trigger_value { get; set; }
        public Nullable<int> reader_io_trigger_value { get; set; }
        public string WCF_service_trigger_value { get; set; }
        public Nullable<int> reader_io_port_number { get; set; }
        public bool trigger_rfid_reading { get; set; }
        public int id_input_event_type { get; set; }
    
        public virtual siemens_data_type siemens_data_type { get; set; }
        public virtual ObservableCollection<read_point_events> read_point_events { get; set; }
        public virtual input_event_type input_event_type { get; set; }
    }
}


namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Definition of an output event whose target fields parallel event_input: a database query and
    /// values, a block, byte and bit address with a data value, a reader IO state, and a web
    /// service address.
    /// </summary>
    public class event_output
    {
        public event_output()
        {
            this.read_point_events = new ObservableCollection<read_point_events>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public string db_connection_string { get; set; }
        public Nullable<int> id_siemens_data_type { get; set; }
        public string siemens_IPv4 { get; set; }
        public Nullable<int> siemens_block { get; set; }
        public Nullable<int> siemens_start_byte { get; set; }
        public Nullable<int> siemens_start_bit { get; set; }
        public string siemens_data_value { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt; gives three possible values: true, false, or null when no IO state
        /// is set.
        /// </summary>
        public Nullable<bool> reader_io_state { get; set; }
        public string web_service_address { get; set; }
        public string db_query { get; set; }
        public string db_values { get; set; }
        /// <summary>
        /// JSON keys and JSON values are held as two separate strings; this class does not define
        /// how they pair up.
        /// </summary>
        public string web_service_JSON_Keys { get; set; }
        public string web_service_JSON_values { get; set; }
    
        public virtual siemens_data_type siemens_data_type { get; set; }
        public virtual ObservableCollection<read_point_events> read_point_events { get; set; }
    }
}


namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Lookup row naming a kind of input event, with the event_input rows of that kind.
    /// </summary>
    public class input_event_type
    {
        public input_event_type()
        {
            this.event_input = new ObservableCollection<event_input>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual ObservableCollection<event_input> event_input { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Lookup row naming a kind of reader IO port, with the reader_io rows of that kind.
    /// </summary>
    public class io_port_type
    {
        public io_port_type()
        {
            this.reader_io = new ObservableCollection<reader_io>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual ObservableCollection<reader_io> reader_io { get; set; }
    }
}


namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// A menu entry with a title and an action type; id_worker is nullable, so an entry can exist
    /// without a worker.
    /// </summary>
    public class menu_action
    {
        public int id { get; set; }
        public string action_title { get; set; }
        public int id_menu_action_type { get; set; }
        public Nullable<int> id_worker { get; set; }
    
        public virtual menu_action_type menu_action_type { get; set; }
        public virtual worker worker { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Lookup row describing a menu action kind, with the menu_action rows that use it.
    /// </summary>
    public class menu_action_type
    {
        public menu_action_type()
        {
            this.menu_action = new ObservableCollection<menu_action>();
        }
    
        public int id { get; set; }
        public string action_description { get; set; }

        public virtual ObservableCollection<menu_action> menu_action { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// A reader addressed by an IPv4 string, with its IO ports, its reader type and the read points
    /// it serves.
    /// </summary>
    public class reader
    {
        public reader()
        {
            this.reader_io = new ObservableCollection<reader_io>();
            this.read_point = new ObservableCollection<read_point>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public int id_reader_type { get; set; }
        public string reader_IPv4 { get; set; }
        /// <summary>
        /// Held as an int, while RFIDFunctions.setAntennaDwellTime takes a ushort, so values
        /// outside 0 to 65535 cannot be passed there without a conversion.
        /// </summary>
        public int antenna_dwell_time { get; set; }
    
        public virtual ObservableCollection<reader_io> reader_io { get; set; }
        public virtual reader_type reader_type { get; set; }
        public virtual ObservableCollection<read_point> read_point { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
        
    /// <summary>
    /// One IO port of a reader; id_reader and id_io_port_type are both required, so every port
    /// belongs to exactly one reader and one port type.
    /// </summary>
    public class reader_io
    {
        public int id { get; set; }
        public int id_reader { get; set; }
        public int port { get; set; }
        public int id_io_port_type { get; set; }
    
        public virtual io_port_type io_port_type { get; set; }
        public virtual reader reader { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    public class reader_type
    {
        public reader_type()
        {
            this.reader = new ObservableCollection<reader>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// These counts are plain ints and are not checked against the related antenna or reader_io
        /// rows in this class.
        /// </summary>
        public int number_of_antenna_ports { get; set; }
        public int number_of_IO_ports { get; set; }
    
        public virtual ObservableCollection<reader> reader { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Configuration of one read point: continuous or triggered reading, trigger stop time, an
    /// optional RSSI floor, optional analysis interval and time scope in milliseconds, output
    /// switches, and static tag filtering.
    /// </summary>
    public class read_point
    {
        public read_point()
        {
            this.antenna = new ObservableCollection<antenna>();
            this.read_point_events = new ObservableCollection<read_point_events>();
        }
    
        public int id { get; set; }
        /// <summary>
        /// Nullable, so a read point can exist without being assigned to a reader.
        /// </summary>
        public Nullable<int> id_reader { get; set; }
        public string name { get; set; }
        public bool continuous { get; set; }
        /// <summary>
        /// Non-nullable, unlike the analysis timings below, so every read point stores a trigger
        /// stop time in milliseconds.
        /// </summary>
        public int trigger_autostop_in_ms { get; set; }
        public Nullable<int> min_acceptable_RSSI { get; set; }
        public Nullable<int> analyse_interval_in_ms { get; set; }
        public Nullable<int> analyse_time_scope_in_ms { get; set; }
        public bool output_on_every_analyse_interval { get; set; }
        public bool output_on_trigger_stop { get; set; }
        public bool output_only_best_tag { get; set; }
        public bool validated_tags_only { get; set; }
        public bool exclude_static_tags { get; set; }
        /// <summary>
        /// The threshold is stored independently of exclude_static_tags, so it keeps its value even
        /// when that flag is false.
        /// </summary>
        public int static_tag_treshold_in_ms { get; set; }
    
        public virtual ObservableCollection<antenna> antenna { get; set; }
        public virtual ObservableCollection<read_point_events> read_point_events { get; set; }
        public virtual reader reader { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// All three keys are required, so every row links one complete input and output pair to one
    /// read point.
    /// </summary>
    public class read_point_events
    {
        public int id { get; set; }
        public int id_read_point { get; set; }
        public int id_event_input { get; set; }
        public int id_event_output { get; set; }
        public int output_event_execution_order { get; set; }
    
        public virtual event_input event_input { get; set; }
        public virtual event_output event_output { get; set; }
        public virtual read_point read_point { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Maps a tag id string to a name; its key is named Id, capitalized, unlike the lowercase id of
    /// most entities here.
    /// </summary>
    public class rfid
    {
        public int Id { get; set; }
        public string tag_id { get; set; }
        public string name { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Stored tag data: tag id, JSON data text, an int status, product code and work order.
    /// </summary>
    public class rfid_to_data
    {
        public int id { get; set; }
        public string tag_id { get; set; }
        public string json_data { get; set; }
        public int status { get; set; }
        public string product_code { get; set; }
        public string work_order { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it holds DateTime.MinValue until something assigns it.
        /// </summary>
        public System.DateTime insert_date { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Name and value setting row; int_value is nullable and string_value is a reference type, so a
    /// setting can carry an int, a string, both, or neither.
    /// </summary>
    public class setting
    {
        public int id { get; set; }
        public string name { get; set; }
        public Nullable<int> int_value { get; set; }
        public string string_value { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Lookup of data type names referenced by both input and output events through
    /// id_siemens_data_type.
    /// </summary>
    public class siemens_data_type
    {
        public siemens_data_type()
        {
            this.event_input = new ObservableCollection<event_input>();
            this.event_output = new ObservableCollection<event_output>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual ObservableCollection<event_input> event_input { get; set; }
        public virtual ObservableCollection<event_output> event_output { get; set; }
    }
}

namespace TrackIS.Service
{
    using System;
    
    /// <summary>
    /// Log row with message, level held as text, an optional timestamp and exception text.
    /// </summary>
    public class system_log
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public string Level { get; set; }
        public Nullable<System.DateTime> TimeStamp { get; set; }
        public string Exception { get; set; }
    }
}
