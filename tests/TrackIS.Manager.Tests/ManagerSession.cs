using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TrackIS.Manager;
using Xunit;

namespace TrackIS.Manager.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in and a copy of the built service on free loopback ports (as
    /// start-service.sh does), points the manager's settings at the service and runs the manager's
    /// MainForm on its own UI thread; the tests drive it through its buttons and callbacks.
    /// </summary>
    public sealed class ManagerSession : IDisposable
    {
        /// <summary>
        /// Computed once, by walking up from the test binaries' folder until a folder containing
        /// TrackIS.sln is found.
        /// </summary>
        internal static readonly string RepoRoot = FindRepoRoot();
        private readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each session its own database
        /// file and service copy.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "trackis-manager-" + Guid.NewGuid().ToString("N"));
        public readonly string ConnectionString;
        public readonly int ServicePort;
        public readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public MainForm Form;

        public ManagerSession()
        {
            Directory.CreateDirectory(folder);
            int sqlPort = FreePort();
            Start("dotnet", $"\"{RepoRoot}/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll\" {sqlPort} \"{folder}/TrackIS.sqlite\" \"{RepoRoot}/010_TrackISDataModel/TrackIS.sql\"", folder, "listening");
            ConnectionString = $"Server=127.0.0.1,{sqlPort};Database=TrackIS;User ID=sa;Password=TrackIS;Encrypt=False";

            string built = Path.Combine(RepoRoot, "013_TrackISService", "bin", "Debug", "net10.0");
            string serviceFolder = Path.Combine(folder, "service");
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the build folder, e.g. built/runtimes/x/a.dll
                // becomes service/runtimes/x/a.dll.
                string target = serviceFolder + file.Substring(built.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            ServicePort = FreePort();
            // Written after the copy, so it replaces any config that came with the build output.
            File.WriteAllText(Path.Combine(serviceFolder, "TrackIS.Service.Config.xml"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Settings>
  <SQLConnectionString>{ConnectionString}</SQLConnectionString>
  <DefaultServiceIP>127.0.0.1</DefaultServiceIP>
  <DefaultServiceCommandPort>{ServicePort}</DefaultServiceCommandPort>
  <AutomaticProcessStart>false</AutomaticProcessStart>
  <LogClientMessages>false</LogClientMessages>
  <RunInProduction>false</RunInProduction>
  <TPVKTLSettings />
  <SAPSettings />
  <SwaggerSettings />
</Settings>");
            // Blocks until the service reports "started on", i.e. its command port is open.
            Start("dotnet", "TrackIS.Service.dll", serviceFolder, "started on");

            // Done before the form is created on the UI thread below.
            SaveSettings(ServicePort);
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                Form = new MainForm();
                // Form is assigned on the UI thread. The constructor reads it only after this
                // event has fired and shown.Wait has returned.
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            }) { IsBackground = true };
            // WinForms requires a single-threaded apartment for its UI thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(60000), "the manager's window did not show");
            // A status caption that starts with "RESTful" is taken as the sign of a live
            // connection. WaitFor checks it every 200 ms for up to 30 s.
            Assert.True(WaitFor(() => Caption("barStaticItemAggregatorIPAndPort").StartsWith("RESTful")), "the manager did not connect");
        }

        /// <summary>The manager's callback address, as the service hands it out (the service's port + 1).</summary>
        public string ManagerUrl => $"http://127.0.0.1:{ServicePort + 1}/";

        public void SaveSettings(int port) => new Domain.ManagerSettings().SaveSettings(new Domain.ManagerSettings.Settings { IP = "127.0.0.1", port = port });

        /// <summary>
        /// Invoke blocks until the delegate has run on the UI thread and returns its result as
        /// object, hence the cast.
        /// </summary>
        public T OnUi<T>(Func<T> action) => (T)Form.Invoke(action);

        /// <summary>Runs an action on the UI thread without waiting for it (it may open a modal dialog).</summary>
        public void Post(Action action) => Form.BeginInvoke(action);

        /// <summary>A private field of the main form (or of the given object).</summary>
        public object Field(string name, object owner = null)
        {
            owner = owner ?? Form;
            // Looks up the field only on the owner's runtime type. A name that does not exist
            // there makes GetField return null, and the call then throws.
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// A null caption is returned as "".
        /// </summary>
        public string Caption(string item) => OnUi(() => ((DevExpress.XtraBars.BarItem)Field(item)).Caption ?? "");

        /// <summary>Clicks a ribbon button without waiting for its handler, which may open a modal dialog.</summary>
        public void Click(string button) => Post(() => ((DevExpress.XtraBars.BarItem)Field(button)).PerformClick());

        public string PanelLog() => OnUi(() =>
        {
            var panel = Field("aggregatorActivityControlPanel");
            // Before the activity panel exists the field is null, and the log reads as empty.
            return panel == null ? "" : ((RichTextBox)Field("rtbAggregatorMessages", panel)).Text;
        });

        /// <summary>Waits for an open window other than the main form and the panel that matches.</summary>
        public Form WaitForDialog(Func<Form, bool> match)
        {
            Form found = null;
            // The result of WaitFor is not used. A timeout leaves found null, and Assert.NotNull
            // reports it. The main form and MDI children are excluded, so only free-standing
            // dialogs match.
            WaitFor(() => (found = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && !f.IsMdiChild && match(f)))) != null);
            Assert.NotNull(found);
            return found;
        }

        /// <summary>All the text a dialog shows: its controls' texts and, for a message box, its message.</summary>
        public string DialogText(Form dialog) => OnUi(() =>
            string.Join(" ", dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(dialog))
                .Concat(dialog.Controls.Cast<Control>().Select(c => c.Text))));

        /// <summary>
        /// OnUi needs a Func&lt;T&gt;, so the lambda returns a placeholder 0.
        /// </summary>
        public void Close(Form dialog) => OnUi(() => { dialog.Close(); return 0; });

        /// <summary>
        /// .Result blocks the calling thread until the HTTP reply arrives or the 30 s timeout
        /// elapses.
        /// </summary>
        public string ServiceState() => Http.GetStringAsync($"http://127.0.0.1:{ServicePort}/TrackIS_Service/GetAggregatorState").Result;

        public int Execute(string sql)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                // Returns the number of rows affected.
                return command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                // Returns the first column of the first row, or null when there are no rows.
                return command.ExecuteScalar();
            }
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            var stopwatch = Stopwatch.StartNew();
            // The condition is tried every 200 ms. With the default 30000 ms that is about 150
            // tries, fewer if the condition itself is slow.
            while (stopwatch.ElapsedMilliseconds < timeoutMs)
            {
                if (condition()) return true;
                Thread.Sleep(200);
            }
            return false;
        }

        private void Start(string fileName, string arguments, string workingDirectory, string waitFor)
        {
            var output = new List<string>();
            var process = Process.Start(new ProcessStartInfo(fileName, arguments) { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            // Stdout and stderr feed one list. The handlers run on other threads, hence the lock,
            // and a null Data marks the end of a stream.
            DataReceivedEventHandler collect = (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Recorded so that Dispose can kill the process later.
            processes.Add(process);
            Assert.True(WaitFor(() => { lock (output) return output.Any(line => line.Contains(waitFor)); }, 60000), $"{arguments} did not start");
        }

        internal static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped again so that the child
            // process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRepoRoot()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "TrackIS.sln"))) directory = directory.Parent;
            return directory.FullName;
        }

        public void Dispose()
        {
            // The form is disposed on its own UI thread. InvalidOperationException, raised when
            // the form has no window handle, is ignored.
            try { Form?.BeginInvoke(new Action(() => Form.Dispose())); } catch (InvalidOperationException) { }
            // Processes that have already exited are skipped.
            foreach (var process in processes.Where(p => !p.HasExited))
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            Http.Dispose();
            // A folder still in use is left behind rather than failing the test run.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("manager")] share a single ManagerSession, created before
    /// their first test and disposed after their last.
    /// </summary>
    [CollectionDefinition("manager")]
    public class ManagerCollection : ICollectionFixture<ManagerSession>
    {
    }
}
