/*
 * Buffers incoming GPS rows in memory and writes them to MySQL in batches, and provides the
 * database reads and writes used by the A1 command handling. InsertDataGPS adds rows under a
 * static lock and flushes at once at 100 rows; otherwise a one-shot 3-second timer calls
 * FlushDataGpsBuffer, whose finally block restarts the timer, so once started a flush repeats
 * every 3 seconds. A flush sends rows only while the connectAvailable flag, set by
 * PossibleToConnect, is true. It uses a subclass-supplied insert command, splits failed batches
 * recursively down to single rows, then runs a subclass-supplied transfer command. The A1 methods
 * each take a command from the shared command pool, initialise it with ids or values, and either
 * return its ExecutionStatus or fill a config object the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RALRIRO.SrvKernel.ErrorHandling;
using TransitServisLib;
using MySql.Data.MySqlClient;
using System.Threading;
// using RALRIRO.SrvKernel.SrvCommand.NavigationBlock;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.Protocol.A1;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.DataManagement.Cache;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.Logging;
using System.Timers;
// using RALRIRO.SrvKernel.SourcePacket;

namespace RALRIRO.SrvKernel.DataManagement
{
    /// <summary>
    /// Subclasses must override GetInsertDataInBufferDBCommand and GetTransferBufferDBCommand. The
    /// base versions throw NotImplementedException; the flush path catches it and logs it, so a
    /// manager without these overrides keeps its buffered rows instead of storing them.
    /// </summary>
    public class BaseDataManager
    {
        /// <summary>
        /// Static, so every BaseDataManager instance shares it. InsertDataGPS, the timer handler
        /// and ManualFlushDataGpsBuffer all take it, so buffer edits and flushes never run at the
        /// same time, even across different instances.
        /// </summary>
        private static object syncNewDataGPSObject = new object();
        /// <summary>
        /// Row count at which InsertDataGPS flushes inside the same call instead of waiting for the
        /// timer; e.g. a buffer with 98 rows that receives 3 more reaches 101 and all 101 are sent
        /// at once.
        /// </summary>
        private const int MAX_ROW_COUNT = 100;
        /// <summary>
        /// Timer delay in milliseconds. Because AutoReset is false, this is the delay after each
        /// Start, not a fixed clock period.
        /// </summary>
        private const int FLUSH_BUFFER_INTERVAL = 3000;
        /// <summary>
        /// Static lock that serialises PossibleToConnect across all instances, so two checks never
        /// write connectAvailable at the same time.
        /// </summary>
        private static volatile object syncObject = new object();
        /// <summary>
        /// One-shot timer that drives periodic flushes. FlushDataGpsBuffer restarts it in its
        /// finally block, and InsertDataGPS stops and restarts it around each addition.
        /// </summary>
        private System.Timers.Timer timerFlushData;
        /// <summary>
        /// Rows waiting to be inserted. They are read, added and cleared only while
        /// syncNewDataGPSObject is held.
        /// </summary>
        private CacheDataGps bufferDatagGPS;
        /// <summary>
        /// Source of the command used by every A1 method. CreateCommandPool assigns it during
        /// construction.
        /// </summary>
        protected ICommandPool commandPool;
        protected ICommandCache _commandCache;
        /// <summary>
        /// Cache for GetConnectionString. It is empty until the first request, and after that it
        /// keeps the built string, including any appended options.
        /// </summary>
        protected volatile string connectionString;
        /// <summary>
        /// Written by PossibleToConnect and read without a lock by the flush path; it stays false
        /// until the first check, so nothing is flushed before a connection has been checked.
        /// </summary>
        private volatile bool connectAvailable;


        #region конструктор
        public string ConnectionString
        {
            // Every read goes through the virtual GetConnectionString, so an override changes the
            // string used by the command pool, the connection check and the log messages.
            get { return GetConnectionString(); }
        }

        protected virtual string GetConnectionString()
        {
            // The string is built only once. Later calls return the cached value, so changes to
            // SrvSettings after the first call are not picked up.
            if (string.IsNullOrEmpty(connectionString))
            {

                // The port goes through Convert.ToUInt32, so a value it cannot convert throws
                // here. The constructor reads ConnectionString through CreateCommandPool, so such
                // a value makes construction itself fail.
                var connectionStringBuilder = new MySqlConnectionStringBuilder
                                                  {
                                                      Server = SrvSettings.DataBaseHost,
                                                      Port =
                                                          Convert.
                                                              ToUInt32(SrvSettings.DataBasePort),
                                                      Database = SrvSettings.DataBaseName,
                                                      UserID = SrvSettings.DataBaseUser,
                                                      Password = SrvSettings.DataBasePassword
                                                  };
                // The builder's key=value text is cached first. The options below are appended to
                // the cached field, and the appended version is what every later call returns.
                connectionString = connectionStringBuilder.ToString();
                // Extra options are appended as a raw fragment after a semicolon; e.g. an options
                // value of "Option=Value" gives "...;Option=Value".
                if (SrvSettings.DataBaseAdditionalOptions != "")
                    connectionString += ';' + SrvSettings.DataBaseAdditionalOptions;
            }
            return connectionString;
        }

        /// <summary>
        /// Строка подключения без пароля для вывода в журнал
        /// </summary>
        private string GetConnectionStringForLog()
        {
            // The full string is parsed again so the password can be masked wherever it sits.
            // Error and debug messages use this masked copy, never the real string.
            try
            {
                var builder = new MySqlConnectionStringBuilder(ConnectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                    builder.Password = "*****";
                return builder.ToString();
            }
            catch (Exception)
            {
                // A string the builder cannot parse gives an empty result, so building a log
                // message never throws here.
                return string.Empty;
            }
        }

        /// <summary>
        /// The order matters: the command pool is created first, from ConnectionString, then the
        /// buffer and the timer. The timer is not started here; the first Start comes from
        /// InsertDataGPS or from a flush.
        /// </summary>
        public BaseDataManager()
        {
            // This virtual call runs from the base constructor, so an override executes before any
            // derived constructor body. It must not depend on state that body sets.
            CreateCommandPool();

            bufferDatagGPS = new CacheDataGps();

            timerFlushData = new System.Timers.Timer(FLUSH_BUFFER_INTERVAL);
            // In one-shot mode the timer fires once per Start. The next tick is scheduled only
            // when a flush finishes and restarts it, so timed flushes run one after another rather
            // than piling up.
            timerFlushData.AutoReset = false;
            timerFlushData.Elapsed += OnElapsedEventHandler;
        }

        /// <summary>
        /// Takes the shared CommandPool.Instance and initialises it with this manager's connection
        /// string. It also builds a command cache with its own DbCommandFactory over the same
        /// string.
        /// </summary>
        protected virtual void CreateCommandPool()
        {
            commandPool = CommandPool.Instance;
            commandPool.Init(this.ConnectionString);
            _commandCache = new CommandCache(new SrvDBCommand.Factory.DbCommandFactory(this.ConnectionString));
        }
        #endregion

        #region Методы и свойства для проверки доступности базы данных

        public bool ConnectAvailable
        {
            // Returns the result of the last PossibleToConnect call without contacting the
            // database. It is false until the first check.
            get { return connectAvailable; }

        }
        /// <summary>
        /// Проверка доступности базы данных
        /// </summary>
        /// <returns></returns>
        public bool PossibleToConnect()
        {
            // Opens and closes a new connection under the static lock, and treats any exception as
            // unavailable. The flag is set to true first, so a successful open leaves it true and
            // a failure sets it to false before the return.
            lock (syncObject)
            {
                connectAvailable = true;
                MySqlConnection connection;
                try
                {
                    connection = new MySqlConnection(ConnectionString);
                    connection.Open();
                    connection.Close();
                }
                catch (Exception)
                {
                    connectAvailable = false;

                    // Пробрасывать и выводить это исключение здесь не имеет смысла.
                }

                // The flag is read inside the lock, so the value returned is the one this call
                // produced, not one written by a check running at the same time.
                return connectAvailable;
            }
        }
        #endregion

        /// <summary>
        /// Raised by CheckConnect each time a check fails. The delegate is called with no
        /// arguments, so handlers learn nothing beyond the failure itself and must query
        /// ConnectAvailable if they need the state.
        /// </summary>
        public event SimpleEventDelegate eventDbNotAvailable;

        #region Доп. методы обработки недоступности базы данных
        /// <summary>
        /// Проверка подключения к бд.
        /// </summary>
        protected bool CheckConnect()
        {
            bool isConnect = true;

            // Each failed check both logs Srv_45 and raises eventDbNotAvailable. A flush whose
            // InsertData splits a failing batch several times can therefore produce several log
            // entries and events in one pass.
            if (!PossibleToConnect())
            {
                isConnect = false;
                // The connection string in the message comes from GetConnectionStringForLog, so
                // the password is shown as *****. If the string cannot be parsed, the message ends
                // with an empty string.
                ErrorHandle(new ApplicationException(string.Format("Srv_45. Невозможно подключиться к базе данных. Строка подключения: {0}", GetConnectionStringForLog())));

                if (eventDbNotAvailable != null)
                    eventDbNotAvailable();
            }

            return isConnect;
        }
        #endregion

        /// <summary>
        /// Загрузка в кэш необходимых справочников
        /// </summary>
        public virtual void FillLocalCache()
        {
        }



        /// <summary>
        /// buffer data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so it takes the same static lock as
            // InsertDataGPS before it flushes. A timed flush cannot interleave with rows being
            // added.
            lock (syncNewDataGPSObject)
            {
                FlushDataGpsBuffer();
            }
        }

        public void InsertDataGPS(params string[] dataGPS)
        {
            // Null is rejected before the lock is taken. The parameter name in the exception is
            // the literal text given here.
            if (dataGPS == null)
                throw new ArgumentNullException("string[] DataGPS", "Srv_43. В метод DataManager.InsertDataInBuffer не передан обязательный параматр DataGpsStruct[] DataGPS.");

            lock (syncNewDataGPSObject)
            {
                // An empty call changes nothing, and a pending timed flush stays pending.
                if (dataGPS.Length == 0)
                    return;

                // The timer is stopped first, so the three-second delay starts again from this
                // call while the buffer stays under the limit. E.g. rows arriving every second
                // keep postponing the timed flush, and the data is written only when 100 rows have
                // built up.
                if (timerFlushData.Enabled)
                    timerFlushData.Stop();

                foreach (string item in dataGPS)
                {
                    bufferDatagGPS.Add(item);
                }

                // At 100 or more rows the flush runs inside this call, and its finally block
                // restarts the timer. Below that, the timer is started if it is idle. E.g. 40
                // buffered rows plus 70 new ones make 110, and all 110 are flushed together.
                if (bufferDatagGPS.GetCount() >= MAX_ROW_COUNT)
                    FlushDataGpsBuffer();
                else if (!timerFlushData.Enabled)
                    timerFlushData.Start();
            }
        }

        /// <summary>
        /// Forces a flush on demand. It takes the same lock, so it waits for any insert or timed
        /// flush in progress, and it restarts the timer afterwards like every other flush.
        /// </summary>
        public void ManualFlushDataGpsBuffer()
        {
            lock (syncNewDataGPSObject)
            {
                FlushDataGpsBuffer();
            }
        }

        /// <summary>
        /// The caller must hold syncNewDataGPSObject. Rows are sent only while ConnectAvailable is
        /// true. While the flag is false, this method does not check the connection again, so rows
        /// stay buffered until a later PossibleToConnect call succeeds.
        /// </summary>
        private void FlushDataGpsBuffer()
        {
            // A pending tick is cancelled here. The finally block starts the timer again whatever
            // the outcome, so each flush schedules the next one three seconds later.
            if (timerFlushData.Enabled)
                timerFlushData.Stop();

            try
            {
                // With the flag false nothing is sent. An empty buffer skips the database
                // entirely, so an idle tick only restarts the timer.
                if (ConnectAvailable && bufferDatagGPS.GetCount() > 0)
                {
                    // InsertData returns how many rows were stored. It has already retried failed
                    // batches in smaller pieces by the time it returns.
                    int count = InsertData(bufferDatagGPS.GetArray());
                    if (count > 0)
                    {
                        // The whole buffer is cleared as soon as any row was stored; e.g. if 97 of
                        // 100 rows went in, all 100 are cleared and the 3 rejected rows are not
                        // tried again.
                        bufferDatagGPS.Clear();
                        // TransferBuffer moves the inserted rows on. A non-OK status only triggers
                        // a connection check, because the buffer has already been cleared at this
                        // point.
                        if (TransferBuffer() != ExecutionStatus.OK)
                            CheckConnect();
                    }
                    else
                    {
                        // When the check fails, the buffer is kept as it is and is sent again by a
                        // later flush once ConnectAvailable is true.
                        if (CheckConnect())
                        {
                            // Если строки не добавляются по причине ошибки в данных, то ходить по кругу нет смысла. Можно очистить буфер и ничего не делать.
                            bufferDatagGPS.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including NotImplementedException from a command getter that was
                // not overridden, is logged and followed by a connection check. Rows stay buffered
                // unless the exception came after Clear.
                ErrorHandler.Handle(ex);
                CheckConnect();
            }
            finally
            {
                timerFlushData.Start();
            }
        }

        /// <summary>
        /// Sends the array as one command. If that fails and the database still answers, it splits
        /// the array recursively and returns the number of rows stored. Arrays longer than 5 are
        /// halved; arrays of 5 or fewer are retried one row at a time.
        /// </summary>
        private int InsertData(params string[] dataGpsBuffer)
        {
            int insertDataGpsBufferCount = 0;
            if (dataGpsBuffer.Length == 0)
                return insertDataGpsBufferCount;

            // A subclass supplies the command. The same command object is initialised again for
            // each single-row retry below.
            ISrvDbCommand insertDbCommand = GetInsertDataInBufferDBCommand();

            insertDbCommand.Init(new object[] { dataGpsBuffer });
            ExecutionStatus res = insertDbCommand.Execute();

            if (res != ExecutionStatus.OK)
            {
                // A failed batch is split only if the database is reachable. Otherwise this call
                // contributes 0, and FlushDataGpsBuffer keeps the rows when the top-level count is
                // 0.
                if (!CheckConnect())
                    return 0;

                if (dataGpsBuffer.Length > 5)
                {
                    // Halving example: 100 rows fail and become 50+50; each 50 becomes 25+25, each
                    // 25 becomes 12+13, 12 becomes 6+6 and 13 becomes 6+7, until pieces of 3 or 4
                    // rows reach the per-row loop. Only pieces that fail are split further.
                    int mid = dataGpsBuffer.Length / 2;
                    // On odd lengths the second half takes the extra row; e.g. 7 splits into 3 and
                    // 4, and 13 splits into 6 and 7.
                    int lenth = dataGpsBuffer.Length - mid;
                    string[] d1 = new string[mid];
                    string[] d2 = new string[lenth];
                    Array.Copy(dataGpsBuffer, 0, d1, 0, mid);
                    Array.Copy(dataGpsBuffer, mid, d2, 0, lenth);
                    insertDataGpsBufferCount += InsertData(d1);
                    insertDataGpsBufferCount += InsertData(d2);
                }
                else
                {
                    // Rows are retried one at a time, from the last to the first. Each success
                    // adds 1; e.g. 4 rows with one bad row return 3.
                    for (int i = dataGpsBuffer.Length - 1; i >= 0; i--)
                    {
                        insertDbCommand.Init(new object[] { new string[] { dataGpsBuffer[i] } });
                        res = insertDbCommand.Execute();
                        if (res == ExecutionStatus.OK)
                            insertDataGpsBufferCount++;
                    }
                }
            }
            else
            {
                // The whole batch went in, so every row counts as stored.
                insertDataGpsBufferCount = dataGpsBuffer.Length;
            }

            return insertDataGpsBufferCount;
        }

        /// <summary>
        /// Must be overridden. The base version throws, so a manager without an insert command
        /// fails on its first flush with rows in the buffer, where the exception is caught and
        /// logged.
        /// </summary>
        protected virtual ISrvDbCommand GetInsertDataInBufferDBCommand()
        {
            throw new NotImplementedException(string.Format("Srv_1. Метод {0} класса {1} должен быть перекрыт в потомках. Не следует вызывать его напрямую.", "GetInsertDataInBufferDBCommandType", "BaseDataManager"));
        }

        /// <summary>
        /// Перенос данных из буфера в основную таблицу
        /// </summary>
        public ExecutionStatus TransferBuffer()
        {
            // In debug mode the log line includes the connection string with the password masked.
            if (SrvSettings.DebugMode)
                WriteDebug(string.Format("Сброс данных из буфера в основную таблицу. Строка подключения: {0}", GetConnectionStringForLog()));

            // Executes the subclass command and returns its status unchanged. FlushDataGpsBuffer
            // calls this right after a successful insert.
            return GetTransferBufferDBCommand().Execute();
        }

        /// <summary>
        /// Must be overridden like the insert getter. Calling TransferBuffer on a manager without
        /// this override throws NotImplementedException to its caller.
        /// </summary>
        protected virtual ISrvDbCommand GetTransferBufferDBCommand()
        {
            throw new NotImplementedException(string.Format("Srv_1. Метод {0} класса {1} должен быть перекрыт в потомках. Не следует вызывать его напрямую.", "GetTransferBufferDBCommandType", "BaseDataManager"));
        }

        /// <summary>
        /// Subtracts PriorTimeValue from the current local time with seconds and milliseconds
        /// dropped; e.g. at 10:15:42 a prior value of 10:10:00 gives 5 minutes. A prior value later
        /// than the truncated current time gives a negative span.
        /// </summary>
        protected TimeSpan GetPassedTime(DateTime PriorTimeValue)
        {
            DateTime CurrentTime = DateTime.Now;
            DateTime CurrentTimeMinusSec = new DateTime(CurrentTime.Year, CurrentTime.Month, CurrentTime.Day, CurrentTime.Hour, CurrentTime.Minute, 0);

            return CurrentTimeMinusSec - PriorTimeValue;
        }

        #region Handle events

        /// <summary>
        /// Passes the exception to the shared ErrorHandler and returns; the exception is not
        /// rethrown.
        /// </summary>
        protected void ErrorHandle(Exception Ex)
        {
            ErrorHandler.Handle(Ex);
        }

        /// <summary>
        /// Every debug message from this class goes to the shared Logger with the "dm&gt;" prefix.
        /// </summary>
        protected void WriteDebug(string message)
        { Logger.WriteDebug("dm>", message); }
        #endregion

        // Вспомогательные методы для работы команд обработки пакетов от телетрека

        #region A1 Support

        /// <summary>
        /// Подсчет кол-ва неотправленных сообщений
        /// </summary>
        /// <returns> Кол-во сообщений (0 если нет)</returns>
        public int GetNewMessageCount()
        {
            WriteDebug("A1. Подсчет кол-ва неотправленных сообщений");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectNewMessageCount>();

            // A failed query also returns 0, so callers cannot tell an error from an empty queue.
            if (cmd.Execute() != ExecutionStatus.OK)
                return 0;

            return ((A1SelectNewMessageCount)cmd).Count;
        }

        /// <summary>
        /// Выборка из таблицы messages список телетреков с новыми сообщениями
        /// </summary>
        /// <returns> Список Id телетреков </returns>
        public List<int> GetMobitelsInNewMessages()
        {
            WriteDebug("A1. Загрузка из БД списка телетреков для которых предназначены сообщения.");

            var ids = new List<int>();

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectMobitelsInNewMessages>();

            // Read errors are logged and not rethrown. The ids collected before the error are
            // returned, so an empty list can mean either no messages or a failure.
            try
            {
                ExecutionStatus result;
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        while (reader.Read())
                            ids.Add(reader.GetInt32("MobitelId"));
                    }
                    finally
                    {
                        // The reader is closed in its own finally and the command's connection in
                        // the outer one, so both are released even when Read throws. Every reader
                        // method below uses this same pattern.
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return ids;
        }

        /// <summary>
        /// Выборка из таблицы messages список новых сообщений
        /// </summary>
        /// <param name="mobitelId">Id телетрека</param>
        /// <param name="shortId">ShortId телетрека</param>
        /// <returns> Список новых сообщений </returns>
        internal List<NewMessage> GetNewMessages(int mobitelId, string shortId)
        {
            WriteDebug(string.Format("A1. Загрузка из БД информации о неотправленных сообщениях телетрека {0}", mobitelId));

            var messages = new List<NewMessage>();

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectNewMessages>();

            // Only mobitelId is passed to the query. shortId never reaches the database; it is
            // copied into every returned message as DevIdShort.
            cmd.Init(mobitelId);
            try
            {
                ExecutionStatus result;
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            // MobitelID and DevIdShort come from the arguments and the other three
                            // fields from the row; e.g. three rows give three messages that share
                            // the same mobitel values.
                            var msg = new NewMessage
                                          {
                                              MessageId = reader.GetInt32("MessageId"),
                                              MobitelID = mobitelId,
                                              DevIdShort = shortId,
                                              CommandID = reader.GetInt32("CommandID"),
                                              MessageCounter = reader.GetInt32("MessageCounter")
                                          };
                            messages.Add(msg);
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return messages;
        }

        internal ExecutionStatus GetSmsAddrConfig(int messageId, SmsAddrConfig config)
        {
            // The config getters below share one pattern. A null target throws, only the first row
            // is read, no row gives ERROR_DATA, an exception gives ERROR_DB, and otherwise the
            // status from ExecuteReader is returned.
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetSmsAddrConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек SMS (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigSms>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        // Only the first row is used; any further rows are ignored.
                        if (reader.Read())
                        {
                            // These columns are read without NULL checks. The event, id and
                            // GPS-query getters, by contrast, skip NULL columns and leave the
                            // property as it was.
                            config.DsptEmailSMS = reader.GetString("DsptEmailSMS");
                            config.DsptEmailGprs = reader.GetString("DsptEmailGprs");
                            config.SmsCentre = reader.GetString("SmsCentre");
                            config.SmsDspt = reader.GetString("SmsDspt");
                            config.SmsEmailGate = reader.GetString("SmsEmailGate");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The status is overwritten here, so an exception while copying fields returns
                // ERROR_DB even though some fields of config may already be set.
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetPhoneNumberConfig(int messageId, PhoneNumberConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetPhoneNumberConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек телефонных номеров (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigPhone>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        // All eight columns are copied from one row. When no row exists, config is
                        // left unchanged and ERROR_DATA is returned.
                        if (reader.Read())
                        {
                            config.NumberSOS = reader.GetString("NumberSOS");
                            config.NumberDspt = reader.GetString("NumberDspt");
                            config.NumberAccept1 = reader.GetString("NumberAccept1");
                            config.NumberAccept2 = reader.GetString("NumberAccept2");
                            config.NumberAccept3 = reader.GetString("NumberAccept3");
                            config.Name1 = reader.GetString("Name1");
                            config.Name2 = reader.GetString("Name2");
                            config.Name3 = reader.GetString("Name3");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetEventConfig(int messageId, EventConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetEventConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек событий (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigEvent>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // Each column is copied only when it is not NULL, so a NULL leaves the
                            // config's existing value. Column names differ from the properties
                            // they fill (deltaTimeZone goes to SpeedChange, dist1Log to CourseBend
                            // and so on), so renaming either side means editing this mapping.
                            if (!reader.IsDBNull(reader.GetOrdinal("deltaTimeZone")))
                                config.SpeedChange = (SByte)reader.GetInt16("deltaTimeZone");

                            if (!reader.IsDBNull(reader.GetOrdinal("dist1Log")))
                                config.CourseBend = reader.GetUInt16("dist1Log");

                            if (!reader.IsDBNull(reader.GetOrdinal("dist2Send")))
                                config.Distance1 = reader.GetUInt16("dist2Send");

                            if (!reader.IsDBNull(reader.GetOrdinal("dist3Zone")))
                                config.Distance2 = reader.GetUInt16("dist3Zone");

                            if (!reader.IsDBNull(reader.GetOrdinal("tmr1Log")))
                                config.MinSpeed = reader.GetUInt16("tmr1Log");

                            if (!reader.IsDBNull(reader.GetOrdinal("tmr2Send")))
                                config.Timer1 = reader.GetUInt16("tmr2Send");

                            if (!reader.IsDBNull(reader.GetOrdinal("tmr3Zone")))
                                config.Timer2 = reader.GetUInt16("tmr3Zone");

                            if (!reader.IsDBNull(reader.GetOrdinal("gprsEmail")))
                                config.GprsEmail = reader.GetUInt16("gprsEmail");

                            // Columns maskEvent1 to maskEvent31 fill EventMask[0] to
                            // EventMask[30]; e.g. maskEvent7 goes to index 6. EventMask therefore
                            // needs at least 31 slots; otherwise the index error is caught and
                            // ERROR_DB is returned.
                            for (int i = 1; i <= 31; i++)
                            {
                                string  fieldName = "maskEvent" + i;
                                if (!reader.IsDBNull(reader.GetOrdinal(fieldName)))
                                    config.EventMask[i - 1] = reader.GetUInt16(fieldName);
                            }
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetUniqueConfig(int messageId, UniqueConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetUniqueConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек уникальных параметров (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigUnique>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // The dispatcher id and both password strings are copied into config
                            // exactly as read from the row.
                            config.DispatcherID = reader.GetString("DispatcherID");
                            config.Password = reader.GetString("Password");
                            config.TmpPassword = reader.GetString("TmpPassword");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetIdConfig(int messageId, IdConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetIdConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек идентификационных параметров (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigId>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // Eight nullable string columns, each copied only when present; e.g. a
                            // row with devIdLong NULL leaves config.DevIdLong at its previous
                            // value.
                            if (!reader.IsDBNull(reader.GetOrdinal("devIdShort")))
                                config.DevIdShort = reader.GetString("devIdShort");

                            if (!reader.IsDBNull(reader.GetOrdinal("devIdLong")))
                                config.DevIdLong = reader.GetString("devIdLong");

                            if (!reader.IsDBNull(reader.GetOrdinal("moduleIdGps")))
                                config.ModuleIdGps = reader.GetString("moduleIdGps");

                            if (!reader.IsDBNull(reader.GetOrdinal("moduleIdGsm")))
                                config.ModuleIdGsm = reader.GetString("moduleIdGsm");

                            if (!reader.IsDBNull(reader.GetOrdinal("moduleIdRf")))
                                config.ModuleIdRf = reader.GetString("moduleIdRf");

                            if (!reader.IsDBNull(reader.GetOrdinal("moduleIdSs")))
                                config.ModuleIdSs = reader.GetString("moduleIdSs");

                            if (!reader.IsDBNull(reader.GetOrdinal("verProtocolLong")))
                                config.VerProtocolLong = reader.GetString("verProtocolLong");

                            if (!reader.IsDBNull(reader.GetOrdinal("verProtocolShort")))
                                config.VerProtocolShort = reader.GetString("verProtocolShort");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetMessageToDriver(int messageId, MessageToDriver config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetMessageToDriver", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД сообщения водителю (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectMessageToDriver>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // Only the Message column is read, and it becomes the text of the
                            // config.
                            config.Text = reader.GetString("Message");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetZoneConfig(int messageId, ZoneConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetZoneConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек контрольных зон (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectZones>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        // There is one row per zone. For each, the points are loaded with a
                        // separate pool command, and the zone is added only when that load returns
                        // OK with at least one point; e.g. of three zones where one has no points,
                        // two are added.
                        while (reader.Read())
                        {
                            int zoneId = reader.GetInt32("Zone_ID");
                            var points = new List<ZonePoint>();
                            if (GetZonePoints(zoneId, points) == ExecutionStatus.OK && points.Count > 0)
                            {
                                // The four mask bytes are passed in this order: In_flag, Out_flag,
                                // In_flag2, Out_flag2.
                                config.AddZone(new Zone(new ZoneMask(reader.GetByte("In_flag"), reader.GetByte("Out_flag"),
                                                                     reader.GetByte("In_flag2"),
                                                                     reader.GetByte("Out_flag2")), points.ToArray()));
                            }
                        }
                        // Returns ERROR_DATA when config holds no zones after the loop. ZoneCount
                        // counts everything in config, so zones added before this call also let
                        // the check pass.
                        if (config.ZoneCount == 0)
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        private ExecutionStatus GetZonePoints(int zoneId, List<ZonePoint> points)
        {
            if (points == null)
                throw new ArgumentNullException("points", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetZonePoints", "BaseDataManager", "points"));

            WriteDebug(string.Format("A1. Загрузка из БД точек контрольной зоны {0}", zoneId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectZonePoints>();

            // Points are appended to the caller's list rather than replacing it. If an exception
            // stops the read, the list may hold some points, but the ERROR_DB result makes
            // GetZoneConfig skip that zone.
            cmd.Init(zoneId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        while (reader.Read())
                            points.Add(new ZonePoint(reader.GetInt32("Latitude"), reader.GetInt32("Longitude")));
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetGprsBaseConfig(int messageId, GprsBaseConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetGprsBaseConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД основных настроек GPRS (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigGprsBase>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // Mode is read as UInt16 and the rest as strings. The short column
                            // names (Apnserv, Ispun and so on) are mapped here to the named
                            // properties.
                            config.Mode = reader.GetUInt16("Mode");
                            config.ApnServer = reader.GetString("Apnserv");
                            config.ApnLogin = reader.GetString("Apnun");
                            config.ApnPassword = reader.GetString("Apnpw");
                            config.DnsServer = reader.GetString("Dnsserv1");
                            config.DialNumber = reader.GetString("Dialn1");
                            config.GprsLogin = reader.GetString("Ispun");
                            config.GprsPassword = reader.GetString("Isppw");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetGprsEmailConfig(int messageId, GprsEmailConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetGprsEmailConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек GPRS Email (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigGprsEmail>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // SMTP and POP3 server, login and password all come from one row
                            // without NULL checks.
                            config.SmtpServer = reader.GetString("Smtpserv");
                            config.SmtpLogin = reader.GetString("Smtpun");
                            config.SmtpPassword = reader.GetString("Smtppw");
                            config.Pop3Server = reader.GetString("Pop3serv");
                            config.Pop3Login = reader.GetString("Pop3un");
                            config.Pop3Password = reader.GetString("Pop3pw");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetGprsProviderConfig(int messageId, GprsProviderConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetGprsProviderConfig", "BaseDataManager", "config"));

            WriteDebug(string.Format("A1. Загрузка из БД настроек GPRS Provider (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectConfigGprsProvider>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // Only the Domain and InitString columns are read from the row.
                            config.Domain = reader.GetString("Domain");
                            config.InitString = reader.GetString("InitString");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        internal ExecutionStatus GetDataGpsQuery(int messageId, DataGpsQuery query)
        {
            if (query == null)
                throw new ArgumentNullException("query", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "GetDataGpsQuery", "BaseDataManager", "query"));

            WriteDebug(string.Format("A1. Загрузка из БД параметров запроса GPS данных (MessageId = {0})", messageId));

            ExecutionStatus result;
            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SelectDataGpsQuery>();

            cmd.Init(messageId);
            try
            {
                MySqlDataReader reader = cmd.ExecuteReader(out result);
                if (result == ExecutionStatus.OK && reader != null)
                {
                    try
                    {
                        if (reader.Read())
                        {
                            // value is reused for each of the clamped unsigned fields below.
                            int value;

                            if (!reader.IsDBNull(reader.GetOrdinal("CheckMask")))
                            {
                                value = reader.GetInt32("CheckMask");
                                // A negative stored value becomes 0 for CheckMask, Events,
                                // LastRecords, LastTimes and MaxSmsNumber; e.g. CheckMask -5 gives
                                // 0, while 12 gives 12.
                                query.CheckMask = value < 0 ? 0 : (uint)value;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("Events")))
                            {
                                value = reader.GetInt32("Events");
                                query.Events = value < 0 ? 0 : (uint)value;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("LastRecords")))
                            {
                                value = reader.GetInt32("LastRecords");
                                query.LastRecords = value < 0 ? 0 : (uint)value;
                            }
                            

                            if (!reader.IsDBNull(reader.GetOrdinal("LastTimes")))
                            {
                                value = reader.GetInt32("LastTimes");
                                query.LastTimes = value < 0 ? 0 : (uint)value;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("MaxSmsNum")))
                            {
                                value = reader.GetInt32("MaxSmsNum");
                                query.MaxSmsNumber = value < 0 ? 0 : (uint)value;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("WhatSend")))
                            {
                                value = reader.GetInt32("WhatSend");
                                // WhatSend is handled differently: a negative value becomes 0x03FF
                                // instead of 0, and a non-negative value is used as it is.
                                query.WhatSend = value < 0 ? 0x03FF : (uint) value;
                            }




                            // Start and end fields are copied when not NULL. Speed, altitude and
                            // direction are cast to byte, which in an unchecked context keeps the
                            // low 8 bits; e.g. 300 becomes 44.
                            if (!reader.IsDBNull(reader.GetOrdinal("UnixTimeStart")))
                                query.StartTime = reader.GetInt32("UnixTimeStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("SpeedStart")))
                                query.StartSpeed = (byte)reader.GetInt32("SpeedStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("LatitudeStart")))
                                query.StartLatitude = reader.GetInt32("LatitudeStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("LongitudeStart")))
                                query.StartLongitude = reader.GetInt32("LongitudeStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("AltitudeStart")))
                                query.StartAltitude = (byte)reader.GetInt32("AltitudeStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("DirectionStart")))
                                query.StartDirection = (byte)reader.GetInt32("DirectionStart");

                            if (!reader.IsDBNull(reader.GetOrdinal("NumbersStart")))
                                query.StartLogId = reader.GetInt32("NumbersStart");


                             if (!reader.IsDBNull(reader.GetOrdinal("UnixTimeEnd")))
                                query.EndTime = reader.GetInt32("UnixTimeEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("SpeedEnd")))
                                query.EndSpeed = (byte)reader.GetInt32("SpeedEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("LatitudeEnd")))
                                query.EndLatitude = reader.GetInt32("LatitudeEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("LongitudeEnd")))
                                query.EndLongitude = reader.GetInt32("LongitudeEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("AltitudeEnd")))
                                query.EndAltitude = (byte)reader.GetInt32("AltitudeEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("DirectionEnd")))
                                query.EndDirection = (byte)reader.GetInt32("DirectionEnd");

                            if (!reader.IsDBNull(reader.GetOrdinal("NumbersEnd")))
                                query.EndLogId = reader.GetInt32("NumbersEnd");


                            // Number1 to Number5 fill LogId1 to LogId5 in order, each only when
                            // not NULL.
                            if (!reader.IsDBNull(reader.GetOrdinal("Number1")))
                                query.LogId1 = reader.GetInt32("Number1");

                            if (!reader.IsDBNull(reader.GetOrdinal("Number2")))
                                query.LogId2 = reader.GetInt32("Number2");

                            if (!reader.IsDBNull(reader.GetOrdinal("Number3")))
                                query.LogId3 = reader.GetInt32("Number3");

                            if (!reader.IsDBNull(reader.GetOrdinal("Number4")))
                                query.LogId4 = reader.GetInt32("Number4");

                            if (!reader.IsDBNull(reader.GetOrdinal("Number5")))
                                query.LogId5 = reader.GetInt32("Number5");
                        }
                        else
                        {
                            result = ExecutionStatus.ERROR_DATA;
                        }
                    }
                    finally
                    {
                        if (!reader.IsClosed)
                            reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ExecutionStatus.ERROR_DB;
                ErrorHandler.Handle(ex);
            }
            finally
            {
                cmd.CloseConnection();
            }

            return result;
        }

        /// <summary>
        /// Поиск телетрека в БД по его короткому идентификаору
        /// </summary>
        /// <param name="devShortId">Короткий идентификатор телетрека</param>
        /// <param name="MobitelId">найденный id телетрека</param>
        /// <returns>true - если телетрек есть в БД</returns>
        public bool IsMobitelExists(String devShortId, out int MobitelId)
        {
            // An empty string is rejected too, not only null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(devShortId))
                throw new ArgumentNullException("devShortId", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "IsMobitelExists", "BaseDataManager", "devShortId"));

            WriteDebug(string.Format("A1. Поиск телетрека в БД по его короткому идентификаору (devShortId = {0})", devShortId));

            bool result = false;
            // MobitelId stays -1 whenever the command does not return OK, so false covers both
            // "not found" and a failed query.
            MobitelId = -1;

            ISrvDbCommand cmd = commandPool.GetDbCommand<GetMobitelIdDbCommand>();

            cmd.Init(devShortId);
            if (cmd.Execute() == ExecutionStatus.OK)
            {
                MobitelId = ((GetMobitelIdDbCommand)cmd).MobitelId;
                result = true;
            }

            return result;
        }

        internal ExecutionStatus SaveInMessages(string source, int commandId, int mobitelId,
                                                int messageCounter, out int messageId)
        {
            // source is checked before the switch, so even the command ids that store nothing need
            // a non-empty source.
            if (string.IsNullOrEmpty(source))
                throw new ArgumentNullException("source", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "SaveInMessages", "BaseDataManager", "source"));

            ExecutionStatus result = ExecutionStatus.OK;
            int sourceId = 0;
            messageId = -1;

            // For commands 46 and 49 nothing is written, and the method returns OK with messageId
            // still -1.
            switch (commandId)
            {
                case 46: //A1ClientCommand.SET_ZONES
                case 49: //A1ClientCommand.SET_UNIQUE
                    break;

                default:
                    {
                        WriteDebug(
                            string.Format(
                                "A1. Сохранение в БД пришедшего исходного сообщения в source и messages (CommandId = {0})",
                                commandId));

                        // The two steps run in order: the raw source is inserted first to get its
                        // new id, then a messages row that refers to that id is inserted. If the
                        // first step fails, the second is skipped and the first status is
                        // returned.
                        ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertSource>();

                        cmd.Init(source);
                        result = cmd.Execute();
                        if (result == ExecutionStatus.OK)
                            sourceId = ((A1InsertSource)cmd).NewSourceId;

                        if (result == ExecutionStatus.OK)
                        {
                            cmd = commandPool.GetDbCommand<A1InsertMessages>();

                            // The message row gets, in this argument order, the current local time
                            // as Unix time, the command id, the new source id, an empty string,
                            // the mobitel id and the counter.
                            cmd.Init(RALRIRO.Protocol.A1.Util.ToUnixTime(DateTime.Now), commandId, sourceId, "",
                                     mobitelId, messageCounter);
                            result = cmd.Execute();
                            // messageId is set only when the second insert succeeds; otherwise it
                            // stays -1 while a non-OK status is returned.
                            if (result == ExecutionStatus.OK)
                                messageId = ((A1InsertMessages)cmd).NewMessageId;
                        }
                        break;
                    }
            }

            return result;
        }

        public ExecutionStatus SaveOutMessage(int messageId, string source)
        {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentNullException("source", string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "SaveOutMessage", "BaseDataManager", "source"));

            WriteDebug(
                string.Format(
                    "A1. Сохранение в БД отправляемого сообщения в source и messages (messageId = {0})",
                    messageId));

            ExecutionStatus result = ExecutionStatus.OK;
            int sourceId = 0;

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertSource>();

            cmd.Init(source);
            result = cmd.Execute();
            // Uses the same two-step order as SaveInMessages, but the second step updates the
            // existing message messageId with the new source id instead of inserting a row.
            if (result == ExecutionStatus.OK)
            {
                sourceId = ((A1InsertSource)cmd).NewSourceId;

                cmd = commandPool.GetDbCommand<A1UpdateSentMessage>();

                cmd.Init(messageId, sourceId);
                result = cmd.Execute();
            }

            return result;
        }

        internal ExecutionStatus SaveConfigSms(int messageId, SmsAddrConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с настройками SMS номеров");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigSms>();

            // config must not be null, because its MobitelID is read while the Init arguments are
            // built. The save methods below catch nothing and return the status that Execute
            // gives.
            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigPhoneNumbers(int messageId, PhoneNumberConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с настройками телефонных номеров");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigPhone>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigEvents(int messageId, EventConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с настройками событий");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigEvent>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigUnique(int messageId, int mobitelId, String password)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с уникальными настройками");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigUnique>();

            // Unlike the other save methods, this one takes mobitelId and the password directly
            // instead of reading them from a config object.
            cmd.Init(messageId, mobitelId, password);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigId(int messageId, IdConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с идентификационными параметрами");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigId>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveZoneConfirm(int zoneMsgId, int zoneResult)
        {
            WriteDebug("A1. Сохранение в БД пришедшего ответа на установку зон");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1SaveConfigZoneConfirm>();

            // zoneMsgId and zoneResult are passed straight to the command; no mobitel id is
            // involved in this update.
            cmd.Init(zoneMsgId, zoneResult);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigGprsBase(int messageId, GprsBaseConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с основными настройками GPRS ");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigGprsBase>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigGprsEmail(int messageId, GprsEmailConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с настройками GPRS Email");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigGprsEmail>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        internal ExecutionStatus SaveConfigGprsProvider(int messageId, GprsProviderConfig config)
        {
            WriteDebug("A1. Сохранение в БД пришедшего сообщения с настройками GPRS Provider");

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1InsertConfigGprsProvider>();

            cmd.Init(messageId, config.MobitelID, config);

            return cmd.Execute();
        }

        public ExecutionStatus FixRepeatedMessages(int mobitelId, int commandId, int messageCounter)
        {
            WriteDebug(string.Format("A1. Вывод из обращения повторяющихся предыдущих команд {0} телетрека {1} (messageCounter = {2})", commandId, mobitelId, messageCounter));

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1UpdateRepeatedMessages>();

            // The mobitel id, command id and counter are passed to the update in that order, and
            // its status is returned unchanged.
            cmd.Init(mobitelId, commandId, messageCounter);

            return cmd.Execute();
        }

        // Подтверждение телетреку
        public ExecutionStatus SetMessageIsDelivered(int messageId)
        {
            WriteDebug(string.Format("A1. Установка флага доставки сообщения телетреку в таблице messages (messageId = {0})", messageId));

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1UpdateDeliveredMessage>();

            // Each of the three flag setters passes only messageId to its own update command and
            // returns that command's status.
            cmd.Init(messageId);

            return cmd.Execute();
        }

        public ExecutionStatus SetMessageErrorCfg(int messageId)
        {
            WriteDebug(string.Format("A1. Установка флага Error Settings сообщению в таблице messages (messageId = {0})", messageId));

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1UpdateErrorCfgMessage>();

            // Uses the same single-argument pattern as the delivery flag, with a different update
            // command.
            cmd.Init(messageId);

            return cmd.Execute();
        }

        // Сообщение об ошибке телетреку
        public ExecutionStatus SetErrorMessageIsDelivered(int messageId)
        {
            WriteDebug(string.Format("A1. Установка флага Teletrack reported about ERROR сообщению в таблице messages (messageId = {0})", messageId));

            ISrvDbCommand cmd = commandPool.GetDbCommand<A1UpdateDeliveredErrorMessage>();

            // Marks the message through its own update command; messageId is the only input.
            cmd.Init(messageId);

            return cmd.Execute();
        }

        #endregion A1 Support

    }
}
