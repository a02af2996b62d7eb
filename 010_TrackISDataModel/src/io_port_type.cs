/*
 * Lookup entity naming a kind of reader IO port. The reader_io rows of that kind start as an empty
 * collection.
 */
namespace TrackIS.DataModel
{
    public class io_port_type
    {

        public io_port_type()
        {
            this.reader_io = new System.Collections.ObjectModel.ObservableCollection<reader_io>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<reader_io> reader_io { get; set; }
    }
}
