/*
 * Entity Framework context over the TrackIS database, with one DbSet per table, such as readers,
 * antennas, read points, tags, workers and menu actions. The model is database-first:
 * OnModelCreating throws, so the mapping has to come from the model metadata of the named
 * connection rather than from code conventions.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;


namespace TrackIS.Service
{
    public class TrackIS_Entities : DbContext
    {
        /// <summary>
        /// The connection string is looked up in configuration under the name TrackIS_Entities.
        /// DiagnosticTools overrides it after the context is constructed.
        /// </summary>
        public TrackIS_Entities()
            : base("name=TrackIS_Entities")
        {

        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from quietly building a Code First model if the
            // context is ever used without the database-first metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<C__RefactorLog> C__RefactorLog { get; set; }
        public virtual DbSet<antenna> antenna { get; set; }
        public virtual DbSet<event_input> event_input { get; set; }
        public virtual DbSet<event_output> event_output { get; set; }
        public virtual DbSet<io_port_type> io_port_type { get; set; }
        public virtual DbSet<reader> reader { get; set; }
        public virtual DbSet<reader_io> reader_io { get; set; }
        public virtual DbSet<reader_type> reader_type { get; set; }
        public virtual DbSet<setting> setting { get; set; }
        public virtual DbSet<siemens_data_type> siemens_data_type { get; set; }
        public virtual DbSet<rfid> rfid { get; set; }
        public virtual DbSet<system_log> system_log { get; set; }
        public virtual DbSet<read_point> read_point { get; set; }
        public virtual DbSet<read_point_events> read_point_events { get; set; }
        public virtual DbSet<database_version> database_version { get; set; }
        public virtual DbSet<worker> worker { get; set; }
        public virtual DbSet<rfid_to_data> rfid_to_data { get; set; }
        public virtual DbSet<menu_action> menu_action { get; set; }
        public virtual DbSet<menu_action_type> menu_action_type { get; set; }
        public virtual DbSet<input_event_type> input_event_type { get; set; }
    }
}
