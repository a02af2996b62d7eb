/*
 * Entity Framework 6 database-first context that exposes one DbSet per mapped table, and every
 * entity class in this namespace is queried and saved through these sets. The model comes from
 * mapping metadata named in the connection string, not from code, so OnModelCreating refuses to
 * build one. Navigation properties on the entities are virtual, which lets the context load
 * related rows lazily through proxies.
 */
namespace TrackIS.DataModel
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class TrackIS_Entities : DbContext
    {
        /// <summary>
        /// The base call looks up the connection string named TrackIS_Entities in the application
        /// configuration. That string must carry the database-first mapping metadata, and the
        /// context cannot start if the name is missing.
        /// </summary>
        public TrackIS_Entities()
            : base("name=TrackIS_Entities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model by code-first
            // conventions. It runs only when the connection string has no mapping metadata, so
            // this exception points to wrong configuration rather than wrong code.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Every set is virtual, so a subclass can override it, and each property has the same name
        /// as its entity class.
        /// </summary>
        public virtual DbSet<antenna> antenna { get; set; }
        public virtual DbSet<database_version> database_version { get; set; }
        public virtual DbSet<event_input> event_input { get; set; }
        public virtual DbSet<event_output> event_output { get; set; }
        public virtual DbSet<http_request_type> http_request_type { get; set; }
        public virtual DbSet<input_event_type> input_event_type { get; set; }
        public virtual DbSet<io_port_type> io_port_type { get; set; }
        public virtual DbSet<menu_action> menu_action { get; set; }
        public virtual DbSet<menu_action_type> menu_action_type { get; set; }
        public virtual DbSet<output_event_type> output_event_type { get; set; }
        public virtual DbSet<read_point> read_point { get; set; }
        public virtual DbSet<read_point_events> read_point_events { get; set; }
        public virtual DbSet<reader> reader { get; set; }
        public virtual DbSet<reader_io> reader_io { get; set; }
        public virtual DbSet<reader_type> reader_type { get; set; }
        public virtual DbSet<rfid> rfid { get; set; }
        public virtual DbSet<rfid_to_data> rfid_to_data { get; set; }
        public virtual DbSet<setting> setting { get; set; }
        public virtual DbSet<system_log> system_log { get; set; }
        public virtual DbSet<worker> worker { get; set; }
        public virtual DbSet<C__RefactorLog> C__RefactorLog { get; set; }
        public virtual DbSet<mobile_setting> mobile_setting { get; set; }
        public virtual DbSet<mobile_setting_option> mobile_setting_option { get; set; }
        public virtual DbSet<mobile_setting_value> mobile_setting_value { get; set; }
        public virtual DbSet<mobile_query_store> mobile_query_store { get; set; }
        public virtual DbSet<multi_gpio_event> multi_gpio_event { get; set; }
        public virtual DbSet<opc_server> opc_server { get; set; }
        public virtual DbSet<work_place> work_place { get; set; }
        public virtual DbSet<polling_service> polling_service { get; set; }
        public virtual DbSet<work_place_device_types> work_place_device_types { get; set; }
        public virtual DbSet<work_place_devices> work_place_devices { get; set; }
        public virtual DbSet<work_place_bin> work_place_bin { get; set; }
        public virtual DbSet<multi_siemens_event> multi_siemens_event { get; set; }
    }
}
