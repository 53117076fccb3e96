using System;
using System.Threading;

using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.TDataMngrLib.Communication;

namespace RALRIRO.TDataMngrLib.State
{
    /// <summary>
    /// Base of a controller state: Run executes the state's work on its own thread and then posts
    /// STATE_EXECUTING_DONE to the controller; the controller hands the server's packets to
    /// HandleCommand, and Stop ends the state without the done message.
    /// </summary>
    internal abstract class AbstractCtrlState
    {
        private const string STATE_BEGIN = "Состояние \"{0}\" начато";

        //событие, которым HandleCommand и Stop будят поток состояния
        protected volatile EventWaitHandle waitEvent;
        //признак останова работы состояния
        protected volatile bool shouldStop;
        //признак получения ответа от сервера
        protected volatile bool answerReceived;
        //код ответа сервера
        protected int srvResponseCode;
        //идентификатор пакета ответа сервера
        protected int srvMessageID;
        protected ITCommunicator communicator;
        //контроллер, принимающий сообщение о завершении состояния
        private IMsgDispatcher iMsgDispatcher;
        //состояние остановлено извне (Stop): сообщение о завершении не посылается
        private volatile bool stopped;

        protected AbstractCtrlState(IMsgDispatcher iMsgDispatcher, ITCommunicator communicator)
        {
            this.iMsgDispatcher = iMsgDispatcher;
            this.communicator = communicator;
            waitEvent = new AutoResetEvent(false);
        }

        protected abstract TControllerState GetStateName();

        public abstract void HandleCommand(object parameters);

        protected abstract void InnerRun();

        /// <summary>
        /// Runs the state; the controller starts it on a thread of its own.
        /// </summary>
        public void Run()
        {
            Logger.WriteDebug(string.Format(STATE_BEGIN, GetStateName()));
            try
            {
                InnerRun();
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(ex);
            }
            if (!stopped)
            {
                PostDoneMessage();
            }
        }

        public void Stop()
        {
            stopped = true;
            shouldStop = true;
            waitEvent.Set();
        }

        protected virtual void PostDoneMessage()
        {
            PostDoneMessage(null);
        }

        protected void PostDoneMessage(object result)
        {
            MessageSpec msg = new MessageSpec();
            msg.msgType = MessageType.STATE_EXECUTING_DONE;
            msg.Params = result;
            iMsgDispatcher.Post(msg);
        }

        protected void WriteTimeoutError()
        {
            // A state stopped by the controller was not waiting for its full timeout.
            if (stopped) return;
            ErrorHandler.Handle(new ApplicationException(string.Format("TDM_6. Сервер {0} не ответил за {1} мс (состояние \"{2}\").",
                                                                       TSettings.ServerHost, TSettings.SrvAnswerTimeout, GetStateName())));
        }

        protected void WriteErrorCommand(string packetTypeName)
        {
            ErrorHandler.Handle(new ApplicationException(string.Format("TDM_7. В состоянии \"{0}\" получен неожидаемый пакет {1}.",
                                                                       GetStateName(), packetTypeName)), ErrorLevel.Warning);
        }

        protected void WriteDebugSendQueryAnswer(string devIdShort)
        {
            Logger.WriteDebug(string.Format("Получен ответ сервера на запрос пакетов телетрека {0}", devIdShort));
        }
    }
}
