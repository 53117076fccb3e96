/*
 * Listens for TCP clients and runs an asynchronous accept loop on top of the receive and error
 * handling inherited from SocketDecorator. SetupServerSocket must run first to bind and listen. An
 * AsynchronousAcceptConnections overload then starts the first accept and passes the connection
 * type as the async state. Each AsyncAcceptCallback creates a connection object of that type,
 * starts its receive loop, and in its finally block queues the next accept until bEndOfAcceptConn
 * is set. CloseServer closes the listening socket and clears the field.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RW_Log;
using RALRIRO.Sockets.Connection;

namespace RALRIRO.Sockets
{
    //--------------class for accepting connections-------------
    //--------------class for processing connected client-------

    /// <summary>
    /// Represent a client//server socket
    /// </summary>
    public class ServerSocket : SocketDecorator
    {
        private IAsyncResult iptr;
        /// <summary>
        /// While false, each completed accept queues the next one and general accept exceptions are
        /// logged. Setting it to true ends the re-arming and stops that logging.
        /// </summary>
        public bool bEndOfAcceptConn = false;
        
        /// <summary>
        /// Sets KeepAlive on the listening socket only.
        /// </summary>
        public bool KeepAliveOn()
        {
            if (socket == null) return false;
            // Проверка, что клиент еще на другой стороне
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            return true;
        }

        #region Async accept connections methods
        public void AsynchronousAcceptConnections(Type connectionType)
        {
            try
            {
                // The connection type travels as the async state so the callback can create the
                // matching ConnectionInfo type. Failures here are only logged, and no accept is
                // left pending.
                iptr = socket.BeginAccept(new AsyncCallback(AsyncAcceptCallback), connectionType);
            }
            catch (Exception ex)
            {
                ExecuteLogging.Log("BPLevelTT", String.Format("{0} \r\n {1}", ex.Message, ex.StackTrace));
            }
        }

        public bool SetupServerSocket(string ip_address, int port)
        {
            bool listening = false;
            try
            {
                // IPAddress.Parse throws on bad text; the catch reports it through the error event
                // and the method returns false.
                IPAddress ipAddress = IPAddress.Parse(ip_address);
                IPEndPoint localEndPoint = new IPEndPoint(ipAddress, port);
                //---
                socket = new Socket(localEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Bind(localEndPoint);
                // Up to 1000 connections can wait in the queue before they are accepted.
                socket.Listen(1000);
                listening = true;
            }
            catch (Exception exp)
            {
                SendErrMessage(null, exp);
            }
            return listening;
        }

        /// <summary>
        /// Accepts connections as plain ConnectionInfo objects.
        /// </summary>
        public void AsynchronousAcceptConnections()
        {
            try
            {
                // Works like the typed overload with plain ConnectionInfo, but errors go out
                // through the error event instead of the log.
                socket.BeginAccept(new AsyncCallback(AsyncAcceptCallback), typeof(ConnectionInfo));
            }
            catch (Exception exp)
            {
                SendErrMessage(null, exp);
            }
        }

        /// <summary>
        /// Callback for accepted connections.
        /// </summary>
        /// <param name="result"></param>
        public void AsyncAcceptCallback(IAsyncResult result)
        {
            Type connectionType = (Type)result.AsyncState;
            //---
            ConnectionInfo connection = null;
            try
            {
                // The type must be ConnectionInfo or derive from it and have a public
                // parameterless constructor. Otherwise CreateInstance or the cast throws, and the
                // general catch handles it.
                connection = (ConnectionInfo)Activator.CreateInstance(connectionType);
                //socket for new connection.
                connection.socket = socket.EndAccept(result);
                
                ExecuteLogging.Log("BPLevelTT", String.Format(">>> Попытка соединения socket {0}(HashCode:{1}), удаленный адрес: {2}.",
                        connection.socket.LocalEndPoint, connection.socket.GetHashCode(), connection.socket.RemoteEndPoint));
                // Starts the receive loop for this client; ReceiveCallback keeps passing the same
                // connection as state.
                connection.socket.BeginReceive(connection.IncomMsgBuff, 0, connection.IncomMsgBuff.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), connection);
            }
            catch (ObjectDisposedException exODis)
            {
                ExecuteLogging.Log("BPLevelTT", string.Format("Объект-socket сервера закрыт. {0} {1}", exODis.Message, exODis.StackTrace));
                // The finally block below still runs after this return.
                return;
            }
            catch (SocketException exSoc)
            {
                //Ошибка приводит к тому что, перестают обрабатываться входящие соединения.
                ExecuteLogging.Log("BPLevelTT", string.Format("КРИТИЧЕСКАЯ ОШИБКА во время приема входящих соединений \r\n{0} {1} {2}\r\n", exSoc.Message, exSoc.StackTrace, exSoc.ErrorCode));            
                ExecuteLogging.Log("BPLevelTT", "Перезапуск метода приема входящих соединений....");
                // Closes the new client socket only if it reached the connected state.
                if (SocketDecorator.SocketConnected(connection))
                {
                    ExecuteLogging.Log("BPLevelTT", String.Format("  Закрываем socket: {0}(HashCode:{1})", connection.socket.LocalEndPoint, connection.socket.GetHashCode()));
                    connection.socket.Shutdown(SocketShutdown.Both);
                    connection.socket.Close();
                }
            }
            catch (Exception ex)
            {
                if (bEndOfAcceptConn == false)
                    ExecuteLogging.Log("BPLevelTT", string.Format("КРИТИЧЕСКАЯ ОШИБКА во время приема входящих соединений \r\n{0} {1}", ex.Message, ex.StackTrace));   
            }
            finally
            {
                // Runs on every path, so one failed accept does not stop the listener from taking
                // more clients.
                if (!bEndOfAcceptConn)
                {
                    socket.BeginAccept(new AsyncCallback(AsyncAcceptCallback), connectionType);
                }
                else
                {
                    ExecuteLogging.Log("BPLevelTT", "Остановка метода приема входящих соединений....");
                }
            }
        }
        
        public void CloseServer()
        {
            if (socket != null)
            {
                // Closing the listener completes any pending BeginAccept, and EndAccept in the
                // callback then throws ObjectDisposedException.
                socket.Close();
                socket = null;
                ExecuteLogging.Log("BPLevelTT", string.Format("CloseServer() Сокет сервера закрыт. Поток: {0}", Thread.CurrentThread.GetHashCode()));
            }
        }
        #endregion
    }
}
