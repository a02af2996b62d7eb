/*
 * OPC server entry with a name and a URL. The enabled, auto_accept and no_security flags and
 * link_id are all nullable.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class opc_server
    {
        public int id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public Nullable<bool> enabled { get; set; }
        public Nullable<bool> auto_accept { get; set; }
        public Nullable<bool> no_security { get; set; }
        public Nullable<int> link_id { get; set; }
    }
}
