// Stands in for Microsoft SQL Server: start-up, the optional creation script and the loopback listener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SqlServer.dll <port> <sqlite-file> [init-script.sql]");
                return 2;
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            SQLitePCL.Batteries_V2.Init();
            string path = Path.GetFullPath(args[1]), name = Path.GetFileNameWithoutExtension(path);
            foreach (string db in new[] { "master", "tempdb", "model", "msdb", name }) { Engine.Databases.TryAdd(db, db); }
            bool isNew = !File.Exists(path) || new FileInfo(path).Length == 0;
            using (var engine = new Engine(path, name, 50))
            {
                engine.Sql("PRAGMA journal_mode = WAL");
                if (isNew && args.Length > 2)
                {
                    // The script is T-SQL as SQL Server Management Studio runs it: batches split by GO lines.
                    foreach (string batch in Regex.Split(File.ReadAllText(args[2]), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        try
                        {
                            engine.Execute(batch, null, new List<StmtResult>());
                        }
                        catch (SqlError ex)
                        {
                            Console.Error.WriteLine("init script failed: " + ex.Message);
                            engine.Dispose();
                            foreach (string f in new[] { path, path + "-wal", path + "-shm" }) { File.Delete(f); }
                            return 1;
                        }
                    }
                }
            }
            // Only loopback connections are accepted, unlike SQL Server, which can listen on any
            // address it is configured for.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(new Session(client, path, name).Run) { IsBackground = true }.Start();
            }
        }
    }
}
