/*
 * Holds an IP address string and an integer port, with no validation.
 */
#region


#endregion

namespace TrackIS.SharedProperties
{
    public class WCFIPAndPort
    {
        int port;

        public int Port
        { get => port; set => port = value; }

        string iP;

        public string IP
        { get => iP; set => iP = value; }
    }
}
