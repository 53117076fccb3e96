using System;
using System.Threading;
using System.Runtime.CompilerServices;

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
    /// Состояние "Запрос последних пакетов"
    /// </summary>
    internal class StateQueryLastPackets : AbstractCtrlState
    {
        //ссылка на обеспечивающий менеджер данных
        private DataManager dataManager;
        //идентификатор последнего пакета, хранящийся на сервере
        private long lastSrvPacketID;
        //описатель диапазона потерь, пакеты, из которого нужно запросить у сервера
        private LostDataRange currentLostDataRange;
        //идентификатор телетрека, по которому отправляется запрос
        private string currentDevIdShort;
        //объект синхронизации отправки запроса и обработки ответа
        private static volatile object syncObject = new object();

        //аксессор для работы свойством уровня класса
        public long LastSrvPacketID
        {
            get { return Interlocked.Read(ref lastSrvPacketID); }
            set { Interlocked.Exchange(ref lastSrvPacketID, value); }
        }

        //конструктор

        public StateQueryLastPackets(IMsgDispatcher iMsgDispatcher, ITCommunicator communicator, DataManager dataManager) : base(iMsgDispatcher, communicator)
        {
            this.dataManager = dataManager;
        }
        /// <summary>
        /// Возвращает имя состояния.
        /// </summary>
        protected override TControllerState GetStateName()
        {
            return TControllerState.QueryLastPackets;
        }
        protected override void InnerRun()
        {
            //цикл по телетрекам
            foreach (MobitelCfg mobitelCfgRow in dataManager.GetMobitelsCfg())
            {
                //если на этом телетреке есть потерянные пакеты...
                if (LastSrvPacketID > mobitelCfgRow.LastPacketID)
                {
                    if (shouldStop) break;
                    
                    lock (syncObject)
                    {
                        //... формируем запрос к серверу ...
                        SendQuery(mobitelCfgRow);
                    }
                    //... и ждем ответа от сервера в течении таймаута
                    waitEvent.WaitOne(TSettings.SrvAnswerTimeout, false);
                    //если за установленное время ответ не пришел - это не нормальная ситуация
                    if (!answerReceived)
                    {
                        WriteTimeoutError();
                        // One timeout stops the whole pass; the devices not yet queried wait for
                        // the next cycle.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Формирует запрос к серверу, ассоциирует с ним описатель потерь
        /// </summary>
        /// <param name="mobitelCfgRow"></param>
        private void SendQuery(MobitelCfg mobitelCfgRow)
        {
            // Cleared before sending so a reply to an earlier request cannot count as the answer
            // to this one.
            answerReceived = false;

            // currentLostDataRange is a field that is assigned to directly, so it holds the values
            // of the most recent request only.
            currentLostDataRange.MobitelID = mobitelCfgRow.MobitelID;
            currentLostDataRange.BeginSrvPacketID = mobitelCfgRow.LastPacketID;
            currentLostDataRange.EndSrvPacketID = LastSrvPacketID;

            currentDevIdShort = mobitelCfgRow.DevIdShort;

            communicator.SendQuery(mobitelCfgRow.DevIdShort, mobitelCfgRow.LastPacketID, LastSrvPacketID);
        }
        /// <summary>
        /// Метод вызывается при получении ответа от сервера,
        /// </summary>
        /// <param name="parameters"></param>
        public override void HandleCommand(object parameters)
        {
            HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            String packetType = param.Packet.GetType().Name;
            // Set even for a wrong packet type, so InnerRun treats that as answered, not as a
            // timeout.
            answerReceived = true;

            if (packetType == typeof(PacketResult).Name)
            {
                lock (syncObject)
                {
                    HandlePacketResult(param.Packet as PacketResult, param.ConnectionCtx);
                }
            }
            else
            {
                WriteErrorCommand(packetType);
            }
            
            if (waitEvent != null)
            {
                waitEvent.Set();
            }
        }
        /// <summary>
        /// Обрабатывает ответ сервера, вставляет присланные данные в таблицу gps_data
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="connectionContext"></param>
        private void HandlePacketResult(PacketResult packet, RALRIRO.Sockets.Connection.ConnectionInfo connectionContext)
        {
            String resDevIdShort = System.Text.Encoding.ASCII.GetString(System.BitConverter.GetBytes(packet.MessageID));
            WriteDebugSendQueryAnswer(resDevIdShort);

            // The reply is checked against the device most recently requested; a mismatch means
            // the reply belongs to a different request.
            if (resDevIdShort == currentDevIdShort)
            {
                // An empty result list inserts nothing but is still a valid answer.
                if (packet.res_query.Count > 0)
                {
                    ISrvCommand insertQueryDataGpsCmd = 
                        new InsertQueryDataGpsCommand(dataManager, connectionContext, packet.res_query, currentLostDataRange.MobitelID, currentDevIdShort);
                    insertQueryDataGpsCmd.Execute();
                }
            }
            else
            {
                ErrorHandler.Handle(new ApplicationException(string.Format("TDM_16. Рассинхронизация: на запрос вернуть последние пакеты телетрека {0} (диапазон с {1} по {2}) пришли данные телетрека {3}", 
                                                            currentDevIdShort, currentLostDataRange.BeginSrvPacketID, currentLostDataRange.EndSrvPacketID, resDevIdShort)));
                // Stops the state loop, because later replies could no longer be matched to their
                // requests.
                shouldStop = true;
            }
        }
    }
}
