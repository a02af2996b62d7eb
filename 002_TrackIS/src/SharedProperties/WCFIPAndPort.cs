/*
 * IP address string and port number held as plain properties.
 */
namespace TrackIS.SharedMethods
{
    public class WCFIPAndPort
    {
        private int port;
        private string iP;


        public int Port { get => port; set => port = value; }
        public string IP { get => iP; set => iP = value; }
    }
}
