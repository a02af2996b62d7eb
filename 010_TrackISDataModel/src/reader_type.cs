/*
 * Reader model entity giving the number of antenna and IO ports. Its reader collection lists the
 * readers of this type and starts empty.
 */
namespace TrackIS.DataModel
{
    public class reader_type
    {

        public reader_type()
        {
            this.reader = new System.Collections.ObjectModel.ObservableCollection<reader>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public int number_of_antenna_ports { get; set; }
        public int number_of_IO_ports { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<reader> reader { get; set; }
    }
}
