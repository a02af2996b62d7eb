/*
 * Status entry for one reader identified by host name; the constructor sets disconnectTime to the
 * current local time whatever status is passed in.
 */
using System;

namespace TrackIS.SharedProperties
{
    public class ReaderState
    {
        public string hostName { get; set; }
        public string name { get; set; }
        public ReaderStateStatus status { get; set; }
        public DateTime disconnectTime { get; set; }

        public ReaderState(string hostName, string name, ReaderStateStatus isOnline)
        {
            this.hostName = hostName;
            this.name = name;
            this.status = isOnline;
            disconnectTime = DateTime.Now;
        }       
    }
}
