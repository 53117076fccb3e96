/*
 * Runs the data manager's jobs end to end and checks their effects in three places: the service
 * log, the server's log and tables in the test database. Most tests build a Rig from a map of
 * tracker ids to scripted lines, and can change settings or seed tables in beforeStart before the
 * controller starts. Each test then waits on a condition before asserting. Tracker and Records
 * build the scripts, and IpcReader opens the statistics object by channel name. Job1 runs the
 * built executable under mono-service, Job9 drives the service's controller through a subclass,
 * and Job10 reads statistics over IPC while a Rig runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using RALRIRO.Protocol.A1;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.Proxy;
using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.TDataMngrLib;
using RemoteInteractionLib;
using Xunit;

namespace RALRIRO.Tests
{
    /// <summary>
    /// The data manager's jobs through its main controller against the stand-in Online server and
    /// the test database, and the service itself under mono-service.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Puts one script under the tracker id T001. Job8 adds a second tracker to the returned
        /// map.
        /// </summary>
        private static Dictionary<string, string> Tracker(string lines)
        {
            return new Dictionary<string, string> { { "T001", lines } };
        }

        private static string Records(string kind, params int[] ids)
        {
            // Emits one newline-ended line per id: the kind, the id and the string form of
            // TestData.Record(id). For kind "record" and ids 1, 2 this gives two lines, the first
            // starting "record 1 ". With no ids the result is an empty string.
            return string.Concat(ids.Select(id => kind + " " + id + " " + Util.GetStringFromByteArray(TestData.Record(id)) + "\n"));
        }

        private static StatisticsReader IpcReader(string channel)
        {
            // Registers the IPC client channel only once per process, because ChannelServices
            // refuses a second channel with the same name. This lets Job1 and Job10 both call
            // IpcReader.
            if (ChannelServices.RegisteredChannels.All(c => !(c is IpcClientChannel)))
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
            // Activator.GetObject only builds a proxy and does not contact the service. A wrong
            // channel name or a missing server shows up on the first property read.
            return (StatisticsReader)Activator.GetObject(typeof(StatisticsReader), "ipc://" + channel + "/" + ChanelInteraction.ObjectUri);
        }

        [Fact]
        public void Job1_ServiceUnderMonoServiceStartsReportsMissingKeyAndStops()
        {
            // A new directory for each run, so Settings.ini, the lock file and the Log folder of
            // one run never mix with another's.
            string dir = Path.Combine(Path.GetTempPath(), "tdm-svc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Copies every DLL and each file whose name starts with TDataMngr.exe, so mono-service
            // can load the service from the temporary directory.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("TDataMngr.exe"))
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // The free port number makes the service name unique. The same name is used as the IPC
            // channel name in IpcReader below.
            string name = "TDataMngrTest" + Rig.FreePort();
            // The service reads its database connection, its name and SrvAnswerTimeout from this
            // file in its working directory.
            File.WriteAllText(Path.Combine(dir, "Settings.ini"), string.Format(
                "DataBaseHost = {0}\nDataBasePort = {1}\nDataBaseName = {2}\nDataBaseUser = {3}\nDataBasePassword = {4}\nServiceName = {5}\nSrvAnswerTimeout = 2000\n",
                TestDb.Env("TDM_DB_HOST", "127.0.0.1"), TestDb.Env("TDM_DB_PORT", "3306"), TestDb.DatabaseName,
                TestDb.Env("TDM_DB_USER", "tdm"), TestDb.Env("TDM_DB_PASSWORD", "tdm"), name));
            // --no-daemon keeps mono-service in the foreground, so p is the service's own process
            // and kill -TERM reaches it. -l: puts the lock file inside the temporary directory.
            var psi = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(dir, "lock") + " TDataMngr.exe")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // MONO_IOMAP=all lets Mono resolve paths case-insensitively and with backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Concatenates every file under Log, and returns an empty string until the service
            // creates the folder, so polling can begin as soon as the process starts.
            Func<string> log = () => Directory.Exists(Path.Combine(dir, "Log"))
                ? string.Concat(Directory.GetFiles(Path.Combine(dir, "Log")).Select(File.ReadAllText)) : "";
            using (Process p = Process.Start(psi))
            {
                // The start line is checked only after the key-search line appears, because it is
                // written before that line.
                Rig.Until(() => log().Contains("Ключ не найден"), "the key search in the log");
                Assert.Contains("Служба TDataMngr(" + name + ") запускается", log());
                // Zero connections in the statistics shows that no Online server connection was
                // opened before the key search.
                Assert.Equal(0, IpcReader(name).ConnectionCount);
                // SIGTERM makes mono-service stop the service normally. Its stop line is read only
                // after the process has exited.
                Process.Start("kill", "-TERM " + p.Id).WaitForExit();
                Assert.True(p.WaitForExit(20000), "mono-service did not end");
            }
            // The log is read after exit so it is complete. The next assertion requires that the
            // critical-error line never appeared, including during shutdown.
            Assert.Contains("Служба TDataMngr(" + name + ") остановлена", log());
            Assert.DoesNotContain("Критическая ошибка", log());
            // Reached only when every assertion passed, so a failing run leaves its directory and
            // log behind.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Job2_DatabaseDownIsRetriedThenCycleStartsAndLostServerIsWatchedAgain()
        {
            // The service's database port is replaced with the relay's port, and the relay's Up is
            // false before start, so the first database steps fail.
            using (var db = new Relay(Convert.ToInt32(TestDb.Env("TDM_DB_PORT", "3306"))))
            using (var rig = new Rig(Tracker(Records("record", 1)), beforeStart: () => { db.Up = false; SrvSettings.DataBasePort = db.Port.ToString(); }))
            {
                // While the database is unreachable, exactly one STARTED message is sent and no
                // authentication packet reaches the server.
                Rig.Until(() => rig.Log.Contains("TDM_4"), "TDM_4");
                Assert.Equal(1, rig.Count(MessageType.STARTED));
                Assert.DoesNotContain("PacketAuth", rig.ServerLog);
                // Once the relay passes traffic again, the next retry can reach the database.
                db.Up = true;
                // The observer tries again after its 30 s pause.
                Rig.Until(() => Rig.Count("DataGps", "SrvPacketID = 1") == 1, "the cycle after the database came up", 40000);
                // The log names the server port the rig listens on, which shows the connection
                // step ran.
                Assert.Contains("Порт: " + rig.Port, rig.Log);
                // A lost server: the connections are watched again.
                rig.Server.Stop();
                Rig.Until(() => rig.Log.Contains("TDM_5"), "the server lost and watched again");
            }
        }

        [Fact]
        public void Job3_ConnectsThroughHttpConnectProxy()
        {
            // Port 0 makes the relay take a free port. Requests is what the relay received while
            // acting as the HTTP proxy.
            using (var proxy = new Relay(0))
            using (var rig = new Rig(Tracker(Records("record", 1)), beforeStart: () =>
            {
                // Set in beforeStart so the controller sees proxy settings when it is created.
                TSettings.ProxyEnabled = true;
                TSettings.ProxyProtocolType = ProxyType.Http;
                TSettings.ProxyHost = "127.0.0.1";
                TSettings.ProxyPort = proxy.Port;
                TSettings.ProxyAnswerTimeout = 5;
            }))
            {
                Rig.Until(() => Rig.Count("DataGps", "SrvPacketID = 1") == 1, "data through the proxy");
                // Single requires exactly one CONNECT for the whole run, to the rig's port, in the
                // HTTP/1.0 form.
                Assert.Equal("CONNECT 127.0.0.1:" + rig.Port + " HTTP/1.0", proxy.Requests.Single());
            }
        }

        [Fact]
        public void Job4_RefusedAuthenticationIsReportedAndRetried()
        {
            // A passed authentication (and its last packet id) starts every other job's test.
            using (var rig = new Rig(Tracker(""), dbPassword: "wrong"))
            {
                // Two refusal lines in the server log show that the controller tried again after
                // the first refusal.
                Rig.Until(() => rig.ServerLog.Split('\n').Count(l => l.Contains("wrong credentials")) >= 2, "a second attempt");
                Assert.Contains("TDM_3", rig.Log);
                Assert.DoesNotContain("Аутентификация завершена", rig.Log);
            }
        }

        [Fact]
        public void Job5_MissedPacketsAreFetchedAndStored()
        {
            using (var rig = new Rig(Tracker(Records("record", 1, 2, 3))))
            {
                // The three scripted records 1, 2 and 3 are fetched because the tracker has no
                // stored last packet.
                Rig.Until(() => Rig.Count("DataGps") == 3, "three records in DataGps");
                Assert.Contains("PacketSendQuery", rig.ServerLog);
                // The query covers packets 0..3, from nothing stored up to the tracker's last
                // record 3.
                Assert.Contains("tracker T001, packets 0..3", rig.ServerLog);
                // T001's rows are kept under Mobitel_ID 7, and the last stored packet id follows
                // the highest record, 3.
                Assert.Equal(3L, TestDb.Scalar("SELECT LastPacketID FROM DataGpsLastPacket WHERE Mobitel_ID = 7"));
                // Record(2) sets log id 2, time 1600000000 + 2 = 1600000002, speed 40 and the
                // valid flag, so each stored field is checked against it.
                Assert.Equal(1, Rig.Count("DataGps", "Mobitel_ID = 7 AND SrvPacketID = 2 AND LogID = 2 AND UnixTime = 1600000002 AND Speed = 40 AND Valid = 1"));
            }
        }

        [Fact]
        public void Job6_LostRangeIsQueriedStoredAndRemoved()
        {
            using (var rig = new Rig(Tracker(Records("record", 1, 2, 3, 4, 5, 6)), beforeStart: () =>
            {
                // A last packet of 6 leaves no new packets, so the lost range 2..5 is the only
                // thing to query.
                TestDb.Exec("INSERT INTO DataGpsLastPacket (Mobitel_ID, LastPacketID) VALUES (7, 6)");
                TestDb.Exec("INSERT INTO DataGpsLost (Mobitel_ID, Begin_SrvPacketID, End_SrvPacketID) VALUES (7, 2, 5)");
            }))
            {
                Rig.Until(() => Rig.Count("DataGpsLost") == 0, "the lost range removed");
                Assert.Contains("tracker T001, packets 2..5", rig.ServerLog);
                // Only the four packets of the lost range are stored, not records 1 and 6.
                Assert.Equal("2,3,4,5", TestDb.Scalar("SELECT GROUP_CONCAT(SrvPacketID ORDER BY SrvPacketID) FROM DataGps WHERE Mobitel_ID = 7"));
                // With the last packet already at 6, no query from packet 0 is sent.
                Assert.DoesNotContain("packets 0..", rig.ServerLog);
            }
        }

        [Fact]
        public void Job7_CommandIsSentRecordedAndItsAnswerSaved()
        {
            // MessageID 5 links this configuration to the first command row below, whose
            // MessageCounter is also 5.
            var config = new SmsAddrConfig { ShortID = "T001", MessageID = 5, DsptEmailSMS = "sms@d.ru", DsptEmailGprs = "g@d.ru",
                                             SmsCentre = "+7900111", SmsDspt = "+7900222", SmsEmailGate = "+7900333" };
            // Encoding fills config.Source with the outgoing frame. AsAnswer copies that frame
            // with answer code 41 to build the tracker's reply.
            Encoder.EncodeSmsAddrConfigSet(config);
            string answer = Util.GetStringFromByteArray(TestData.AsAnswer(config.Source, 41));
            // LAST_INSERT_ID after a multi-row INSERT gives the first row's id. The three commands
            // are then sent, sent + 1 and sent + 2.
            int sent = 0;
            // Three commands: the second fails on the tracker, the third (zones) goes out as 25 packets; all go out in
            // one pass, each packet after the server's acknowledgement.
            using (var rig = new Rig(Tracker("answer " + answer + "\nanswer error\n"), beforeStart: () =>
            {
                sent = Convert.ToInt32(TestDb.Scalar("INSERT INTO Messages (Mobitel_ID, Command_ID, MessageCounter, Direction) " +
                                                     "VALUES (7, 31, 5, 1), (7, 32, 6, 1), (7, 15, 7, 1); SELECT LAST_INSERT_ID()"));
                // The zone is attached to the third command, which has Command_ID 15.
                TestDb.Exec("INSERT INTO Zones (Zone_ID, Message_ID, In_flag) VALUES (1, ?p0, 1)", sent + 2);
                // Three points give the zone its shape. The test expects this command to go out as
                // 25 packets.
                TestDb.Exec("INSERT INTO ZonePoints (Zone_ID, Latitude, Longitude) VALUES (1, 556000000, 376000000), (1, 556100000, 376000000), (1, 556000000, 376100000)");
            }))
            {
                // Waits for three outcomes together: the answer saved to ConfigSms, the error flag
                // on the second command, and 2 + 25 = 27 commands seen by the server.
                Rig.Until(() => Rig.Count("ConfigSms") == 1 && Rig.Count("Messages", "isErrorDelivered = 1 AND Message_ID = " + (sent + 1)) == 1
                                && rig.ServerLog.Split('\n').Count(l => l.Contains("<- PacketSendCommand")) == 2 + 25, "the answers saved and the zones sent");
                Assert.DoesNotContain("TDM_6", rig.Log);
                // The five flags of the first command are isNew 0, isSend 1, isDelivered 1,
                // isErrorCfg 0 and isErrorDelivered 0.
                Assert.Equal("01100", TestDb.Scalar("SELECT CONCAT(isNew, isSend, isDelivered, isErrorCfg, isErrorDelivered) FROM Messages WHERE Message_ID = ?p0", sent));
                Assert.Equal(1, Rig.Count("Sources s JOIN Messages m ON m.Source_ID = s.Source_ID", "m.Message_ID = " + sent + " AND LENGTH(s.SourceText) > 0"));
                // The answer is stored as an incoming row (Direction 0) with the answer code 41
                // and the counter 5 of the command it answers.
                Assert.Equal(1, Rig.Count("Messages", "Direction = 0 AND Mobitel_ID = 7 AND Command_ID = 41 AND MessageCounter = 5"));
                // Two fields of the decoded configuration, checked as stored.
                Assert.Equal("sms@d.ru +7900333", TestDb.Scalar("SELECT CONCAT_WS(' ', DsptEmailSMS, SmsEmailGate) FROM ConfigSms"));
                // The zone command's source text is 25 packets of 320 characters each, 8000 in
                // all.
                Assert.Equal(25 * 320L, Convert.ToInt64(TestDb.Scalar("SELECT LENGTH(SourceText) FROM Sources s JOIN Messages m ON m.Source_ID = s.Source_ID WHERE m.Message_ID = ?p0", sent + 2)));
            }
        }

        [Fact]
        public void Job8_OnlineRecordsAreStoredAndAcknowledged()
        {
            // T001 sends online records 7 and 8. T999 is a tracker that has no row in the
            // database.
            var trackers = Tracker(Records("online", 7, 8));
            trackers.Add("T999", Records("online", 5));
            // A last packet of 8 means the online records leave no gap, so no query is sent.
            using (var rig = new Rig(trackers, beforeStart: () => TestDb.Exec("INSERT INTO DataGpsLastPacket (Mobitel_ID, LastPacketID) VALUES (7, 8)")))
            {
                // The server logs its acknowledgement of T001's online records.
                Rig.Until(() => rig.ServerLog.Contains("(online records of tracker T001)"), "the acknowledgement");
                // The unregistered tracker's records may be handled after T001's are acknowledged.
                Rig.Until(() => rig.Log.Contains("TDM_8"), "TDM_8 for the unregistered tracker");
                // Only T001's two records are stored. T999's record 5 is not.
                Assert.Equal("7,8", TestDb.Scalar("SELECT GROUP_CONCAT(SrvPacketID ORDER BY SrvPacketID) FROM DataGps"));
                Assert.Contains("(идентификатор T999)", rig.Log);
                Assert.DoesNotContain("PacketSendQuery", rig.ServerLog);
            }
        }

        /// <summary>
        /// The service with a controller that the test creates and starts, as the service does once
        /// the key is found (the key itself is never found here).
        /// </summary>
        private sealed class ServiceBehindKey : TDataMngr.TDataMngrService
        {
            /// <summary>
            /// Exposes the service's current controller, so the test can see when it is replaced.
            /// </summary>
            public IMainController Controller { get { return mainController; } }
            /// <summary>
            /// Creates the controller before sending the start message.
            /// </summary>
            public void StartController() { mainController = CreateMainController(); SendStartMessage(); }
            public void StopController() { SendStopMessage(); }
        }

        [Fact]
        public void Job9_ErrorOverflowMakesTheServiceRestartTheController()
        {
            // start: false leaves the rig's controller unstarted, so the service below creates and
            // starts its own. The wrong password makes every login fail.
            using (var rig = new Rig(Tracker(Records("record", 1)), dbPassword: "wrong", start: false))
            {
                var service = new ServiceBehindKey();
                service.StartController();
                // Kept so that a replaced controller can be told apart by reference.
                IMainController first = service.Controller;
                // Every refused login is an error; their overflow makes the service restart the controller.
                Rig.Until(() => rig.Log.Contains("Srv_22"), "the error overflow", 30000);
                // After the overflow, ServiceInit.A4 is set to 'pw', so the controller created by
                // the restart can log in.
                TestDb.Exec("UPDATE ServiceInit SET A4 = 'pw'");
                // A controller that is not the first one shows the service created a new one.
                Rig.Until(() => service.Controller != null && service.Controller != first, "a new controller", 10000);
                Rig.Until(() => Rig.Count("DataGps") == 1, "the new controller at work");
                // Stops the service's own controller, which the rig does not own.
                service.StopController();
            }
        }

        [Fact]
        public void Job10_StatisticsAreReadOverIpcWhileItRuns()
        {
            // The port number makes the channel name unique to this run.
            string name = "TDataMngrStat" + Rig.FreePort();
            // The test opens the server channel itself, in place of the service.
            ChanelInteraction.OpenServerChanel(name);
            try
            {
                StatisticsReader reader = IpcReader(name);
                // The baseline count, because the statistics are shared within the process.
                int connections = reader.ConnectionCount;
                using (var rig = new Rig(Tracker(Records("record", 1, 2))))
                {
                    Rig.Until(() => Rig.Count("DataGps") == 2, "the records stored");
                    // The rig's run adds exactly one connection to the statistics.
                    Assert.Equal(connections + 1, reader.ConnectionCount);
                    Assert.True(reader.SizeOfIncomTraffic > 0);
                    // T001 must have an entry of this kind with a count of at least 2, one for
                    // each fetched record.
                    Assert.Contains(reader.GetLettInfo(), i => i.Login == "T001" && i.Kind == "Дозапрос" && i.Count >= 2);
                }
            }
            finally
            {
                // Closed in finally, so the channel name is released even when an assertion fails.
                ChanelInteraction.CloseServerChanel(name);
            }
        }
    }
}
