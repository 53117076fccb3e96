/*
 * Tests the data manager against the test database. Before each test the GPS, lost-range, settings
 * and tracker tables are emptied, and one tracker, T001, is registered as mobitel 7. Each test
 * builds a DataManager that must connect and load its local cache. It then drives the manager
 * through the insert commands or through its own methods. Results are checked by counting rows
 * with plain SQL and by searching the statistics error list for expected codes and logins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.SrvKernel.Util;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.TDataMngrLib.TSrvCommand;
using RALRIRO.Tests;
using RemoteInteractionLib;
using TransitServisLib;
using Xunit;

namespace RALRIRO.TDataMngrLib.Tests
{
    /// <summary>Data side of the data manager (007) against the test database.</summary>
    public class DataManagerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each fact, so this setup runs before every test and
        /// each one starts from the same tables.
        /// </summary>
        public DataManagerTests()
        {
            TestDb.UseTestDatabase();
            foreach (string t in new[] { "DataGps", "DataGpsBuffer", "DataGpsLost", "DataGpsLastPacket", "ServiceInit", "Mobitels", "InternalMobitelConfig" })
                TestDb.Exec("DELETE FROM " + t);
            // Tracker T001 is registered as mobitel 7 (its current config row is the newer one).
            TestDb.Exec("INSERT INTO InternalMobitelConfig (ID, devIdShort) VALUES (70, 'OLD7'), (70, 'T001')");
            TestDb.Exec("INSERT INTO Mobitels (Mobitel_ID, InternalMobitelConfig_ID) VALUES (7, 70)");
        }

        /// <summary>
        /// The order is fixed: the connection has to succeed before the cache can load. The cache
        /// is what the manager uses to map a login to its mobitel; the first test reads DevIdShort
        /// back from it.
        /// </summary>
        private static DataManager NewDataManager()
        {
            DataManager dm = new DataManager();
            Assert.True(dm.TryToConnect());
            Assert.True(dm.InitLocalCache());
            return dm;
        }

        /// <summary>
        /// The default "1" makes the clause WHERE 1, which counts every row. The where text is
        /// pasted into the SQL unchanged.
        /// </summary>
        private static long Count(string table, string where = "1")
        {
            return Convert.ToInt64(TestDb.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where));
        }

        /// <summary>
        /// True when at least one entry in the error list contains every given part. Because the
        /// whole process shares that list, entries left by other tests also count.
        /// </summary>
        private static bool Logged(params string[] parts)
        {
            return new StatisticsReader().GetErrorLst().Any(e => parts.All(e.Contains));
        }

        [Fact]
        public void OnlineRecordsOfRegisteredTrackerReachMainTableOthersAreLogged()
        {
            DataManager dm = NewDataManager();
            Assert.Equal("T001", dm.GetMobitelsCfg().Single().DevIdShort);
            // Four packets: a good record from the known tracker, a record from an unregistered
            // login, a 32-byte packet from the known tracker (the 64-byte parser rejects 32
            // bytes), and a second good record.
            var packets = new List<NewPacketFromTT>
            {
                new NewPacketFromTT { LoginTT = "T001", Packet = TestData.Record(1), ID_packet = 101 },
                new NewPacketFromTT { LoginTT = "T999", Packet = TestData.Record(2), ID_packet = 150 },
                new NewPacketFromTT { LoginTT = "T001", Packet = new byte[32], ID_packet = 102 },
                new NewPacketFromTT { LoginTT = "T001", Packet = TestData.Record(3), ID_packet = 103 },
            };

            SendingInfo info = new InsertSetDataGpsCommand(dm, null, packets).Execute();

            // Only packets 101 and 103 become rows, giving 2. The buffer is expected to be empty
            // afterwards, so the command also moves buffered rows into DataGps.
            Assert.Equal(ExecutionStatus.OK, info.Status);
            Assert.Equal(2, Count("DataGps"));
            Assert.Equal(0, Count("DataGpsBuffer"));
            // Packet 103 has to land as a row with every field the parser takes from
            // TestData.Record(3), keyed by mobitel 7 and its server packet id.
            Assert.Equal(1, Count("DataGps", "Mobitel_ID = 7 AND SrvPacketID = 103 AND LogID = 3 AND UnixTime = 1600000003 AND Latitude = 556000000 " +
                                             "AND Longitude = 376000000 AND Speed = 40 AND Valid = 1 AND Satellites = 5 AND DGPS = '0' AND Sensors = 'AQ=='"));
            // The unknown login is logged under TDM_8, and the short packet from T001 under
            // TDM_25.
            Assert.True(Logged("TDM_8", "T999"));
            Assert.True(Logged("TDM_25", "T001"));
            // The cache is reloaded to read back the last packet id. It must be 103, the highest
            // id stored for the tracker.
            Assert.True(dm.InitLocalCache());
            Assert.Equal(103, dm.GetMobitelsCfg().Single().LastPacketID);
        }

        [Fact]
        public void QueryResultIsStoredAndSkippedIdsBecomeLostRange()
        {
            DataManager dm = NewDataManager();
            // Ids 10, 11 and 15 leave 12 to 14 missing. The lost range is expected to be bounded
            // by the stored ids on each side of the gap, 11 and 15.
            var result = new Dictionary<long, byte[]> { { 10, TestData.Record(1) }, { 11, TestData.Record(2) }, { 15, TestData.Record(3) } };

            new InsertQueryDataGpsCommand(dm, null, result, 7, "T001").Execute();

            Assert.Equal(3, Count("DataGps", "Mobitel_ID = 7"));
            Assert.Equal(ExecutionStatus.OK, dm.FillLostData());
            LostDataRange range;
            Assert.True(dm.GetLastLostRange(7, out range));
            Assert.Equal(11, range.BeginSrvPacketID);
            Assert.Equal(15, range.EndSrvPacketID);

            // The range queried again (the server sends both ends too): nothing doubles, no new range.
            var again = new Dictionary<long, byte[]>();
            for (int id = 11; id <= 15; id++) again.Add(id, TestData.Record(id));
            new InsertQueryDataGpsCommand(dm, null, again, 7, "T001").Execute();
            // The query returns 11 to 15, five rows, but only 12, 13 and 14 are new: 3 + 3 = 6,
            // not 8. The range also stays a single DataGpsLost row.
            Assert.Equal(6, Count("DataGps", "Mobitel_ID = 7"));
            Assert.Equal(1, Count("DataGpsLost"));

            // A range is deleted by mobitel and its begin id. After the next fill finds no gap, no
            // range is left for mobitel 7 or in total.
            Assert.Equal(ExecutionStatus.OK, dm.DeleteLostRegion(7, 11));
            Assert.Equal(ExecutionStatus.OK, dm.FillLostData());
            Assert.False(dm.GetLastLostRange(7, out range));
            Assert.Equal(0, dm.GetLostRangesCount());
        }

        [Fact]
        public void ServerSettingsAreTakenOnlyFromGoodServiceInitRow()
        {
            DataManager dm = NewDataManager();
            // cfg starts with marker values so the test can see whether the call overwrites them.
            var cfg = new SrvConnectionSettings { Host = "old", Port = 1, User = "u", Password = "p" };
            // With no ServiceInit row the call returns NoData.
            Assert.Equal(ExecutionStatus.NoData, dm.GetSrvConnectionCfg(ref cfg));

            // Port 0 in A2: the call still returns OK, but it keeps the old host and port and logs
            // a warning that names the host.
            TestDb.Exec("INSERT INTO ServiceInit (ServiceType_ID, A1, A2, A3, A4) VALUES (3, '127.0.0.1', 0, 'login', 'pwd')");
            Assert.Equal(ExecutionStatus.OK, dm.GetSrvConnectionCfg(ref cfg));
            Assert.Equal("old", cfg.Host);
            Assert.Equal(1, cfg.Port);
            Assert.True(Logged("Предупреждение", "127.0.0.1", "проигнорированы"));

            // Once the port is 5055, host, port, user and password are all taken from A1 to A4.
            TestDb.Exec("UPDATE ServiceInit SET A2 = 5055");
            Assert.Equal(ExecutionStatus.OK, dm.GetSrvConnectionCfg(ref cfg));
            Assert.Equal("127.0.0.1", cfg.Host);
            Assert.Equal(5055, cfg.Port);
            Assert.Equal("login", cfg.User);
            Assert.Equal("pwd", cfg.Password);
        }

        [Fact]
        public void BadRowInBatchStillLetsGoodRowsIn()
        {
            DataManager dm = NewDataManager();
            var rows = new List<string>();
            // Each row is a parsed record followed by its server packet id, 201 to 208. Row 3 gets
            // the non-numeric id "bad" instead of 203.
            for (int i = 1; i <= 8; i++)
                rows.Add(DataGpsParser64.GetDataGpsRow(7, TestData.Record(i)).GetAssembledRow() + "," + (i == 3 ? "bad" : (200 + i).ToString()));

            dm.InsertDataGPS(rows.ToArray());
            // Rows pass through the buffer, so the flush has to run before DataGps is counted.
            dm.ManualFlushDataGpsBuffer();

            // The batch is not rejected as a whole: the seven good rows arrive, packet 203 is
            // missing, and the buffer is empty.
            Assert.Equal(7, Count("DataGps", "Mobitel_ID = 7"));
            Assert.Equal(0, Count("DataGps", "SrvPacketID = 203"));
            Assert.Equal(0, Count("DataGpsBuffer"));
        }
    }
}
