/*
 * Static connection state is shared across service instances: OPC UA clients keyed by integer,
 * manager and monitor REST endpoints, the RFID reader list with per-reader settings and
 * reads-per-second tables, two lock objects, and a timed exception throttle. A nested helper
 * registers an HTTP URL reservation by running netsh elevated. ReconnectReaders walks a snapshot
 * of the reader list and passes each reader to ReviveReader with a new OFFLINE state, reporting
 * whether the pass finished without an exception.
 */
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading.Channels;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using Symbol.RFID3;
using TrackIS.DataModel;
using TrackIS.Service.Domain;
using static TrackIS.Service.Domain.RFIDReadDataStorage;
using TrackIS.Service.Net.Domain;
using static TrackIS.Service.Net.Domain.ZebraFSCameraStorage;
using TrackIS.Service.PollingThreadController;
using TrackIS.Service.Plugins;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Quickstarts;
using Quickstarts.ReferenceClient;
using S7.Net;
using Serilog.Events;
using TrackIS.Service.Net;
using TrackISWindowsService = TrackIS.Service.Net.TrackISWindowsService;
using Microsoft.Extensions.Primitives;


namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        private static Opc.Ua.Client.ReverseConnectManager reverseConnectManager = null;
        public static Dictionary<int, UAClient> UAClientList = new Dictionary<int, UAClient>();
        public static List<Uri> trackISManagerActiveRESTConnections = new();
        public static ConcurrentDictionary<string, int> trackISMonitorActiveRESTConnections = new();
        /// <summary>
        /// Stores a first-failure time for each manager Uri, alongside the one-minute grace period
        /// declared below.
        /// </summary>
        private static ConcurrentDictionary<Uri, DateTime> _managerFirstFailure = new ConcurrentDictionary<Uri, DateTime>();
        private static readonly TimeSpan _managerGracePeriod = TimeSpan.FromMinutes(1); // Custom grace period

        public static List<RFIDReader> RFIDReaders = new();
        /// <summary>
        /// Keyed by a reader string, each tuple holds the reader's mode and RF flags, its dwell
        /// value, a power index per antenna number and the set of configured ports.
        /// </summary>
        private static Dictionary<string, (bool fastMode, bool rfState, ushort antDwell, Dictionary<int, ushort> antPowerIdx, HashSet<int> configuredPorts)> _readerRFIDSettings = new();
        private static Dictionary<string, Dictionary<int, int>> _readerReadPointReadsPerSec = new();
        public static readonly object synchronization_locker = new object();
        public static readonly object synchronization_locker_for_manager_clients = new object();
        /// <summary>
        /// Keeps a last log time and a count for each key, to be read against the 60-second window
        /// below.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (DateTime lastLogTime, int count)> _exceptionThrottle = new();
        private static readonly TimeSpan _exceptionThrottleWindow = TimeSpan.FromSeconds(60);
        private static PollingActionsThreadController pollingThreadController = null;
        private static string applicationName = "TrackIS.Service";
        private static string password = null;
        public static Dictionary<string, string> validTAGS = new();
        public static class NetAclChecker
        {
            public static void AddAddress(string address)
            {
                AddAddress(address, Environment.UserDomainName, Environment.UserName);
            }

            public static void AddAddress(string address, string domain, string user)
            {
                string args = string.Format(@"http add urlacl url=""{0}"" user=""{1}\{2}""", address?.Replace("\"", ""), domain?.Replace("\"", ""), user?.Replace("\"", ""));
                    ProcessStartInfo psi = new ProcessStartInfo("netsh", args);
                    // The runas verb only takes effect because UseShellExecute is true.
                    psi.Verb = "runas";
                    psi.CreateNoWindow = true;
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.UseShellExecute = true;

                // Blocks until netsh exits.
                Process.Start(psi).WaitForExit();
            }
        }

        // Dictionary to store reader processing state
        private static Dictionary<string, bool> processingReaders = new Dictionary<string, bool>();

        internal bool ReconnectReaders()
        {
            try
            {
                // ToList copies the list first, so the loop's enumeration is unaffected if
                // RFIDReaders changes during revival.
                foreach (var hostReader in RFIDReaders.ToList())
                {
                    ReaderState restRObject = new ReaderState(hostReader.HostName, "", ReaderStateStatus.OFFLINE);
                    ReviveReader(hostReader, restRObject);
                }
            }
            catch (Exception _e)
            {
                // An exception stops the loop, so any readers later in the snapshot are not
                // revived on this call.
                return false;
            }

            return true;

        }

    }
}
