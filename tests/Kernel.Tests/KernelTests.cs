/*
 * Tests kernel parts that keep static, process-wide state: the error counters and their overflow
 * events, a time-window exception counter, the message dispatcher, service start and stop while
 * the key is missing, the 64-byte GPS record parser, the statistics repository, the log file and
 * the settings file. Because counters, settings and statistics are shared, parallel test runs are
 * turned off. Tests that depend on a counter first drive it to a known point. The day's log file
 * is opened with read and write sharing so the logger can keep writing while a test reads it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvSystem;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.Util;
using RemoteInteractionLib;
using Xunit;

// The kernel keeps static state (error counters, settings, statistics): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALRIRO.Tests
{
    public class KernelTests
    {
        /// <summary>
        /// Derives from DbException so that the error handler counts it with the database errors
        /// and raises OverflowDBExceptionsEvent.
        /// </summary>
        class TestDbException : DbException
        {
            public TestDbException() : base("db down") { }
        }

        [Fact]
        public void ErrorHandler_OverflowOnlyFromErrorsBeyondTheLimit()
        {
            int common = 0, db = 0;
            // Every common overflow is expected to carry a message starting with Srv_22.
            CommonEventDelegate onCommon = (s, a) => { common++; Assert.StartsWith("Srv_22", a.Message); };
            CommonEventDelegate onDb = (s, a) => db++;
            ErrorHandler.OverflowCommonExceptionsEvent += onCommon;
            ErrorHandler.OverflowDBExceptionsEvent += onDb;
            try
            {
                // Bring the common counter to zero: errors until it overflows once.
                for (int i = 0; i < 51 && common == 0; i++) ErrorHandler.Handle(new Exception("reset"));
                // After the first overflow the common counter is at a known start, whatever
                // earlier tests left in it.
                Assert.Equal(1, common);

                // 50 errors at the default level plus 50 warnings and 50 mild errors raise no
                // second overflow. So warnings and mild errors do not count toward the limit, and
                // 50 errors exactly reach it.
                for (int i = 0; i < 50; i++)
                {
                    ErrorHandler.Handle(new Exception("e" + i));
                    ErrorHandler.Handle(new Exception("w" + i), ErrorLevel.Warning);
                    ErrorHandler.Handle(new Exception("m" + i), ErrorLevel.MildError);
                }
                Assert.Equal(1, common);
                // Every level still gives a text in the error list.
                string[] errors = new StatisticsReader().GetErrorLst();
                // The last two entries come from the final iteration: the warning, then the mild
                // error, each text with its level prefix.
                Assert.Contains("Предупреждение: w49", errors[errors.Length - 2]);
                Assert.Contains("Ошибка m49", errors[errors.Length - 1]);

                // The 51st default-level error since the reset goes past the limit and raises the
                // second overflow.
                ErrorHandler.Handle(new Exception("e50"));
                Assert.Equal(2, common);

                // Database errors have their own, stricter counter (10 within the window).
                for (int i = 0; i < 11 && db == 0; i++) ErrorHandler.Handle(new TestDbException());
                // The database counter has just overflowed, so it is at its known start; the local
                // tally is cleared to match.
                db = 0;
                // Ten database errors are within the limit. The eleventh overflows. The common
                // tally stays at 2, so database errors do not feed the common counter.
                for (int i = 0; i < 10; i++) ErrorHandler.Handle(new TestDbException());
                Assert.Equal(0, db);
                ErrorHandler.Handle(new TestDbException());
                Assert.Equal(1, db);
                Assert.Equal(2, common);
            }
            finally
            {
                // The events are static and outlive this test, so the handlers are removed even
                // when an assert fails.
                ErrorHandler.OverflowCommonExceptionsEvent -= onCommon;
                ErrorHandler.OverflowDBExceptionsEvent -= onDb;
            }
        }

        [Fact]
        public void ExceptionCounter_ForgetsErrorsOutsideTheWindow()
        {
            int overflows = 0;
            // The trace shows a limit of 2 and a window of 200 ms. Two increments, then a 300 ms
            // sleep so they expire. Two more stay at the limit. The fifth is the third within the
            // window and overflows.
            var counter = new ExceptionCounter(2, 200);
            counter.OverflowEvent += (s, a) => { Assert.NotNull(a); overflows++; };
            counter.Increment(); counter.Increment();
            Thread.Sleep(300);
            counter.Increment(); counter.Increment();
            Assert.Equal(0, overflows);
            counter.Increment();
            Assert.Equal(1, overflows);
        }

        [Fact]
        public void MsgDispatcher_DeliversInOrderOnItsThreadUntilStopped()
        {
            var got = new List<object>();
            var threads = new HashSet<string>();
            // The handler records the thread name too: the dispatcher's name has to become the
            // name of the thread it delivers on.
            var dispatcher = new MsgDispatcher("TestDispatcher");
            dispatcher.EventHandleMessage += m => { lock (got) { got.Add(m.Params); threads.Add(Thread.CurrentThread.Name); } };
            for (int i = 0; i < 100; i++)
                Assert.True(dispatcher.Post(new MessageSpec { msgType = MessageType.PACKET_RECEIVED, Params = i }));
            Assert.True(dispatcher.Post(new MessageSpec { msgType = MessageType.STOP_EXECUTING_THREAD, Params = -1 }));
            Assert.False(dispatcher.Post(new MessageSpec { msgType = MessageType.CMD_START, Params = 100 }));

            // Waits up to about 2 s for the 100 messages. The extra sleep gives time for anything
            // delivered after the stop to show up.
            for (int i = 0; i < 100 && got.Count < 100; i++) Thread.Sleep(20);
            Thread.Sleep(50);
            lock (got)
            {
                // Exactly 0 to 99 in order: the stop message and the rejected post never reach the
                // handler.
                Assert.Equal(Enumerable.Range(0, 100).Cast<object>(), got);
                Assert.Equal(new[] { "TestDispatcher" }, threads);
            }
        }

        /// <summary>A service whose controller must never be created (the key is never found).</summary>
        class TestService : SrvService
        {
            /// <summary>
            /// Set only if the service asks for a controller; the test expects that never to happen
            /// while the key is missing.
            /// </summary>
            public bool ControllerCreated;
            protected override int GetLogLevel() { return 1; }
            protected override IMainController CreateMainController() { ControllerCreated = true; return null; }
            protected override void LoadSettings() { }
            protected override void OpenIpcChannel() { }
            protected override void CloseIpcChannel() { }
            /// <summary>
            /// Start and DoStop expose the protected OnStart and OnStop to the test.
            /// </summary>
            public void Start() { OnStart(new string[0]); }
            public void DoStop() { OnStop(); }
        }

        /// <summary>
        /// Counts the lines of today's log that contain the key-miss text. Read and write sharing
        /// lets the logger keep appending while the file is read.
        /// </summary>
        static int KeyMisses()
        {
            string file = Path.Combine(Logger.GetLogPath(), DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            if (!File.Exists(file)) return 0;
            using (var r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return r.ReadToEnd().Split('\n').Count(l => l.Contains("Ключ не найден"));
        }

        [Fact]
        public void SrvService_KeySearchRunsWithoutControllerAndStopEndsIt()
        {
            int before = KeyMisses();
            var service = new TestService();
            Assert.True(service.CanShutdown); // so the system's shutdown reaches OnShutdown
            service.Start();
            // Polls for up to 5 s until the key search writes a new miss line.
            for (int i = 0; i < 250 && KeyMisses() == before; i++) Thread.Sleep(20);
            Assert.True(KeyMisses() > before);

            // Runs the stop on a task with a 5 s limit, so a stop that hangs fails the test
            // instead of blocking the run.
            Assert.True(System.Threading.Tasks.Task.Run(() => service.DoStop()).Wait(5000));
            Assert.False(service.ControllerCreated);
        }

        /// <summary>
        /// Builds a 64-byte record. Ints and shorts are written in the machine's byte order,
        /// starting at offsets 0, 4, 8, 12 and 16; bytes 18 to 21 and 26 to 27 hold single-byte
        /// fields.
        /// </summary>
        static byte[] Record(int lat, int lon, short speed, byte flags, int dlat, int dlon, short dalt)
        {
            var p = new byte[64];
            BitConverter.GetBytes(7001).CopyTo(p, 0);
            BitConverter.GetBytes(1500000000).CopyTo(p, 4);
            BitConverter.GetBytes(lat).CopyTo(p, 8);
            BitConverter.GetBytes(lon).CopyTo(p, 12);
            BitConverter.GetBytes(speed).CopyTo(p, 16);
            p[18] = 90; p[19] = 3; p[20] = flags; p[21] = 25;
            BitConverter.GetBytes(0x01020304).CopyTo(p, 22);
            p[26] = 5; p[27] = 120;
            // DGPS: latitude, longitude and altitude, most significant byte first.
            BitConverter.GetBytes(dlat).Reverse().ToArray().CopyTo(p, 28);
            BitConverter.GetBytes(dlon).Reverse().ToArray().CopyTo(p, 32);
            BitConverter.GetBytes(dalt).Reverse().ToArray().CopyTo(p, 36);
            // Sensors: leading zero bytes are dropped, byte 63 is not read.
            p[60] = 0xAB; p[62] = 0xCD; p[63] = 0xFF;
            return p;
        }

        [Fact]
        public void DataGpsParser64_Fields()
        {
            var r = DataGpsParser64.GetDataGpsRow(12, Record(557512345, 376178901, 60, 0x87, 557500000, 376100000, 150));
            // Traced through the row: 7001 and 1500000000 come from offsets 0 and 4. Flags 0x87
            // appear as 1 (top bit set, valid) and 7 (low bits). 0x01020304 appears as 16909060.
            // The DGPS parts are joined with '/', and the last field is built from the sensor
            // bytes.
            Assert.Equal("%%NB12,7001,557512345,376178901,90,3,1500000000,60,1,7,25,16909060,5,120,'557500000/376100000/150','qwDN'", r.GetAssembledRow());
            // A 32-byte packet is too short and throws ArgumentOutOfRangeException, as the data
            // manager tests rely on.
            Assert.Throws<ArgumentOutOfRangeException>(() => DataGpsParser64.GetDataGpsRow(12, new byte[32]));
        }

        [Fact]
        public void DataGpsParser64_ValidityAndOutOfRangeCoordinates()
        {
            // Validity bit clear: not valid even with good coordinates.
            Assert.Equal("0", DataGpsParser64.GetDataGpsRow(1, Record(557512345, 376178901, 60, 0x07, 1, 1, 1)).DataGps32.Valid);
            // Latitude beyond 90 degrees becomes 0 and the point is not valid; same for longitude.
            var r = DataGpsParser64.GetDataGpsRow(1, Record(900000001, 376178901, 60, 0x87, 1, 1, 1));
            // The scale is such that 557512345 is 55.75 degrees, so 900000001 is just past 90.
            Assert.Equal("0", r.DataGps32.Latitude);
            Assert.Equal("0", r.DataGps32.Valid);
            // A negative latitude within range is kept. Longitude -1800000001 is just past -180,
            // so it becomes 0 and the point is invalid.
            r = DataGpsParser64.GetDataGpsRow(1, Record(-557512345, -1800000001, 60, 0x87, 1, 1, 1));
            Assert.Equal("-557512345", r.DataGps32.Latitude);
            Assert.Equal("0", r.DataGps32.Longitude);
            Assert.Equal("0", r.DataGps32.Valid);
            // Negative speed: not valid.
            Assert.Equal("0", DataGpsParser64.GetDataGpsRow(1, Record(557512345, 376178901, -1, 0x87, 1, 1, 1)).DataGps32.Valid);
            // A DGPS part out of range makes the whole DGPS '0'.
            Assert.Equal("'0'", DataGpsParser64.GetDataGpsRow(1, Record(1, 1, 0, 0x80, 557500000, 376100000, 20000)).DGPS);
        }

        [Fact]
        public void Statistics_SumPerTrackerAndKindAndKeepTheLatestErrors()
        {
            // A unique login keeps entries from earlier tests and runs out of the sums.
            string name = "KernelTests" + Guid.NewGuid().ToString("N");
            // The two entries of the same kind are summed: 64 + 32 = 96 bytes and 2 + 1 = 3
            // letters. The third call has its own kind and gets a separate entry.
            RepositOfStat.AddLettInfo(name, "Онлайн", 64, 2);
            RepositOfStat.AddLettInfo(name, "Онлайн", 32, 1);
            RepositOfStat.AddLettInfo(name, "Дозапрос", 32, 1);
            // 101 errors, 0 to 100. Only the latest 100 are kept, so error 0 drops out and error 1
            // comes first.
            for (int i = 0; i <= 100; i++)
                RepositOfStat.AddInErrorLst(name + " error " + i);

            var reader = new StatisticsReader();
            var mine = reader.GetLettInfo().Where(l => l.Login == name).OrderBy(l => l.Kind).ToArray();
            Assert.Equal(2, mine.Length);
            Assert.Equal("Дозапрос", mine[0].Kind);
            Assert.Equal(new long[] { 96, 3 }, new long[] { mine[1].Bytes, mine[1].Count });
            string[] errors = reader.GetErrorLst();
            Assert.Equal(new[] { name + " error 1", name + " error 100" }, new[] { errors[0], errors.Last() });
            Assert.Equal(100, errors.Length);
        }

        [Fact]
        public void Logger_KeepsWritingWhileTheLogIsOpenForReading()
        {
            // A reader of the log (a viewer, the service tests) opens it between and during writes.
            Logger.Write("first");
            // Today's log file, named by date.
            string file = Path.Combine(Logger.GetLogPath(), DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            Exception failed = null;
            // An exception on another thread would not fail the test, so it is caught and asserted
            // after the loop.
            var writes = new Thread(() => { try { for (int i = 0; i < 2000; i++) Logger.Write("line " + i); } catch (Exception e) { failed = e; } });
            writes.Start();
            // The file is opened and closed repeatedly while the 2000 writes run, and none of them
            // may throw.
            while (writes.IsAlive)
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    Thread.Sleep(1);
            Assert.Null(failed);
        }

        [Fact]
        public void SrvSettings_LoadsFileAndReportsMissingOne()
        {
            // The settings are read from the file beside the running program.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            try
            {
                // The lines check the parsing: lines starting with # are skipped, a trailing #
                // comment is cut off, spaces around = are trimmed, and DataBaseAdditionalOptions,
                // not given, comes out empty.
                File.WriteAllLines(file, new[] { "# comment", "DataBaseHost = 127.0.0.2 # trailing", "DataBasePort=3307",
                    "DataBaseName = tdm_x", "ServiceName = Svc", "DebugMode = true", "ProxyHost = localhost" });
                SrvSettings.LoadSettings();
                Assert.Equal(new[] { "127.0.0.2", "3307", "tdm_x", "Svc", "" },
                    new[] { SrvSettings.DataBaseHost, SrvSettings.DataBasePort, SrvSettings.DataBaseName, SrvSettings.ServiceName, SrvSettings.DataBaseAdditionalOptions });
                Assert.True(SrvSettings.DebugMode);
                // Keys are found regardless of case. A missing key returns the given default.
                Assert.Equal("localhost", SrvSettings.GetValue("proxyhost", "x"));
                Assert.Equal("x", SrvSettings.GetValue("ProxyPort", "x"));

                File.Delete(file);
                // Without the file, loading throws an exception whose message starts with Srv_30.
                Assert.StartsWith("Srv_30", Assert.ThrowsAny<Exception>(() => SrvSettings.LoadSettings()).Message);
            }
            finally
            {
                // DebugMode is static and was set to true by the file, so it is reset for the
                // tests that follow.
                SrvSettings.DebugMode = false;
                File.Delete(file);
            }
        }
    }
}
