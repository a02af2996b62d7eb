/*
 * Keeps process-wide static state for Siemens PLC access: a dictionary of S7.Net Plc objects keyed
 * by string, and one lock object per IP. GetLock returns the same lock object for the same ip on
 * every call and creates it on the first request.
 */
using System.Collections.Generic;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    using System.Collections.Concurrent;
    using S7.Net;

    public class SiemensConnections
    {
        private static readonly Dictionary<string, Plc> instance = new Dictionary<string, Plc>();
        private static readonly Dictionary<string, object> lockObjects = new Dictionary<string, object>();
        private static readonly object lockObjectsGuard = new object(); // To guard the creation of lock objects

        private SiemensConnections() { }

        public static Dictionary<string, Plc> Instance { get { return instance; } }

        // Method to get a lock object for a specific IP
        public static object GetLock(string ip)
        {
            // The guard makes the check-and-add atomic, so two threads cannot create different
            // locks for one IP.
            lock (lockObjectsGuard)
            {
                if (!lockObjects.TryGetValue(ip, out var lockObj))
                {
                    lockObj = new object();
                    lockObjects[ip] = lockObj;
                }
                return lockObj;
            }
        }
    }
}
