/*
 * IO port of one reader, giving its port number and a required io_port_type.
 */
namespace TrackIS.DataModel
{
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
