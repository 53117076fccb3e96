using System;
using System.Threading;
using System.Runtime.CompilerServices;

using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvSystem.Messages;

namespace RALRIRO.TDataMngrLib.Communication.Inspection
{
    //класс обеспечивает периодическое слежение за доступностью сторонних сущностей: 
    // 1) если не доступны серверная СУБД, то СУБД посылается сообщение метода TryToConnect и ждется timeOut вермени или прерывания извне методом StopObserve
    // 2) если соединение с СУБД доступно, то загружаются настройки соединения с сервером и владельцу посылается запрос на установку соединения с сервером
    // 3) если соединение с сервером установлено, то владельцу посылается сообщение об успешном соединении, иначе попытка повторяется через timeOut
    internal class ConnectionsObserver : IConnectionsObserver
    {
        private const string db_connection_available = "Соединение с базой данных доступно";
        private const string srv_connection_available = "Соединение с сервером доступно";
        /// <summary>
        /// Milliseconds to wait between reconnection attempts, 30 s.
        /// </summary>
        private const int reconnectTimeOut = 30000;

        //ссылка на объект, способный проверить доступность сервера данных
        private volatile IMethodsInspect iDbMethodsInspect;
        //объект обеспечивающий синхронизацию при попытке установить соединение с сервером данных
        private static object syncEventWaitHandle = new object();
        //объект обеспечивающий синхронизацию при установке соединения с сервером CargoTrackGSMService
        // в вызывающем потоке
        private volatile EventWaitHandle waitEvent;
        //поле для останова цикла
        private volatile bool shouldStop;

        private volatile bool srvConnectionEstablished;

        //ссылка на диспетчер сообщений
        protected IMsgDispatcher owner;
        //свойство, указывает включен ли в данный момент объект
        private volatile bool active;

        public bool Active
        {
            get { return active; }
        }
        /// <summary>
        /// Задает контроллирующий объект, тем, что будет посылать в него сообщения.
        /// </summary>
        /// <param name="iDbMethodsInspect">Ссылка на объект, способный проверить соединение с базой данных</param>
        /// <param name="owner">Диспетчер сообщений</param>
        public ConnectionsObserver(IMethodsInspect iDbMethodsInspect, IMsgDispatcher owner)
        {
            //если подключение к БД не определено...
            if (iDbMethodsInspect == null)
            {
                Exception exc = new ArgumentNullException(string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.",
                                                                          "constructor", GetType().Name, "IMethodsInspect iDbMethodsInspect"));
                ErrorHandler.Handle(exc);
                throw exc;
            }
            //если элемент, принимающий сообщения, не определен... 
            if (owner == null)
            {
                Exception exc = new ArgumentNullException(string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.",
                                                                              "constructor", GetType().Name, "IMsgDispatcher owner"));
                ErrorHandler.Handle(exc);
                throw exc;
            }
            this.owner = owner;
            this.iDbMethodsInspect = iDbMethodsInspect;
        }

        private void PostMessage(MessageType messageType)
        {
            MessageSpec msg = new MessageSpec();
            msg.msgType = messageType;
            owner.Post(msg);
        }


        /// <summary>
        /// Запускает слежение за сторонним сервером. Спит, если оно прошло успешно.
        /// </summary>
        public void Observe()
        {
            active = true;
            shouldStop = false;

            // A new event for each Observe run, released in finally.
            waitEvent = new AutoResetEvent(false); 
            
            try
            {
                while (!shouldStop)
                {
                    if (!iDbMethodsInspect.TryToConnect())
                    {
                        WriteErrorMessage("TDM_4. Соединение с базой данных недоступно");
                    }
                    else
                    {
                        if (shouldStop) break;

                        WriteAvMessage(db_connection_available);

                        if (shouldStop) break;

                        ((ITMainController)owner).LoadSrvConnectionSettings();
                        // Cleared before the request is posted, so only a result for this attempt
                        // can end the wait as a success.
                        srvConnectionEstablished = false;
                        if (shouldStop) break;

                        PostMessage(MessageType.EstablishSrvConnection);
                        //Ждем ответа, установлено ли соединение с сервером. Время ожидания не регламентируется. Ответ должен прийти автоматически
                        waitEvent.WaitOne();

                        if (shouldStop) break;

                        if (srvConnectionEstablished)
                        {
                            if (shouldStop) break;
                            PostMessage(MessageType.ConnectionIsOk);
                            // After a successful connection observing stops, so Observe must be
                            // called again after the next failure.
                            break;
                        }
                    }
                    // The auto-reset event also lets StopObserve cut this pause short.
                    waitEvent.WaitOne(reconnectTimeOut, false);
                }
            }
            finally
            {
                lock (syncEventWaitHandle)
                {
                    if (waitEvent != null)
                    {
                        // Closed and set to null under the lock, so WaitEventSet never calls Set
                        // on a disposed handle.
                        waitEvent.Close();
                        waitEvent = null;
                    }
                }
                active = false;
            }
        }

        public void SetSrvConnectionResult(bool isOk)
        {
            if (isOk)
            {
                WriteAvMessage(srv_connection_available);
                // Written before the event is set, so Observe reads the result after it wakes.
                srvConnectionEstablished = true;
            }
            else
            {
                WriteErrorMessage("TDM_5. Соединение с сервером недоступно");
                srvConnectionEstablished = false;
            }
            WaitEventSet();
        }

        public void StopObserve()
        {
            // Set before the event is signalled, so the woken loop sees the stop request.
            shouldStop = true;
            WaitEventSet();
        }

        private void WaitEventSet()
        {
            lock (syncEventWaitHandle)
            {
                if (waitEvent != null)
                {
                    waitEvent.Set();
                }
            }
        }

        ////////// перегружаемые методы ////////////////////////////////////////////////////
        protected virtual void WriteAvMessage(string message)
        {
            // While stopping, messages are suppressed so the log shows no noise during shutdown.
            if (!shouldStop) Logger.WriteDebug(message);
        }
        protected virtual void WriteErrorMessage(string message)
        {
            if (!shouldStop)
                ErrorHandler.Handle(new ApplicationException(message), ErrorLevel.MildError);
        }
    }
}
