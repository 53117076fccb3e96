/*
 * Runs the message handler against the test database. Before each test the message, source,
 * tracker and config tables are emptied, and tracker 7 is registered with the short id A001. Queue
 * adds an outgoing Messages row and returns its id; Flags reads that row's four state columns as
 * one string. The tests check that queued rows become A1 frames, that tracker answers are stored
 * and mark the sent row, and that a failing DB command reports ERROR_DB. Log output is captured by
 * comparing the log before and after an action.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RALRIRO.Protocol.A1;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.DataManagement;
using RALRIRO.SrvKernel.DataManagement.Cache;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using Xunit;

namespace RALRIRO.Tests
{
    /// <summary>
    /// Job 7 against the test database: MsgHandler turns new Messages rows into A1 frames and
    /// stores the trackers' answers; plus the error path of the DB command base.
    /// </summary>
    public class MsgHandlerDbTests
    {
        private readonly MsgHandler handler;

        public MsgHandlerDbTests()
        {
            TestDb.UseTestDatabase();
            foreach (string t in new[] { "Messages", "Sources", "Mobitels", "InternalMobitelConfig", "ConfigSms", "ConfigTel", "ConfigGprsInit" })
                TestDb.Exec("DELETE FROM " + t);
            // Tracker 7, short id A001.
            TestDb.Exec("INSERT INTO Mobitels (Mobitel_ID, InternalMobitelConfig_ID) VALUES (7, 70)");
            TestDb.Exec("INSERT INTO InternalMobitelConfig (ID, devIdShort) VALUES (70, 'A001')");
            handler = new MsgHandler(new BaseDataManager());
        }

        private static int Queue(int commandId, int counter)
        {
            // The insert and LAST_INSERT_ID run in one batch on one connection, so the scalar is
            // the new row's id. Direction 1 marks the row as outgoing.
            return Convert.ToInt32(TestDb.Scalar("INSERT INTO Messages (Mobitel_ID, Command_ID, MessageCounter, Direction) " +
                                                 "VALUES (7, ?p0, ?p1, 1); SELECT LAST_INSERT_ID()", commandId, counter));
        }

        private static string Flags(int messageId)
        {
            // Column order isNew, isDelivered, isErrorCfg, isErrorDelivered; "1000" means new
            // only.
            return (string)TestDb.Scalar("SELECT CONCAT(isNew, isDelivered, isErrorCfg, isErrorDelivered) FROM Messages WHERE Message_ID = ?p0", messageId);
        }

        /// <summary>
        /// Joins every log file in name order, giving one text that only grows while the test runs.
        /// </summary>
        private static string ReadLogs()
        {
            string dir = Logger.GetLogPath();
            return Directory.Exists(dir)
                ? string.Concat(Directory.GetFiles(dir).OrderBy(f => f).Select(File.ReadAllText))
                : "";
        }

        /// <summary>
        /// Returns what the action appended to the logs, on the condition that nothing rewrites
        /// earlier log text meanwhile.
        /// </summary>
        private static string LogOf(Action action)
        {
            string before = ReadLogs();
            action();
            return ReadLogs().Substring(before.Length);
        }

        [Fact]
        public void GetOutgoingA1Messages_EncodesSetAndQuery_SkipsMissingPayload_FlagsUnsupported()
        {
            // Four queued rows: a set command with its ConfigSms row, a query that needs no
            // payload row, a set whose ConfigTel row is missing, and a command code the handler
            // does not support.
            int smsSet = Queue(11, 5);
            TestDb.Exec("INSERT INTO ConfigSms (Message_ID, DsptEmailSMS, DsptEmailGprs, SmsCentre, SmsDspt, SmsEmailGate) " +
                        "VALUES (?p0, 'sms@d.ru', 'gprs@d.ru', '+7900111', '+7900222', '+7900333')", smsSet);
            int eventQuery = Queue(33, 6);
            int phoneSetNoRow = Queue(12, 7);
            int gprsSocket = Queue(52, 8);

            System.Collections.Generic.List<OutgoingMsg> msgs = null;
            string log = LogOf(() => msgs = handler.GetOutgoingA1Messages(7, "A001"));

            // Only the set and the query come out, in queue order.
            Assert.Equal(new[] { smsSet, eventQuery }, msgs.Select(m => m.MessageId).ToArray());
            CommonDescription sms = msgs[0].Message, query = msgs[1].Message;
            Assert.Equal(Util.GetStringFromByteArray(sms.Source), sms.Message);
            Assert.Equal(CommandDescriptor.EventConfigQuery, query.CommandID);
            Assert.Equal(320, query.Message.Length);

            // The set frame carries the database row: the tracker's echo decodes to it.
            var echo = (SmsAddrConfig)Decoder.DecodeMessage(TestData.AsAnswer(sms.Source, 21));
            Assert.Equal(new[] { "A001", "5", "sms@d.ru", "gprs@d.ru", "+7900111", "+7900222", "+7900333" },
                new[] { echo.ShortID, echo.MessageID.ToString(), echo.DsptEmailSMS, echo.DsptEmailGprs, echo.SmsCentre, echo.SmsDspt, echo.SmsEmailGate });

            // Missing payload: skipped and still new; unsupported code: logged and flagged as an error.
            Assert.Equal("1000", Flags(phoneSetNoRow));
            Assert.Equal("0010", Flags(gprsSocket));
            Assert.Contains("Srv_174", log);
            Assert.Equal("1000", Flags(smsSet));
        }

        [Fact]
        public void HandleIncomingMessage_AnswerIsSavedAndMarksDelivered()
        {
            int sent = Queue(11, 9);
            var config = new SmsAddrConfig { ShortID = "A001", MessageID = 9, DsptEmailSMS = "sms@d.ru", DsptEmailGprs = "g@d.ru",
                                             SmsCentre = "+7900111", SmsDspt = "+7900222", SmsEmailGate = "+7900333" };
            Encoder.EncodeSmsAddrConfigSet(config);
            byte[] answer = TestData.AsAnswer(config.Source, 21);

            // Error code 0 with the id of the sent row: the answer is stored and that row is
            // marked delivered.
            handler.HandleIncomingMessage(answer, 0, sent);

            Assert.Equal("1100", Flags(sent));
            // The answer becomes an incoming row (Direction 0) with the answer code 21 and the
            // same counter, 9.
            int incoming = Convert.ToInt32(TestDb.Scalar("SELECT Message_ID FROM Messages WHERE Direction = 0 AND Mobitel_ID = 7 AND Command_ID = 21 AND MessageCounter = 9"));
            Assert.Equal(Util.GetStringFromByteArray(answer),
                TestDb.Scalar("SELECT s.SourceText FROM Sources s JOIN Messages m ON m.Source_ID = s.Source_ID WHERE m.Message_ID = ?p0", incoming));
            Assert.Equal("sms@d.ru g@d.ru +7900111 +7900222 +7900333",
                TestDb.Scalar("SELECT CONCAT_WS(' ', DsptEmailSMS, DsptEmailGprs, SmsCentre, SmsDspt, SmsEmailGate) FROM ConfigSms WHERE Message_ID = ?p0", incoming));

            // A provider answer stores its init string (not the frame) in ConfigGprsInit.
            var provider = new GprsProviderConfig { ShortID = "A001", MessageID = 10, Domain = "internet.ru", InitString = "AT+CGDCONT=1" };
            Encoder.EncodeGprsProviderConfigSet(provider);
            // The provider set is queued as code 54, and its answer comes back as code 64.
            handler.HandleIncomingMessage(TestData.AsAnswer(provider.Source, 64), 0, Queue(54, 10));
            Assert.Equal("internet.ru AT+CGDCONT=1", TestDb.Scalar("SELECT CONCAT_WS(' ', g.Domain, g.InitString) FROM ConfigGprsInit g " +
                "JOIN Messages m ON m.Message_ID = g.Message_ID WHERE m.Command_ID = 64 AND m.Direction = 0"));
        }

        [Fact]
        public void HandleIncomingMessage_ErrorCode_And_UnknownTracker()
        {
            int failed = Queue(12, 1);
            // A non-zero error code with no payload flags the sent row as new and failed to
            // deliver: "1001".
            handler.HandleIncomingMessage(null, 1, failed);
            Assert.Equal("1001", Flags(failed));

            int sent = Queue(11, 2);
            var config = new SmsAddrConfig { ShortID = "ZZZZ", MessageID = 2 };
            Encoder.EncodeSmsAddrConfigSet(config);
            string log = LogOf(() => handler.HandleIncomingMessage(TestData.AsAnswer(config.Source, 21), 0, sent));

            // An answer from an unknown short id is logged under Srv_171 with the id, and nothing
            // is stored in Sources, Messages or ConfigSms.
            Assert.Contains("Srv_171", log);
            Assert.Contains("ZZZZ", log);
            Assert.Equal(0L, TestDb.Scalar("SELECT COUNT(*) FROM Sources"));
            Assert.Equal(0L, TestDb.Scalar("SELECT COUNT(*) FROM Messages WHERE Direction = 0"));
            Assert.Equal(0L, TestDb.Scalar("SELECT COUNT(*) FROM ConfigSms"));
        }

        /// <summary>A command whose SQL fails on the server.</summary>
        private class BrokenCommand : SrvDbCommand
        {
            public BrokenCommand(string connectionString) : base(connectionString)
            {
                // The table does not exist, so the server rejects the statement.
                MyDbCommand.CommandText = "UPDATE NoSuchTable SET x = 1";
            }

            /// <summary>
            /// Exposes the connection state so the test can check the base closed it after the
            /// failure.
            /// </summary>
            public ConnectionState State { get { return Connection.State; } }

            /// <summary>
            /// Opens the connection itself and lets the database exception escape to the base
            /// Execute.
            /// </summary>
            protected override ExecutionStatus InternalExecute()
            {
                MyDbCommand.Connection = Connection;
                Connection.Open();
                MyDbCommand.ExecuteNonQuery();
                return ExecutionStatus.OK;
            }
        }

        [Fact]
        public void SrvDbCommand_FailingSql_GivesErrorDb_Logs_ClosesConnection()
        {
            var command = new BrokenCommand(TestDb.ConnectionString);
            ExecutionStatus status = ExecutionStatus.OK;
            string log = LogOf(() => status = command.Execute());

            // The base Execute turns the failure into ERROR_DB. It logs Srv_49 with the class name
            // and the server's message, closes the connection and clears IsBusy.
            Assert.Equal(ExecutionStatus.ERROR_DB, status);
            Assert.Contains("Srv_49", log);
            Assert.Contains("BrokenCommand", log);
            Assert.Contains("nosuchtable", log.ToLowerInvariant());
            Assert.Equal(ConnectionState.Closed, command.State);
            Assert.False(command.IsBusy);
            // The next run opens the connection again and fails the same way.
            Assert.Equal(ExecutionStatus.ERROR_DB, command.Execute());

            // The pool refuses this command type with an ApplicationException whose message
            // contains Srv_46.
            var e = Assert.Throws<ApplicationException>(() => new CommandPool().GetDbCommand<BrokenCommand>());
            Assert.Contains("Srv_46", e.Message);
        }
    }
}
