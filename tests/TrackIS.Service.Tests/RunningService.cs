using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a new database and a copy of the built service, each on a free
    /// loopback port, the way start-service.sh does; the tests then talk to the service over HTTP.
    /// </summary>
    public sealed class RunningService : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();
        internal static readonly string Configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;

        /// <summary>
        /// Every process Start launched, so that Dispose can kill those still running.
        /// </summary>
        private readonly List<Process> processes = new List<Process>();
        public readonly string Folder = Directory.CreateTempSubdirectory("trackis-").FullName;
        public readonly string ConnectionString;
        public readonly HttpClient Http = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Lines from all started processes, appended by the output event handlers; every reader
        /// and writer has to lock on this list.
        /// </summary>
        public readonly List<string> Output = new List<string>();

        public RunningService() : this(startService: true)
        {
        }

        internal RunningService(bool startService, string connectionString = null)
        {
            if (connectionString == null)
            {
                int sqlPort = FreePort();
                Start("dotnet", $"\"{RepoRoot}/stubs/SqlServer/bin/{Configuration}/net10.0/SqlServer.dll\" {sqlPort} \"{Folder}/TrackIS.sqlite\" \"{RepoRoot}/010_TrackISDataModel/TrackIS.sql\"", Folder, "listening");
                connectionString = $"Server=127.0.0.1,{sqlPort};Database=TrackIS;User ID=sa;Password=TrackIS;Encrypt=False";
            }
            ConnectionString = connectionString;
            if (startService)
            {
                StartService();
            }
        }

        /// <summary>
        /// Copies the service to its own folder with a TrackIS.Service.Config.xml and runs it until its
        /// start sequence has logged that it started (or the process ended). settings are the config's elements
        /// from RunInProduction on; a sapPort points appsettings.json's SAP endpoints at a SAP stand-in there.
        /// </summary>
        public Process StartService(string waitFor = "started on", string settings = "<RunInProduction>false</RunInProduction><TPVKTLSettings /><SAPSettings><sapUsername>trackis</sapUsername><sapPassword>trackis</sapPassword></SAPSettings>", int sapPort = 0, bool logClientMessages = false)
        {
            string serviceFolder = Path.Combine(Folder, "service");
            // Copies the whole build output tree, keeping relative paths and overwriting files, so
            // a second StartService on the same instance reuses the same service folder.
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot, "013_TrackISService", "bin", Configuration, "net10.0"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(serviceFolder, Path.GetRelativePath(Path.Combine(RepoRoot, "013_TrackISService", "bin", Configuration, "net10.0"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            int port = FreePort();
            // settings is spliced in without escaping, so it has to be well-formed XML elements.
            File.WriteAllText(Path.Combine(serviceFolder, "TrackIS.Service.Config.xml"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Settings>
  <SQLConnectionString>{ConnectionString}</SQLConnectionString>
  <DefaultServiceIP>127.0.0.1</DefaultServiceIP>
  <DefaultServiceCommandPort>{port}</DefaultServiceCommandPort>
  <AutomaticProcessStart>false</AutomaticProcessStart>
  <LogClientMessages>{logClientMessages.ToString().ToLowerInvariant()}</LogClientMessages>
  {settings}
  <SwaggerSettings />
</Settings>");
            if (sapPort != 0)
            {
                string appsettings = Path.Combine(serviceFolder, "appsettings.json");
                File.WriteAllText(appsettings, Regex.Replace(File.ReadAllText(appsettings), @"127\.0\.0\.1:\d+", $"127.0.0.1:{sapPort}"));
            }
            // HttpClient accepts a new BaseAddress only before it sends its first request, so
            // StartService has to run before any Get on this instance.
            Http.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            return Start("dotnet", "TrackIS.Service.dll", serviceFolder, waitFor);
        }

        public int Execute(string sql, params (string name, object value)[] parameters) => Run(sql, parameters, command => command.ExecuteNonQuery());

        public object Scalar(string sql, params (string name, object value)[] parameters) => Run(sql, parameters, command => command.ExecuteScalar());

        /// <summary>
        /// Opens a new connection for each call and disposes both connection and command
        /// afterwards, so nothing stays open between statements.
        /// </summary>
        private T Run<T>(string sql, (string name, object value)[] parameters, Func<SqlCommand, T> run)
        {
            using SqlConnection connection = new SqlConnection(ConnectionString);
            connection.Open();
            using SqlCommand command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
            {
                // A null value is sent as DBNull.Value, that is SQL NULL.
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            return run(command);
        }

        public async Task<string> Get(string path)
        {
            HttpResponseMessage response = await Http.GetAsync(path);
            string body = await response.Content.ReadAsStringAsync();
            // A non-success status fails the test, with the path, the numeric status and the body
            // in the message.
            Assert.True(response.IsSuccessStatusCode, $"{path}: {(int)response.StatusCode} {body}");
            return body;
        }

        /// <summary>
        /// Waits until a line containing the text has been printed by one of the started processes.
        /// </summary>
        public bool WaitForOutput(string text, int timeoutMs = 30000)
        {
            // Polls every 100 ms. With timeoutMs 100 it checks once, sleeps and returns false,
            // which lets Start re-check HasExited between tries.
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < timeoutMs)
            {
                lock (Output)
                {
                    if (Output.Any(line => line.Contains(text)))
                    {
                        return true;
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public Process Start(string fileName, string arguments, string workingDirectory, string waitFor)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments) { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
            Process process = Process.Start(startInfo);
            // Null data marks the end of a stream and is dropped. The lock keeps these handler
            // threads from racing with WaitForOutput and with test code.
            DataReceivedEventHandler collect = (sender, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            processes.Add(process);
            Stopwatch stopwatch = Stopwatch.StartNew();
            // The loop ends when waitFor appears, the process exits, or 60 s pass, and the caller
            // can tell which only from Output or HasExited.
            while (!process.HasExited && stopwatch.ElapsedMilliseconds < 60000 && !WaitForOutput(waitFor, 100))
            {
            }
            return process;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port, which is read before the listener
            // stops so that a child process can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRepoRoot()
        {
            DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries to the first directory that holds TrackIS.sln.
            while (!File.Exists(Path.Combine(directory.FullName, "TrackIS.sln")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                if (!process.HasExited)
                {
                    // Kill(true) ends the whole process tree, then waits up to 5 s for the exit.
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
            }
            Http.Dispose();
            // An IOException from the delete, such as a file still held open, is ignored so that
            // disposal completes.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit builds one RunningService, using its public constructor, for all classes in this
    /// collection, runs those classes one after another, and disposes it at the end.
    /// </summary>
    [CollectionDefinition("running service")]
    public class RunningServiceCollection : ICollectionFixture<RunningService>
    {
    }
}
