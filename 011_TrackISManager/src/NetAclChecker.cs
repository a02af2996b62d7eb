using System;
using System.Diagnostics;

namespace TrackIS.Manager
{
    /// <summary>
    /// Reserves a URL for the REST host with netsh (Windows), as the service does.
    /// </summary>
    public static class NetAclChecker
    {
        /// <summary>
        /// Reserves the URL for the Windows user the manager runs as.
        /// </summary>
        public static void AddAddress(string address)
        {
            AddAddress(address, Environment.UserDomainName, Environment.UserName);
        }

        public static void AddAddress(string address, string domain, string user)
        {
            // Double quotes are dropped so each value stays inside its quoted argument; a null
            // value becomes empty.
            string args = string.Format(@"http add urlacl url=""{0}"" user=""{1}\{2}""", address?.Replace("\"", ""), domain?.Replace("\"", ""), user?.Replace("\"", ""));
            ProcessStartInfo psi = new ProcessStartInfo("netsh", args);
            // runas, which asks for elevation, takes effect only with UseShellExecute true.
            psi.Verb = "runas";
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = true;
            Process.Start(psi).WaitForExit();
        }
    }
}
