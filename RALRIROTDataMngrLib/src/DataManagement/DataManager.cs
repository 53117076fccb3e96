/*
 * Keeps two in-memory caches loaded from MySQL: the tracker settings and the lost-data ranges. It
 * also reads the telematics server connection settings. InitLocalCache fills the tracker cache
 * through FillMobitelCfg, and FillLostData reloads the gap cache from scratch. Lookups on either
 * cache take the same static lock as the matching loader, so a reader waits while a reload is
 * running. Deleting a gap takes two calls: DeleteLostRegion changes the database and
 * RemoveLostRangeInCache drops the cached row. The overrides at the end give the base class the
 * tracker-specific buffer insert and transfer commands.
 */
using System;
using System.Collections.Generic;
//
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.SrvKernel.Util;
using RALRIRO.TDataMngrLib.DataManagement.TDBCommand;
//
using MySql.Data.MySqlClient;
//

namespace RALRIRO.TDataMngrLib.DataManagement
{
    //+ OK 2014-08-19
    class DataManager : RALRIRO.SrvKernel.DataManagement.BaseDataManager, IMethodsInspect
    {
        #region Constants        
        private const int MAX_ROW_COUNT = 100;
        /// <summary>
        /// Filled in the order DevIdShort, MobitelID, LastPacketID and written to the log once for
        /// each row FillMobitelCfg reads.
        /// </summary>
        private const string TELETRACK_CFG_DEBUG_INFO = "Загружены из базы данных настройки телетрека DevIdShort: {0}; MobitelID: {1}; LastPacketID: {2}";
        /// <summary>
        /// The fourth placeholder always receives HIDDEN_PASSWORD, never the stored password.
        /// </summary>
        private const string GOOD_SRVCONNECTION_CFG_DEBUG_INFO = "Загружены из базы данных настройки подключения к телематическому серверу. \r\nСервер: {0}; Порт: {1}; Логин: {2}; Пароль: {3}";
        /// <summary>
        /// Reported as a warning when the row fails validation; the password is masked here too.
        /// </summary>
        private const string BAD_SRVCONNECTION_CFG_DEBUG_INFO = "В базе данных храняться некорректные настройки подключения к телематическому серверу. \r\nСервер: {0}; Порт: {1}; Логин: {2}; Пароль: {3} \r\nЭти настройки проигнорированы.";
        /// <summary>
        /// Written in place of the real password in both the success log line and the
        /// invalid-settings warning.
        /// </summary>
        private const string HIDDEN_PASSWORD = "***";
        #endregion

        #region Data members
        /// <summary>
        /// The three locks are static, so every DataManager instance in the process shares them and
        /// they also serialize access across instances.
        /// </summary>
        private static object _syncObject = new object();
        /// <summary>
        /// Guards _mobitelsCfgCache for every lookup and for the whole rebuild in FillMobitelCfg.
        /// </summary>
        private static object _syncCfgMobitelObject = new object();
        /// <summary>
        /// Guards _lostDataCache and the shared delete command used in DeleteLostRegion.
        /// </summary>
        private static object _syncLostDataObject = new object();
        //
        //+ OK 2014-08-27
        private Cache.CacheMobitelsCfg _mobitelsCfgCache;
        //+ OK 2014-09-03
        private Cache.CacheLostData _lostDataCache;
        #endregion

        #region Constructor
        /// <summary>
        /// Both caches start empty and stay empty until InitLocalCache and FillLostData are called.
        /// </summary>
        public DataManager()
        {            
            _mobitelsCfgCache = new Cache.CacheMobitelsCfg();
            //
            _lostDataCache = new Cache.CacheLostData();
        }
        #endregion
        #region Public methods
        //+ OK 2014-08-28        
        public bool TryToConnect()
        {
            // This method only forwards to the base connectivity check.
            return PossibleToConnect();
        }
        #endregion
        #region Internal methods
        //+ OK 2014-08-27
        internal bool TeletrackExist(string devIdShort)
        {
            // The lookup runs under the lock FillMobitelCfg holds while it clears and refills, so
            // it never sees a half-rebuilt cache.
            bool ret;
            //
            lock (_syncCfgMobitelObject) { ret = _mobitelsCfgCache.TeletrackExist(devIdShort); }
            //
            return ret;
        }
        //+ OK 2014-08-27        
        internal bool TryGetMobitelID(string devIdShort, out int mobitelID)
        {
            // This is the reverse of TryGetDevIdShort: it maps a short device ID to the database
            // MobitelID.
            bool ret;
            //
            lock (_syncCfgMobitelObject) { ret = _mobitelsCfgCache.TryGetMobitelID(devIdShort, out mobitelID); }
            //
            return ret;
        }
        //+ OK 2014-08-27        
        internal bool TryGetDevIdShort(int mobitelID, out string devIdShort)
        {
            // Maps a MobitelID back to its short device ID under the same lock.
            bool ret;
            //
            lock (_syncCfgMobitelObject) { ret = _mobitelsCfgCache.TryGetDevIdShort(mobitelID, out devIdShort); }
            //
            return ret;
        }
        //+ OK 2014-08-27                
        internal List<MobitelCfg> GetMobitelsCfg()
        {
            // The list is taken under the lock and returned after the lock is released.
            List<MobitelCfg> mobitelCfgList;
            //
            lock (_syncCfgMobitelObject) { mobitelCfgList = _mobitelsCfgCache.GetMobitelsCfg(); }
            //
            return mobitelCfgList;
        }
        //+ OK 2014-09-03        
        internal bool GetLastLostRange(int mobitelID, out LostDataRange lostDataRange)
        {
            // The lock is held only for the cache call; the range that comes back is a copy, so it
            // can be used after the lock is released.
            lock (_syncLostDataObject) { return _lostDataCache.GetLastRange(mobitelID, out lostDataRange); }       
        }
        //+ OK 2014-08-27        
        internal List<LostDataRange> GetLostRanges(int mobitelID)
        {            
            // Returns the cached gaps for a single tracker, read under the lost-data lock.
            lock (_syncLostDataObject) { return _lostDataCache.GetLostRanges(mobitelID); }
        }        
        //+ OK 2014-09-03        
        internal void RemoveLostRangeInCache(int mobitelID, Int64 beginSrvPacketID)
        {            
            // A cached gap is identified by the pair of tracker and start packet ID, the same pair
            // that DeleteLostRegion passes to the database.
            lock (_syncLostDataObject) { _lostDataCache.RemoveRow(mobitelID, beginSrvPacketID); }            
        }        
        //+ OK 2014-09-03        
        internal int GetLostRangesCount()
        {
            // Counts the rows held in the gap cache, read under the lost-data lock.
            lock (_syncLostDataObject) { return _lostDataCache.GetRowsCount(); }    
        }
        #endregion
        #region Public methods
        //+ OK 2014-08-21        
        internal bool InitLocalCache()
        {
            // Only the tracker settings are loaded here; the gap cache is filled separately by
            // FillLostData.
            if (FillMobitelCfg() != ExecutionStatus.OK)
            {
                // A failed load is reported as TDM_20, and the caller gets false instead of an
                // exception.
                ErrorHandler.Handle(new ApplicationException("TDM_20. Настройки телетреков не загружены"));
                return false;
            }
            //
            return true;
        }
        //+ OK 2014-08-22:2014-08-27        
        private ExecutionStatus FillMobitelCfg()
        {
            ExecutionStatus execStatus = new ExecutionStatus();

            lock (_syncCfgMobitelObject)
            {
                // The command is fetched outside the try block, so if fetching it throws, the
                // exception leaves the method; the lock statement still releases the lock.
                ISrvDbCommand dbCommand = _commandCache.GetDbCommand<TListMobitelCfgDBCommand>();
                //
                try
                {
                    List<MobitelCfg> mobitelCfgList = new List<MobitelCfg>();
                    MobitelCfg mobitelCfg;
                    //
                    using (MySqlDataReader reader = dbCommand.ExecuteReader(out execStatus))
                    {
                        // When the status is not OK or the reader is null, the list stays empty
                        // and the old cache is left as it was.
                        if (execStatus == ExecutionStatus.OK && reader != null)
                        {
                            while (reader.Read())
                            {
                                // The struct is reused on each row, but since it is a value type,
                                // Add stores a separate copy each time.
                                mobitelCfg.DevIdShort = reader.GetString("DevIdShort");
                                // The column names DevIdShort, MobitelID and LastPacketID must
                                // match the query of TListMobitelCfgDBCommand.
                                mobitelCfg.MobitelID = reader.GetInt32("MobitelID");
                                mobitelCfg.LastPacketID = reader.GetInt64("LastPacketID");
                                //
                                mobitelCfgList.Add(mobitelCfg);                                
                                //
                                Logger.Write(string.Format(TELETRACK_CFG_DEBUG_INFO,
                                                           mobitelCfg.DevIdShort,
                                                           mobitelCfg.MobitelID,
                                                           mobitelCfg.LastPacketID));
                            }
                        }
                    }
                    //
                    if (mobitelCfgList.Count > 0)
                    {
                        // The cache is replaced only when at least one row was read. For example,
                        // if the query succeeds with zero rows, the status is OK and the earlier
                        // settings stay in place.
                        _mobitelsCfgCache.Clear();
                        //
                        foreach (MobitelCfg mCfg in mobitelCfgList)
                        {
                            _mobitelsCfgCache.AddRow(mCfg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Error makes InitLocalCache return false.
                    execStatus = ExecutionStatus.Error;
                    ErrorHandler.Handle(ex);
                }
                finally
                {
                    // The connection is closed in finally because the command opens it on every
                    // read.
                    dbCommand.CloseConnection();
                }
            } //_syncCfgMobitelObject
            //
            return execStatus;
        }
        //+ OK 2014-08-24        
        internal ExecutionStatus GetSrvConnectionCfg(ref SrvConnectionSettings cfg)
        {
            ExecutionStatus execStatus = new ExecutionStatus();
            //
            lock (_syncObject)
            {
                // Uses _syncObject, which in this class guards only this read of the connection
                // settings.
                ISrvDbCommand dbCommand = _commandCache.GetDbCommand<TOnlineCfgDBCommand>();
                //
                try
                {
                    using (MySqlDataReader reader = dbCommand.ExecuteReader(out execStatus))
                    {
                        //
                        if (execStatus == ExecutionStatus.OK && reader != null)
                        {
                            // Only the first row is used; any further rows are ignored.
                            if (reader.Read())
                            {
                                // Fields default to empty strings and port -1, so NULL columns
                                // fail the check below instead of throwing.
                                SrvConnectionSettings srvCfg;
                                //
                                srvCfg.Host = "";
                                srvCfg.Port = -1;
                                srvCfg.User = "";
                                srvCfg.Password = "";
                                //
                                if (!reader.IsDBNull(reader.GetOrdinal("A1"))) { srvCfg.Host = reader.GetString("A1"); }
                                // Each of the columns A1 to A4 is read only when it is not NULL;
                                // A2 is read as an integer port.
                                if (!reader.IsDBNull(reader.GetOrdinal("A2"))) { srvCfg.Port = reader.GetInt32("A2"); }
                                if (!reader.IsDBNull(reader.GetOrdinal("A3"))) { srvCfg.User = reader.GetString("A3"); }
                                if (!reader.IsDBNull(reader.GetOrdinal("A4"))) { srvCfg.Password = reader.GetString("A4"); }
                                //
                                if (!string.IsNullOrEmpty(srvCfg.Host) && TcpIP.ValidateTcpPort(srvCfg.Port) && !string.IsNullOrEmpty(srvCfg.User))
                                {
                                    // The caller's cfg is changed only when host, port and user
                                    // all pass the check; an empty password is accepted.
                                    cfg.Host = srvCfg.Host;
                                    cfg.Port = srvCfg.Port;
                                    cfg.User = srvCfg.User;
                                    cfg.Password = srvCfg.Password;
                                    //
                                    Logger.Write(string.Format(GOOD_SRVCONNECTION_CFG_DEBUG_INFO, 
                                                               cfg.Host, cfg.Port, cfg.User, HIDDEN_PASSWORD));
                                    //  
                                }
                                else
                                {
                                    // An invalid row only raises a warning. The status stays OK
                                    // and cfg keeps the values the caller passed in, so the caller
                                    // must not take OK to mean the values were replaced.
                                    ErrorHandler.Handle(new ApplicationException(string.Format(BAD_SRVCONNECTION_CFG_DEBUG_INFO, 
                                                                                               srvCfg.Host, srvCfg.Port, 
                                                                                               srvCfg.User, HIDDEN_PASSWORD)), 
                                                        ErrorLevel.Warning);
                                }
                            }
                            else { execStatus = ExecutionStatus.NoData; }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is reported as NoData rather than Error, which differs from
                    // FillMobitelCfg.
                    execStatus = ExecutionStatus.NoData;
                    ErrorHandler.Handle(ex);
                }
                finally
                {
                    // The connection is closed on every path, including the NoData case where no
                    // row was read.
                    dbCommand.CloseConnection();
                }
            } //_syncObject
            //
            return execStatus;
        }        
        //+ OK 2013-12-11
        //+ OK 2014-08-25, Pattern __DONE__
        internal ExecutionStatus FillLostData()
        {
            ExecutionStatus execStatus = new ExecutionStatus();
            //
            lock (_syncLostDataObject)
            {
                // The cache is cleared before the query, so a failed load leaves it empty rather
                // than stale.
                _lostDataCache.Clear();
                //
                ISrvDbCommand dbCommand = _commandCache.GetDbCommand<TLostDataListDBCommand>();
                //
                try
                {                    
                    //
                    using (MySqlDataReader reader = dbCommand.ExecuteReader(out execStatus))
                    {
                        if (execStatus == ExecutionStatus.OK && reader != null)
                        {
                            // ld is overwritten on every row; AddRow receives the struct by value,
                            // so each call gets that row's values.
                            LostDataRange ld;
                            //
                            while (reader.Read())
                            {                
                                // The column names Mobitel_ID, Begin_SrvPacketID and
                                // End_SrvPacketID must match the query of TLostDataListDBCommand.
                                ld.MobitelID = reader.GetInt32("Mobitel_ID");
                                ld.BeginSrvPacketID = reader.GetInt64("Begin_SrvPacketID");
                                ld.EndSrvPacketID = reader.GetInt64("End_SrvPacketID");                                
                                //
                                _lostDataCache.AddRow(ld);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The cache keeps any rows added before the exception, because it was cleared
                    // before the query and is not cleared again here.
                    execStatus = ExecutionStatus.NoData;
                    ErrorHandler.Handle(ex);
                }
                finally
                {
                    dbCommand.CloseConnection();
                }
            } //_syncLostDataObject
            //
            return execStatus;
        }
        //+ OK 2014-08-26        
        protected override ISrvDbCommand GetInsertDataInBufferDBCommand()
        {
            // The base class asks for this command, and this override supplies the
            // tracker-specific insert-into-buffer command.
            return _commandCache.GetDbCommand<TInsertDataInBufferDBCommand>();
        }
        //+ OK 2014-08-26        
        protected override ISrvDbCommand GetTransferBufferDBCommand()
        {
            // The base class asks for this command, and this override supplies the
            // tracker-specific command that moves buffered data on.
            return _commandCache.GetDbCommand<TTransferBufferDBCommand>();
        }
        //
        //+ OK 2014-09-03
        internal ExecutionStatus DeleteLostRegion(int mobitelID, Int64 beginSrvPacketID)
        {
            // This changes only the database; the cached copy has to be removed separately with
            // RemoveLostRangeInCache. The command comes from a shared cache, so it is set and run
            // under the lost-data lock.
            lock (_syncLostDataObject)
            {
                ISrvDbCommand dbCommand = _commandCache.GetDbCommand<TLostDataDelDBCommand>();
                // Init must run before Execute on the same shared command object, which is why
                // both happen inside the lock.
                dbCommand.Init(mobitelID, beginSrvPacketID);
                // The status from Execute is returned as it is. Unlike the loaders, this method
                // catches no exception and does not call CloseConnection itself.
                return dbCommand.Execute();
            }
        }
        #endregion

    }    
}
