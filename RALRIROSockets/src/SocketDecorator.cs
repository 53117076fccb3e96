/*
 * Base socket layer that turns asynchronous receives into queued byte chunks and reports results
 * through four events. ReceiveCallback reads into a connection's buffer, copies the bytes read
 * into a new array, queues it on the connection, and raises IncomMessage before starting the next
 * receive. Send writes synchronously. Failure paths lead to CloseSocket, which raises the
 * connection-state event with false, and to SendErrMessage, which raises the error event. The
 * socket field is the derived class's own socket, while each connection carries its own socket.
 */
using System;
using System.Net.Sockets;
using RW_Log;
using TransitServisLib;
using RALRIRO.Sockets.Connection;

namespace RALRIRO.Sockets
{
    public class SocketDecorator
    {
        //Socket
        protected Socket socket;
        private int sockReceiveBufferSize = 1024;
        public int SockReceiveBufferSize
        {
            get { return sockReceiveBufferSize;}
            set { sockReceiveBufferSize = value; }
        }

        #region Events
        public event IncomingMessageEventHandler IncomMessage;
        /// <summary>
        /// Message processed
        /// </summary>
        public event OutMessageEventHandler OutMessage;
        /// <summary>
        /// Message error
        /// </summary>
        public event MessageErrorEventHandler messageError;
        /// <summary>
        /// statistics message
        /// </summary>
        public event ConnectedStateEventHandler connectedStateMsg;
        #endregion

        protected void OnIncomMessage(ConnectionInfo e)
        {
            if (IncomMessage != null)
            {
                IncomMessage(this,e);
            }
        }
        protected void OnOutMessage(string ip_address, byte[] sendMsg)
        {
            if (OutMessage != null)
            {
                OutMessage(ip_address, sendMsg);
            }
        }
        protected void OnMessageError(MessageErrorEventArgs e)
        {
            if (messageError != null)
            {
                messageError(this, e);
            }
        }
        /// <summary>
        /// Builds the argument object only when someone is subscribed.
        /// </summary>
        protected void OnConnectedStateMsg(bool state, string msg, ConnectionInfo conn)
        {
            if (connectedStateMsg != null)
            {
                ConnectedStateEvArg cson = new ConnectedStateEvArg();
                cson.B_State = state;
                cson.Message = msg;
                cson.conn = conn;
                // Invokes the delegates.
                connectedStateMsg(cson);
            }
        }

        protected static bool SocketConnected(ConnectionInfo connection)
        {
            // Treats a null connection or a null socket as disconnected. Connected reflects the
            // last I/O operation, not a live check; see IsRealConnected for a probe.
            return connection != null && connection.socket != null && connection.socket.Connected;
        }

        /// <summary>
        /// Applies to this object's own socket, not to accepted connections. The time tm is in
        /// seconds, and false is returned if there is no socket yet.
        /// </summary>
        public bool LingerOptionsOn(bool isOn, int tm)
        {
            if (socket == null) return false;
            LingerOption lo = new LingerOption(isOn, tm);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lo);
            return true;
        }

        // Callback for received data.
        protected void ReceiveCallback(IAsyncResult result)
        {
            ConnectionInfo connection = (ConnectionInfo)result.AsyncState;
            try
            {
                // If the connection is already closed, the loop ends here without raising any
                // event.
                if (SocketConnected(connection))
                {
                    int bytesRead = connection.socket.EndReceive(result);
                    // A zero-byte read means the peer closed its side.
                    if (bytesRead != 0)
                    {
                        // Exactly bytesRead bytes are copied: a 300-byte read into the 8192-byte
                        // buffer queues a 300-byte array.
                        byte[] incMsg = new byte[bytesRead];
                        //копируем пакет 
                        Array.Copy(connection.IncomMsgBuff, incMsg, bytesRead);
                        connection.EnQueueIncomPack(incMsg);  
                        // Subscribers run on this callback thread before the next receive starts,
                        // so a slow handler delays reading.
                        OnIncomMessage(connection);
                        //очищаем буфер
                        Array.Clear(connection.IncomMsgBuff, 0, connection.IncomMsgBuff.Length);
                        // Re-arms the loop with the same connection as state.
                        connection.socket.BeginReceive(connection.IncomMsgBuff, 0, connection.IncomMsgBuff.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), connection);
                    }
                    else
                    {
                        //закрываем нашу сторону
                        CloseSocket(connection);
                    }
                }
            }
            catch (SocketException exS)
            {
                // Only a reset closes the connection here. Other socket errors are just reported,
                // and no further receive is started for the connection.
                if (exS.ErrorCode == (int)SocketError.ConnectionReset)
                {
                    CloseSocket(connection);
                }

                SendErrMessage(connection, exS);
            }
            catch (Exception exA)
            {
                // Any other failure closes the connection before reporting it.
                CloseSocket(connection);

                SendErrMessage(connection, exA);
            }
        }

        public void Send(ConnectionInfo connection, byte[] byteData)
        {
            try
            {
                // A null socket makes the call do nothing; a socket that is no longer connected is
                // logged and closed.
                if (connection.socket != null)
                    if (connection.socket.Connected)
                    {
                        // Sends on the caller's thread and blocks until done.
                        connection.socket.Send(byteData);
                    }
                    else
                    {
                        ExecuteLogging.Log("BPLevelTT", String.Format("Метод SocketCLClass.Send: сокет уже закрыт. HashCode: {0}.", connection.socket.GetHashCode()));
                        CloseSocket(connection);
                    }
            }
            catch (Exception ex)
            {
                CloseSocket(connection);
                SendErrMessage(connection, ex);
            }
        }

        /// <summary>
        /// Completes an asynchronous send started with the connection as state. A lost connection
        /// or a failing EndSend closes the connection.
        /// </summary>
        protected void SendCallback(IAsyncResult ar)
        {
            ConnectionInfo connection = (ConnectionInfo)ar.AsyncState;

            if (SocketConnected(connection))
            {
                try
                {
                    connection.socket.EndSend(ar);
                }
                catch (Exception ex)
                {
                    CloseSocket(connection);
                    SendErrMessage(connection, ex);
                }
            }
            else
                CloseSocket(connection);
        }

        public void CloseSocket(ConnectionInfo connection)
        {
            try
            {
                // Shutdown and Close run only for a connected socket, but the state event below
                // fires on every call, even for a closed or null connection.
                if (SocketConnected(connection))
                {
                    ExecuteLogging.Log("BPLevelTT", String.Format("  Закрываем socket. LocalEndPoint: {0}; RemoteEndPoint: {1}; HashCode: {2}", connection.socket.LocalEndPoint, connection.socket.RemoteEndPoint, connection.socket.GetHashCode()));

                    connection.socket.Shutdown(SocketShutdown.Both);
                    connection.socket.Close();
                }
            }
            catch (SocketException ex)
            {
                ExecuteLogging.Log("BPLevelTT", String.Format("  Сбой при закрытии socket socketException: {0}", ex.Message));
            }
            catch (Exception ex)
            {
                ExecuteLogging.Log("BPLevelTT", String.Format("  Сбой при закрытии socket exception: {0}", ex.Message));
            }
            OnConnectedStateMsg(false, "Разрыв соединения ", connection);           
        }

        /// <summary>
        /// Copies the socket error code when there is one and adds the remote address to the text
        /// when it is known; the timestamp is local time.
        /// </summary>
        public void SendErrMessage(ConnectionInfo cn, Exception ex)
        {
            MessageErrorEventArgs errMsg = new MessageErrorEventArgs();
            if (ex is SocketException)
            {
                SocketException exS = (SocketException)ex;
                errMsg.ErrorCode = exS.ErrorCode;
            }
            if (cn != null && cn.RemoteAddress != null)
            {
                errMsg.Message = string.Format("{0}\r\n {1}\r\n Remote Address: {2}", ex.Message, ex.StackTrace, cn.RemoteAddress);
                errMsg.IPaddress = cn.RemoteAddress.IpAddress;
            }
            else
                errMsg.Message = string.Format("{0}\r\n {1}", ex.Message, ex.StackTrace);
            errMsg.DTime = System.DateTime.Now;

            OnMessageError(errMsg);
        }

        /// <summary>
        /// Probes the connection by switching the socket to non-blocking, sending zero bytes and
        /// trying to read one byte. The original blocking mode is restored in finally.
        /// </summary>
        public static bool IsRealConnected(Socket socket)
        {
            bool bBlock = socket.Blocking;
            bool bSend = false;
            try
            {
                byte[] buf = new byte[1];
                socket.Blocking = false;
                socket.Send(buf, 0, SocketFlags.None);
                // Zero bytes read: the peer has closed the connection.
                bSend = socket.Receive(buf, 1, SocketFlags.None) != 0;
            }
            catch (SocketException ex)
            {
                // WouldBlock means no data is waiting but the connection is open; any other socket
                // error returns false.
                if (ex.NativeErrorCode.Equals((int)SocketError.WouldBlock))
                {
                    bSend = true;
                }
            }
            finally
            {
                socket.Blocking = bBlock;
            }
            return bSend;
        }
    }
}
