/*
 * Runs the data manager's work from messages in its own queue. CMD_START creates the data manager,
 * message handler, communicator and connection observer, then starts watching on a background
 * thread. ConnectionIsOk starts the first state from StateTransition. Each STATE_EXECUTING_DONE
 * replaces the finished state with the next one on a new background thread, and server packets go
 * to the state that is current. When the database or server is lost, a CONNECT message stops the
 * state, closes the connection and restarts watching. CMD_STOP tears all of this down and ends the
 * queue.
 */
using System;
using System.Threading;

using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.TDataMngrLib.Communication.Inspection;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.TDataMngrLib.State;

namespace RALRIRO.TDataMngrLib
{
    /// <summary>
    /// Main controller of the data manager: on CMD_START it watches the database and the server
    /// (ConnectionsObserver), connects, and runs the states in the order StateTransition gives,
    /// handing them the server's packets; a lost server or database starts the watching again.
    /// Answers STARTED/STOPPED and reports an error overflow to the service.
    /// </summary>
    public class TMainController : ITMainController
    {
        //время ожидания завершения потоков при останове, мс
        private const int JOIN_TIMEOUT = 30000;

        //служба, которой посылаются ответы
        private IMsgDispatcher owner;
        //собственная очередь сообщений
        private MsgDispatcher dispatcher;
        /// <summary>
        /// Read by HandleMessage and RestartObserve to drop work once the controller has stopped or
        /// before it operates.
        /// </summary>
        private volatile ServiceState state = ServiceState.Start;

        private DataManager dataManager;
        private MsgHandler msgHandler;
        private Communicator communicator;
        private ConnectionsObserver observer;
        private Thread observerThread;
        //идет слежение за подключениями (от запуска наблюдателя до ConnectionIsOk)
        private bool observing;

        private AbstractCtrlState currentState;
        /// <summary>
        /// Selects the next state in HandleStateDone and is checked for Authentication when
        /// authentication fails.
        /// </summary>
        private TControllerState currentStateName = TControllerState.Idle;
        private Thread stateThread;

        public TMainController(IMsgDispatcher owner)
        {
            this.owner = owner;
            dispatcher = new MsgDispatcher(GetType().Name);
            dispatcher.EventHandleMessage += new HandleMessageDelegate(HandleMessage);
        }

        public ServiceState State
        {
            get { return state; }
        }

        public void HandleException(Exception ex)
        {
            ErrorHandler.Handle(ex);
        }

        public bool Post(MessageSpec message)
        {
            return dispatcher.Post(message);
        }

        /// <summary>
        /// Заполняет TSettings настройками подключения к серверу из базы данных (ServiceInit);
        /// некорректные настройки игнорируются.
        /// </summary>
        public void LoadSrvConnectionSettings()
        {
            // cfg starts with the current TSettings values, so GetSrvConnectionCfg receives them
            // as defaults through ref; TSettings changes only when the call returns OK.
            SrvConnectionSettings cfg;
            cfg.Host = TSettings.ServerHost;
            cfg.Port = TSettings.ServerPort;
            cfg.User = TSettings.User;
            cfg.Password = TSettings.Password;
            //
            if (dataManager.GetSrvConnectionCfg(ref cfg) == ExecutionStatus.OK)
            {
                TSettings.ServerHost = cfg.Host;
                TSettings.ServerPort = cfg.Port;
                TSettings.User = cfg.User;
                TSettings.Password = cfg.Password;
            }
        }

        private void HandleMessage(MessageSpec message)
        {
            // Messages left in the queue when the controller stopped are dropped.
            if (state == ServiceState.Stop) return;
            switch (message.msgType)
            {
                case MessageType.CMD_START:
                    Start();
                    break;
                case MessageType.CMD_STOP:
                    Stop();
                    break;
                case MessageType.EstablishSrvConnection:
                    // Any earlier connection is closed before a new one is made, and the observer
                    // receives the result of the attempt.
                    communicator.Stop();
                    observer.SetSrvConnectionResult(communicator.Connect());
                    break;
                case MessageType.ConnectionIsOk:
                    // Clearing observing lets a later connection loss restart watching in
                    // RestartObserve.
                    observing = false;
                    dataManager.InitLocalCache();
                    RunState(StateTransition.GetNextState(TControllerState.Idle), null);
                    break;
                case MessageType.STATE_EXECUTING_DONE:
                    // Params is cast with as, so a value that is not an AuthenticationResult
                    // arrives as null.
                    HandleStateDone(message.Params as AuthenticationResult);
                    break;
                case MessageType.HandleIncomTransportPacket:
                    HandleCommand(message.Params);
                    break;
                case MessageType.CONNECT:
                    // CONNECT is posted by OnConnectionLost when the database or server becomes
                    // unavailable.
                    RestartObserve();
                    break;
            }
        }

        private void Start()
        {
            // Each start builds new objects, so no state from an earlier run is reused.
            dataManager = new DataManager();
            msgHandler = new MsgHandler(dataManager);
            // The communicator also calls HandleCommand directly with server packets, apart from
            // the HandleIncomTransportPacket messages in the queue.
            communicator = new Communicator(new HandleCommandDelegate(HandleCommand), this);
            observer = new ConnectionsObserver(dataManager, this);
            //
            dataManager.eventDbNotAvailable += new SimpleEventDelegate(OnConnectionLost);
            communicator.eventSrvNotAvailable += new SimpleEventDelegate(OnConnectionLost);
            ErrorHandler.OverflowDBExceptionsEvent += new CommonEventDelegate(OnErrorOverflow);
            ErrorHandler.OverflowCommonExceptionsEvent += new CommonEventDelegate(OnErrorOverflow);
            //
            StartObserve();
            // Operate is set only after watching has started; until then RestartObserve ignores
            // connection losses.
            state = ServiceState.Operate;
            PostToOwner(MessageType.STARTED);
        }

        private void Stop()
        {
            // Set first, so HandleMessage drops queued messages and RestartObserve does nothing
            // during the teardown. Removing new delegate instances works because delegates with
            // the same target and method are equal.
            state = ServiceState.Stop;
            ErrorHandler.OverflowDBExceptionsEvent -= new CommonEventDelegate(OnErrorOverflow);
            ErrorHandler.OverflowCommonExceptionsEvent -= new CommonEventDelegate(OnErrorOverflow);
            // communicator is null only if Start never ran; then only STOPPED is reported.
            if (communicator != null)
            {
                communicator.eventSrvNotAvailable -= new SimpleEventDelegate(OnConnectionLost);
                dataManager.eventDbNotAvailable -= new SimpleEventDelegate(OnConnectionLost);
                //
                StopState();
                StopObserve();
                communicator.Stop();
            }
            PostToOwner(MessageType.STOPPED);
            //завершаем собственную очередь сообщений
            MessageSpec msg = new MessageSpec();
            msg.msgType = MessageType.STOP_EXECUTING_THREAD;
            dispatcher.Post(msg);
        }

        /// <summary>
        /// Передает пакет сервера текущему состоянию.
        /// </summary>
        private void HandleCommand(object parameters)
        {
            // Packets that arrive while no state runs are dropped.
            if (currentState != null)
            {
                currentState.HandleCommand(parameters);
            }
        }

        private void HandleStateDone(AuthenticationResult authResult)
        {
            // A state stopped by the controller has already been replaced.
            if (currentState == null) return;
            //
            if (currentStateName == TControllerState.Authentication && !authResult.IsAuthenticationPassed)
            {
                RestartObserve();
                return;
            }
            // The result is passed on because QueryLastPackets takes its LastSrvPacketID from
            // authResult.LastPacketID, which needs a non-null result at that step.
            RunState(StateTransition.GetNextState(currentStateName), authResult);
        }

        private void RunState(TControllerState stateName, AuthenticationResult authResult)
        {
            switch (stateName)
            {
                case TControllerState.Authentication:
                    currentState = new StateAuthentication(this, communicator);
                    break;
                case TControllerState.QueryLastPackets:
                    StateQueryLastPackets queryLastPackets = new StateQueryLastPackets(this, communicator, dataManager);
                    queryLastPackets.LastSrvPacketID = authResult.LastPacketID;
                    currentState = queryLastPackets;
                    break;
                case TControllerState.QueryLostRanges:
                    currentState = new StateQueryLostRanges(this, communicator, dataManager);
                    break;
                case TControllerState.SendCommands:
                    currentState = new StateSendCommands(this, communicator, dataManager, msgHandler);
                    break;
                case TControllerState.ReceiveOnlineGpsData:
                    currentState = new StateReceiveOnlineGpsData(this, communicator, dataManager, msgHandler);
                    break;
            }
            currentStateName = stateName;
            // Each state runs on its own background thread named after the state, so it does not
            // keep the process alive.
            stateThread = new Thread(new ThreadStart(currentState.Run));
            stateThread.Name = stateName.ToString();
            stateThread.IsBackground = true;
            stateThread.Start();
        }

        private void StopState()
        {
            if (currentState != null)
            {
                currentState.Stop();
                // Waits at most JOIN_TIMEOUT (30 s); after that the state is dropped whether its
                // thread has ended or not.
                stateThread.Join(JOIN_TIMEOUT);
            }
            currentState = null;
            currentStateName = TControllerState.Idle;
        }

        private void StartObserve()
        {
            // Set before the thread starts, so a CONNECT arriving meanwhile is ignored by
            // RestartObserve.
            observing = true;
            observerThread = new Thread(new ThreadStart(observer.Observe));
            observerThread.Name = "ConnectionsObserver";
            observerThread.IsBackground = true;
            observerThread.Start();
        }

        private void StopObserve()
        {
            // Observe clears the stop flag when it begins, so the request is repeated until the
            // thread has ended.
            for (int waited = 0; waited < JOIN_TIMEOUT; waited += 100)
            {
                observer.StopObserve();
                if (observerThread.Join(100)) break;
            }
            observing = false;
        }

        /// <summary>
        /// Сервер или база данных недоступны: состояние останавливается, соединение закрывается и
        /// слежение за подключениями начинается заново.
        /// </summary>
        private void RestartObserve()
        {
            // Stops repeated restarts: if the database and server events both post CONNECT, the
            // first restart sets observing, and the second call returns here.
            if (observing || state != ServiceState.Operate) return;
            //
            Logger.Write("Соединение потеряно, возобновляется слежение за подключениями.");
            StopState();
            communicator.Stop();
            StopObserve();
            StartObserve();
        }

        private void OnConnectionLost()
        {
            MessageSpec msg = new MessageSpec();
            msg.msgType = MessageType.CONNECT;
            // The loss goes through the controller's own queue, so the restart runs in
            // HandleMessage like every other message.
            Post(msg);
        }

        private void OnErrorOverflow(object sender, EventArgsEx args)
        {
            // Both overflow events, for database and for common errors, report the same
            // ERROR_OVERFLOW.
            PostToOwner(MessageType.ERROR_OVERFLOW);
        }

        private void PostToOwner(MessageType messageType)
        {
            MessageSpec msg = new MessageSpec();
            msg.msgType = messageType;
            owner.Post(msg);
        }
    }
}
