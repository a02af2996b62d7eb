/*
 * Serializable snapshot of one reader's host, display name, connection status, four GPI input
 * flags and read rate.
 */
using System;

namespace TrackIS.SharedMethods
{
    [Serializable]
    public class ReaderState
    {
        public string hostName { get; set; }
        public string name { get; set; }
        public ReaderStateStatus status { get; set; }
        public DateTime disconnectTime { get; set; }
        public bool GPI1 { get; set; }
        public bool GPI2 { get; set; }
        public bool GPI3 { get; set; }
        public bool GPI4 { get; set; }

        public int readsPerSecond { get; set; }

        /// <summary>
        /// disconnectTime starts at the local construction time and readsPerSecond at 0; the four
        /// GPI flags start false.
        /// </summary>
        public ReaderState(string hostName, string name, ReaderStateStatus isOnline)
        {
            this.hostName = hostName;
            this.name = name;
            this.status = isOnline;
            this.disconnectTime = DateTime.Now;
            readsPerSecond = 0;
        }

    }

}
