using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.TDataMngrLib;
using RemoteInteractionLib;
using Xunit;

namespace RALRIRO.Tests
{
    /// <summary>
    /// The stand-in Online server on the test's tracker files, the test database with tracker T001
    /// (mobitel 7) and the server's settings in ServiceInit, and the controller started as the
    /// service starts it once the key is found (CMD_START); records what it posts to the service.
    /// </summary>
    public sealed class Rig : IDisposable, IMsgDispatcher
    {
        /// <summary>
        /// Static, so one capture serves every rig in the process; the static constructor sends all
        /// console output, including the server's, to it.
        /// </summary>
        private static readonly StringWriter console = new StringWriter();
        private static readonly TextWriter consoleOut = TextWriter.Synchronized(console);
        private readonly List<MessageType> posted = new List<MessageType>();
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "tdm-srv-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lengths of the log and the console text taken just before the controller starts.
        /// </summary>
        private readonly int logMark, consoleMark;
        public readonly int Port = FreePort();
        public OnlineServer.Server Server;
        public TMainController Controller;

        static Rig()
        {
            Console.SetOut(consoleOut);
        }

        /// <summary>trackers: file name (tracker id) and its lines; dbPassword: the password in ServiceInit.</summary>
        public Rig(Dictionary<string, string> trackers, string dbPassword = "pw", Action beforeStart = null, bool start = true)
        {
            TestDb.UseTestDatabase();
            foreach (string t in new[] { "Messages", "Sources", "ConfigSms", "Mobitels", "InternalMobitelConfig", "ServiceInit", "DataGps", "DataGpsBuffer", "DataGpsLost", "DataGpsLastPacket", "Zones", "ZonePoints" })
                TestDb.Exec("DELETE FROM " + t);
            TestDb.Exec("INSERT INTO InternalMobitelConfig (ID, devIdShort) VALUES (70, 'T001')");
            TestDb.Exec("INSERT INTO Mobitels (Mobitel_ID, InternalMobitelConfig_ID) VALUES (7, 70)");
            // The server is started with password "pw", so any other dbPassword makes the
            // controller's login fail.
            TestDb.Exec("INSERT INTO ServiceInit (ServiceType_ID, A1, A2, A3, A4) VALUES (3, '127.0.0.1', ?p0, 'user', ?p1)", Port, dbPassword);
            TSettings.SrvAnswerTimeout = 1500;
            TSettings.ProxyEnabled = false;
            Directory.CreateDirectory(dataDir);
            // Each tracker's file is named by its id plus ".txt".
            foreach (var t in trackers) File.WriteAllText(Path.Combine(dataDir, t.Key + ".txt"), t.Value);
            Server = OnlineServer.Program.Start(new[] { "--port", Port.ToString(), "--login", "user", "--password", "pw", "--data", dataDir });
            // beforeStart runs after the server is up but before the marks are taken and the
            // controller starts.
            if (beforeStart != null) beforeStart();
            logMark = ReadLog().Length;
            consoleMark = ConsoleText().Length;
            // With start false, Controller stays null and Dispose skips the stop.
            if (start) Controller = Start(this);
        }

        public static TMainController Start(IMsgDispatcher service)
        {
            TMainController controller = new TMainController(service);
            controller.Post(new MessageSpec { msgType = MessageType.CMD_START });
            return controller;
        }

        /// <summary>
        /// Always accepts and keeps only the message type; Count reads the list under the same
        /// lock.
        /// </summary>
        public bool Post(MessageSpec message)
        {
            lock (posted) posted.Add(message.msgType);
            return true;
        }

        public int Count(MessageType type)
        {
            lock (posted) return posted.Count(t => t == type);
        }

        /// <summary>The service log written since the controller started.</summary>
        public string Log { get { return ReadLog().Substring(logMark); } }

        /// <summary>The stand-in server's console lines since the controller started.</summary>
        public string ServerLog { get { return ConsoleText().Substring(consoleMark); } }

        // the synchronized writer locks itself while the server writes; read under the same lock
        private static string ConsoleText()
        {
            lock (consoleOut) return console.ToString();
        }

        public static string Errors { get { return string.Join("\n", new StatisticsReader().GetErrorLst()); } }

        private static string ReadLog()
        {
            // Opens with read and write sharing so the service's logger can keep writing.
            string file = Path.Combine(Logger.GetLogPath(), DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            if (!File.Exists(file)) return "";
            using (var s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(s, Encoding.UTF8).ReadToEnd();
        }

        /// <summary>
        /// Polls every 50 ms, checking the condition before the time, so a condition met at the
        /// last poll still passes. The default limit is 15 s.
        /// </summary>
        public static void Until(Func<bool> condition, string what, int ms = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < ms, "timed out waiting for: " + what);
                Thread.Sleep(50);
            }
        }

        public static long Count(string table, string where = "1")
        {
            return Convert.ToInt64(TestDb.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where));
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free port, which is read and released at once.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Stops the controller as the service does (CMD_STOP, waits for STOPPED) and the server.</summary>
        public void Dispose()
        {
            // The order matters: the controller is stopped first and STOPPED awaited, then the
            // server is stopped and the data directory deleted.
            if (Controller != null)
            {
                Controller.Post(new MessageSpec { msgType = MessageType.CMD_STOP });
                Until(() => Count(MessageType.STOPPED) > 0, "STOPPED");
            }
            Server.Stop();
            Directory.Delete(dataDir, true);
        }
    }

    /// <summary>
    /// A tiny TCP relay in the test: forwards to a fixed port (a database that can be down), or
    /// acts as an HTTP CONNECT proxy and records the request lines.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly int targetPort;
        /// <summary>
        /// Volatile because it is read on each connection's thread. When it is false, new
        /// connections are closed at once, while tunnels already open keep running.
        /// </summary>
        public volatile bool Up = true;
        public readonly List<string> Requests = new List<string>();

        /// <summary>targetPort 0: HTTP CONNECT proxy.</summary>
        public Relay(int targetPort)
        {
            this.targetPort = targetPort;
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>
        /// Serves each client on its own background thread. The loop ends when Dispose stops the
        /// listener and the accept throws.
        /// </summary>
        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                if (!Up) { client.Close(); return; }
                NetworkStream s = client.GetStream();
                int port = targetPort;
                if (port == 0)
                {
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
                    string line = head.ToString().Split('\r')[0];
                    lock (Requests) Requests.Add(line);
                    port = int.Parse(line.Split(' ')[1].Split(':')[1]);
                    byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.0 200 Connection established\r\n\r\n");
                    s.Write(ok, 0, ok.Length);
                }
                // One pump runs each direction. The reply direction runs on a new thread, and this
                // thread pumps the client's data.
                NetworkStream t = new TcpClient("127.0.0.1", port).GetStream();
                new Thread(() => Pump(t, s)) { IsBackground = true }.Start();
                Pump(s, t);
            }
            catch (Exception) { client.Close(); }
        }

        /// <summary>
        /// When either side ends or fails, both streams are closed, which makes the opposite pump's
        /// read end as well.
        /// </summary>
        private static void Pump(Stream from, Stream to)
        {
            byte[] buf = new byte[8192];
            try
            {
                int n;
                while ((n = from.Read(buf, 0, buf.Length)) > 0) to.Write(buf, 0, n);
            }
            catch (Exception) { }
            from.Close();
            to.Close();
        }

        /// <summary>
        /// Stopping the listener ends the accept loop. Tunnels that are already open keep running
        /// on their background threads.
        /// </summary>
        public void Dispose()
        {
            listener.Stop();
        }
    }
}
