/*
 * Connects to the server directly or through a proxy, sends authentication, acknowledgement,
 * command and query packets through a HandlingOfIncomDataSrv instance, and passes each received
 * packet to the main controller as a HandleIncomTransportPacket message. Every successful send
 * overwrites lastSentCommand and bumps the send counter. Loss of the link is detected in two
 * places, the connection-state handler and the transport-error handler. Both clear the connected
 * flag and raise eventSrvNotAvailable. InnerStart subscribes only the incoming-packet handler.
 * Connect adds the error and state handlers after a successful connect, and InnerStop detaches all
 * three before closing the socket.
 */
using System;
//
using RALRIRO.Protocol.Online;
using RALRIRO.Proxy.Client;
using RALRIRO.Proxy.Exceptions;
using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.Communication;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.Util;
using RALRIRO.Sockets;
using RALRIRO.Sockets.Connection;
using RemoteInteractionLib;
using TransitServisLib;
//
using System.Net.Sockets;

namespace RALRIRO.TDataMngrLib.Communication
{
    internal class Communicator : BaseCommunicator, ITCommunicator
    {
        #region Data members  

        //
        protected const string RECEIVE_DATA_INFO = "Получен пакет от {0}, длина пакета {1}, идентификатор команды {2}";
        /// <summary>
        /// Volatile so that a reference replaced by CreateTransportLevelObject or cleared by
        /// InnerStop is seen by every thread reading it.
        /// </summary>
        private volatile HandlingOfIncomDataSrv transportLevelMngr;
        private ITMainController iTMainController;
        /// <summary>
        /// Set by Connect and cleared by the two loss handlers; HandleTransportError reads it so
        /// that it raises eventSrvNotAvailable only on the first error after a live connection.
        /// </summary>
        private volatile bool connected;        
        //
        private OnlineSendCommandInfo lastSentCommand;
        /// <summary>
        /// Guards lastSentCommand only inside the LastSentCommand property; RegisterSendPacket and
        /// InnerStart write the field without taking this lock.
        /// </summary>
        private readonly object syncLastSentCommandObject = new object();

        /// <summary>
        /// The delegate instances are kept in fields so that InnerStop can unsubscribe exactly the
        /// objects that were subscribed.
        /// </summary>
        private IncomPacketFromSrv incomPacketFromSrvEvent;
        private ConnectedStateEventHandler connectStateEvent;
        private MessageErrorEventHandler transportErrorEvent;
        /// <summary>
        /// Raised through SendEventSrvNotAvailable when the server connection is found to be gone.
        /// </summary>
        internal event SimpleEventDelegate eventSrvNotAvailable;

        #endregion

        #region Public properties
        /// <summary>
        /// Reads and writes the last registered outgoing packet under syncLastSentCommandObject.
        /// </summary>
        public OnlineSendCommandInfo LastSentCommand
        {
            get
            {
                OnlineSendCommandInfo onlineSendCommandInfo;
                //
                lock (syncLastSentCommandObject)
                {
                    onlineSendCommandInfo = lastSentCommand;
                }
                //
                return onlineSendCommandInfo;
            }
            set
            {
                lock (syncLastSentCommandObject)
                {
                    lastSentCommand = value;
                }
            }
        }
        #endregion

        #region Constructors
        
        //+ OK 2014-08-20        
        public Communicator(HandleCommandDelegate mCtrlCommandHandler, ITMainController tMainController)
            : base(mCtrlCommandHandler)
        {
            this.iTMainController = tMainController;
        }
        #endregion

        #region Private methods
                
        //+ OK 2014-08-20        
        protected override BasePacketStatistics CreatePacketStatistics()
        {
            return new PacketStatistics();
        }

        //+ OK 2014-08-20
        private void OnIncomPacketFromSrv(IPacket pk)
        {
            // Counts the packet and logs it, then hands it off to the main controller instead of
            // handling it on the transport callback.
            statistics.IncrementReceivePacketCount();
            WriteInfoMessageAboutPacket(pk);
            //
            HandleCmdParamObject hObject = new HandleCmdParamObject();
            hObject.Packet = pk;
            // No connection context is attached, because this communicator talks to a single
            // server.
            hObject.ConnectionCtx = null;
            //
            MessageSpec msg = new MessageSpec();
            msg.msgType = MessageType.HandleIncomTransportPacket;
            msg.Params = hObject;
            //
            iTMainController.Post(msg);
        }
        //+ OK 2014-08-20        
        private void WriteInfoMessageAboutPacket(IPacket pk)
        {
            int countRes = 0;
            // Only the simple type name is compared, so any packet class whose name matches
            // PacketInfo or PacketResult takes that branch.
            string pkName = pk.GetType().Name;
            //
            if (pkName == typeof(RALRIRO.Protocol.Online.PacketInfo).Name)
            {
                // For a PacketInfo whose lstNewBin holds 3 items the log shows 3; with lstNewBin
                // null it shows 1. Any type other than the two named here logs 0.
                countRes = ((PacketInfo)pk).lstNewBin != null ? ((PacketInfo)pk).lstNewBin.Count : 1;
            }
            else if (pkName == typeof(RALRIRO.Protocol.Online.PacketResult).Name)
            {
                // Logs the number of entries in res_query for a PacketResult.
                countRes = ((PacketResult)pk).res_query.Count;
            }
            //
            WriteInfo("-->", string.Format(RECEIVE_DATA_INFO, TSettings.ServerHost, Convert.ToString(countRes), pkName));
        }
        //+ OK 2014-08-21
        protected override void CreateTransportLevelObject()
        {
            transportLevelMngr = new HandlingOfIncomDataSrv();
        }        
        //+ OK 2014-08-20        
        protected override void InnerStart()
        {
            // Resets the last-sent record to packet ID -1 with no parameters before any packet
            // goes out. This assumes CreateTransportLevelObject has already set
            // transportLevelMngr.
            lastSentCommand.PacketID = -1;
            lastSentCommand.Parameters = null;
            //
            transportErrorEvent = new MessageErrorEventHandler(HandleTransportError);
            connectStateEvent = new ConnectedStateEventHandler(HandleConnectStateChanged);            
            // Only packFromSrv is subscribed here; errorOfLevel and connectedState wait until
            // Connect succeeds.
            incomPacketFromSrvEvent = new IncomPacketFromSrv(OnIncomPacketFromSrv);
            //            
            transportLevelMngr.packFromSrv += incomPacketFromSrvEvent;            
        }        
        //+ OK 2014-08-22
        private string GetIpAddress()
        {
            // If the host cannot be resolved, the error goes to ErrorHandler and this empty string
            // is returned to the caller unchanged.
            string ipAddress = "";
            //
            if (TcpIP.Resolve(TSettings.ServerHost, false, ref ipAddress))
            {
                Logger.Write(string.Format("Ресолвинг успешно завершен. IP адрес сервера: {0} .", ipAddress));                
            }
            else
            {
                ErrorHandler.Handle(new ApplicationException(string.Format("TDM_21. Не удается найти (выполнить ресолвинг) сервера {0}.", TSettings.ServerHost)));
            }
            //
            return ipAddress;
        }
        #endregion
        #region Public methods                       
        //+ OK 2014-08-29        
        public bool Connect()
        {            
            // Cleared first so that any exception below makes the method return false.
            connected = false;
            //
            try
            {
                // Runs the base start sequence, which prepares the transport object and handlers
                // used by the two connect paths.
                base.Start();
                //
                connected = TSettings.ProxyEnabled ? ConnectViaProxy() : ConnectDirectly();
                //
                if (connected)
                {
                    // These handlers are attached only after a successful connect; InnerStop
                    // detaches them in any case (removing a handler never added does nothing).
                    transportLevelMngr.errorOfLevel += transportErrorEvent;
                    transportLevelMngr.connectedState += connectStateEvent;                    
                    //
                    RepositOfStat.ConnectionCount++;
                }
            }
            catch (ProxyClientException ex)
            {
                // Proxy failures and socket failures are logged only as warnings; every other
                // exception goes to ErrorHandler at its default level. In every case the exception
                // is swallowed and false is returned.
                ErrorHandler.Handle(ex, ErrorLevel.Warning);
            }
            catch (SocketException ex)
            {
                ErrorHandler.Handle(ex, ErrorLevel.Warning);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(ex);
            }            
            //
            return connected;
        }
        //+ OK 2014-08-28        
        private bool ConnectDirectly()
        {
            // Resolves the configured host name to an IP address, then connects to it on
            // ServerPort.
            string ipAddress = GetIpAddress();
            //
            WriteInfo("+++", string.Format("Подключение к серверу {0}:{1}.", ipAddress, TSettings.ServerPort));            
            return transportLevelMngr.ConnectToServer(ipAddress, TSettings.ServerPort);
        }
        //+ OK 2014-08-26:2014-08-28        
        private bool ConnectViaProxy()
        {
            string ipAddress = GetIpAddress();            
            //
            WriteInfo("+++", string.Format("Подключение к серверу {0}:{1} через {2} Proxy {3}:{4}.",
                                                   ipAddress, TSettings.ServerPort, TSettings.ProxyProtocolType,
                                                   TSettings.ProxyHost, TSettings.ProxyPort));
            // Proxy host, port, credentials and answer timeout all come from TSettings. The server
            // address is still resolved locally first.
            ProxyCfg proxyCfg = new ProxyCfg(TSettings.ProxyHost,
                                             TSettings.ProxyPort,
                                             TSettings.ProxyLogin,
                                             TSettings.ProxyPassword,
                                             TSettings.ProxyAnswerTimeout);
            //
            return transportLevelMngr.ConnectToServerViaProxy(proxyCfg, TSettings.ProxyProtocolType, 
                                                              ipAddress, TSettings.ServerPort);
        }
        //+ OK 2014-08-20        
        protected override void InnerStop()
        {
            // Also after the connection dropped: the handlers are detached and the socket is
            // closed before the reference is cleared.
            if (transportLevelMngr != null)
            {
                transportLevelMngr.errorOfLevel -= transportErrorEvent;
                transportLevelMngr.connectedState -= connectStateEvent;
                transportLevelMngr.packFromSrv -= incomPacketFromSrvEvent;
                //
                transportErrorEvent = null;
                connectStateEvent = null;
                incomPacketFromSrvEvent = null;
                //
                try
                {
                    // A failure while closing is reported but not rethrown, so the reference below
                    // is still cleared.
                    transportLevelMngr.CloseConnection();
                }
                catch (Exception ex) { ErrorHandler.Handle(ex); }
            }
            //
            transportLevelMngr = null;
        }
        //+ OK 2014-08-20       
        public void SendAuthentication(string login, string password)
        {            
            try
            {
                transportLevelMngr.Authentication(login, password);

                // Records -1 as the packet ID, because no ID is taken from the authentication
                // call.
                RegisterSendPacket(-1, PKType.Authentification, login, password);
                //
                WriteInfo("<--", string.Format("Отправлен пакет аутентификации серверу {0}.", TSettings.ServerHost));
            }
            catch (Exception ex) { ErrorHandler.Handle(ex); }
        }
        //+ OK 2014-08-25        
        public void SendAckExtendCl(int answCode, int srvProtocolPacketID)
        {            
            try
            {
                // The packet ID assigned by the transport is what gets recorded as the last sent
                // command.
                int packetID = transportLevelMngr.SendAckExtendCl(answCode, srvProtocolPacketID);
                //
                RegisterSendPacket(packetID, PKType.AckEx_Cl, answCode, srvProtocolPacketID);
                //
                WriteInfo("<--", string.Format("Отправлен пакет ACK_EX_CL серверу {0} с кодом ответа {1} в ответ на пакет {2}.", TSettings.ServerHost, answCode, srvProtocolPacketID));
            }
            catch (Exception ex) { ErrorHandler.Handle(ex); }
        }
        //+ OK 2014-08-20        
        public void SendCommand(string teletrackID, int commandID, byte[] command)
        {            
            try
            {
                int packetID = transportLevelMngr.SendCommand(teletrackID, commandID, command);
                //
                RegisterSendPacket(packetID, PKType.CommMessage, teletrackID, commandID, command);
                //
                WriteInfo("<--", string.Format("Отправлена команда через сервер {0} для телетрека {1} (ID в БД  {2}).", TSettings.ServerHost, teletrackID, commandID));
            }
            catch (Exception ex) { ErrorHandler.Handle(ex); }
        }
        //+ OK 2014-08-20        
        public void SendQuery(string teletrackID, Int64 beginPacketID, Int64 endPacketID)
        {           
            try
            {
                int packetID = transportLevelMngr.SendQuery(teletrackID, beginPacketID, endPacketID);
                //
                RegisterSendPacket(packetID, PKType.BinaryData, teletrackID, beginPacketID, endPacketID);
                //
                WriteInfo("<--", string.Format("Отправлен запрос серверу {0} по пропускам телетрека {1} с ID пакета {2} по {3}.", TSettings.ServerHost, teletrackID, beginPacketID, endPacketID));
            }
            catch (Exception ex) { ErrorHandler.Handle(ex); }
        }
        //+ OK 2014-08-20             
        private void RegisterSendPacket(int packetID, PKType packetType, params object[] parameters)
        {
            // Runs only after the transport call returned without throwing, so a failed send
            // leaves the previous record and the counters unchanged.
            lastSentCommand.PacketID = packetID;
            lastSentCommand.PacketType = packetType;
            lastSentCommand.Parameters = parameters;
            //
            statistics.IncrementSendPacketCount();
        }        
        //+ OK 2014-08-20                    
        protected override void InnerSend(SendingInfo response)
        {
            // Always throws; callers must use the per-packet Send methods above.
            throw new ApplicationException("TDM_12. Метод Send не используется в данной реализации. Вместо него следует использовать методы отправки созднные для каждого пакета в отдельности.");
        }
        //+ OK 2014-08-20        
        protected void HandleConnectStateChanged(ConnectedStateEvArg con_state)
        {            
            // Unlike HandleTransportError, this raises the unavailable event whenever the socket
            // reports disconnected, whatever the previous value of the flag.
            WriteInfo("<=> ", string.Format("Измененилось состояние подключения: {0}", con_state.Message));
            //
            if (!con_state.conn.socket.Connected)
            {
                connected = false;
                SendEventSrvNotAvailable();
            }
        }
        //+ OK 2014-08-20        
        protected void HandleTransportError(object sender, MessageErrorEventArgs ex)
        {
            // A connection reset is not reported as an error, but it still marks the link as lost
            // below.
            if (ex.ErrorCode != (int)SocketError.ConnectionReset)
            { 
                ErrorHandler.Handle(new ApplicationException(string.Format("Srv_102. Внутренняя ошибка транспортного уровня: \r\n {0}.\r\n IpAddress: {1}.", ex.Message, ex.IPaddress)));  
            }
            //
            if (ex.Message.Contains("Пакет не распознан"))
            {
                // Errors whose text contains the unrecognised-packet message are also counted as
                // bad received packets.
                statistics.IncrementReceiveErrorPacketCount();
            }
            //
            if (connected)
            {
                // Checking the flag first means repeated errors after one loss raise the event
                // only once.
                connected = false;
                SendEventSrvNotAvailable();
            }
        }
        //+ OK 2014-08-22
        private void SendEventSrvNotAvailable()
        {
            // Raising the event with no subscribers does nothing.
            if (eventSrvNotAvailable != null)
            {
                eventSrvNotAvailable();
            }
        }
        #endregion
    }
}
