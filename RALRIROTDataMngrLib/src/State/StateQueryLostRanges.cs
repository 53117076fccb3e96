/*
 * InnerRun reloads the lost ranges and, for each teletrack and each of its ranges, sends one query
 * and waits up to SrvAnswerTimeout for the answer. HandleCommand runs on the caller's thread: for
 * a PacketResult it saves the rows, deletes the range from the database and the cache, and only
 * then wakes InnerRun. The loop ends early on a timeout, on Stop, or when an answer belongs to
 * another teletrack. syncObject keeps the current range and device id from changing while an
 * answer is processed.
 */
using System;
using System.Collections.Generic;

using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.TDataMngrLib.TSrvCommand;
using RALRIRO.Protocol.Online;

namespace RALRIRO.TDataMngrLib.State
{
    /// <summary>
    /// Состояние "Проверка целостности данных online GPS": каждый потерянный диапазон из базы
    /// данных запрашивается у сервера, присланное сохраняется, а диапазон удаляется из базы и кэша.
    /// </summary>
    internal class StateQueryLostRanges : AbstractCtrlState
    {
        //ссылка на обеспечивающий менеджер данных
        private DataManager dataManager;
        //диапазон, запрошенный у сервера
        private LostDataRange currentLostDataRange;
        //идентификатор телетрека, по которому отправлен запрос
        private string currentDevIdShort;
        //объект синхронизации отправки запроса и обработки ответа
        private readonly object syncObject = new object();

        public StateQueryLostRanges(IMsgDispatcher iMsgDispatcher, ITCommunicator communicator, DataManager dataManager)
            : base(iMsgDispatcher, communicator)
        {
            this.dataManager = dataManager;
        }

        protected override TControllerState GetStateName()
        {
            return TControllerState.QueryLostRanges;
        }

        protected override void InnerRun()
        {
            dataManager.FillLostData();
            Logger.WriteDebug(string.Format("Потерянных диапазонов online GPS: {0}", dataManager.GetLostRangesCount()));
            //цикл по телетрекам и их диапазонам потерь
            foreach (MobitelCfg mobitelCfg in dataManager.GetMobitelsCfg())
            {
                foreach (LostDataRange range in dataManager.GetLostRanges(mobitelCfg.MobitelID))
                {
                    // shouldStop is set by Stop and by HandlePacketResult on a device mismatch;
                    // checking it before each query ends the loop without sending more.
                    if (shouldStop) return;

                    // The current range is set and the query sent inside the lock, so an answer
                    // that arrives at once waits in HandleCommand until these fields describe this
                    // query.
                    lock (syncObject)
                    {
                        answerReceived = false;
                        currentLostDataRange = range;
                        currentDevIdShort = mobitelCfg.DevIdShort;
                        communicator.SendQuery(currentDevIdShort, range.BeginSrvPacketID, range.EndSrvPacketID);
                    }
                    // The wait ends on a Set from HandleCommand or Stop, or on timeout. After
                    // Stop, answerReceived stays false, but WriteTimeoutError then logs nothing.
                    waitEvent.WaitOne(TSettings.SrvAnswerTimeout, false);
                    if (!answerReceived)
                    {
                        WriteTimeoutError();
                        // The remaining ranges stay in the database and cache; Run then posts
                        // STATE_EXECUTING_DONE unless the state was stopped.
                        return;
                    }
                }
            }
        }

        public override void HandleCommand(object parameters)
        {
            HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            String packetType = param.Packet.GetType().Name;

            if (packetType == typeof(PacketResult).Name)
            {
                lock (syncObject)
                {
                    HandlePacketResult(param.Packet as PacketResult, param.ConnectionCtx);
                }
                // The flag and the Set come only after HandlePacketResult returns, so InnerRun
                // moves on only once the data is stored and the range removed.
                answerReceived = true;
                waitEvent.Set();
            }
            else
            {
                WriteErrorCommand(packetType);
            }
        }

        /// <summary>
        /// Сохраняет присланные сервером данные и удаляет закрытый ими диапазон потерь.
        /// </summary>
        private void HandlePacketResult(PacketResult packet, RALRIRO.Sockets.Connection.ConnectionInfo connectionContext)
        {
            String resDevIdShort = System.Text.Encoding.ASCII.GetString(System.BitConverter.GetBytes(packet.MessageID));
            WriteDebugSendQueryAnswer(resDevIdShort);

            // On a mismatch the range is kept. answerReceived is still set, so InnerRun logs no
            // timeout and returns at the next shouldStop check.
            if (resDevIdShort != currentDevIdShort)
            {
                ErrorHandler.Handle(new ApplicationException(string.Format("TDM_16. Рассинхронизация: на запрос потерянных пакетов телетрека {0} (диапазон с {1} по {2}) пришли данные телетрека {3}",
                                                            currentDevIdShort, currentLostDataRange.BeginSrvPacketID, currentLostDataRange.EndSrvPacketID, resDevIdShort)));
                shouldStop = true;
                return;
            }
            if (packet.res_query.Count > 0)
            {
                ISrvCommand insertQueryDataGpsCmd =
                    new InsertQueryDataGpsCommand(dataManager, connectionContext, packet.res_query, currentLostDataRange.MobitelID, currentDevIdShort);
                insertQueryDataGpsCmd.Execute();
            }
            // The range is removed even when the answer had no rows.
            dataManager.DeleteLostRegion(currentLostDataRange.MobitelID, currentLostDataRange.BeginSrvPacketID);
            dataManager.RemoveLostRangeInCache(currentLostDataRange.MobitelID, currentLostDataRange.BeginSrvPacketID);
        }
    }
}
