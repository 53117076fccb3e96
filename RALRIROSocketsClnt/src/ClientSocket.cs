/*
 * Opens one TCP client connection, either directly to an IPv4 endpoint or through a proxy client
 * from ProxyClientFactory, and stores it in cl_connection. Both connect paths refuse to run while
 * the stored connection is still reported connected. They then wrap the socket in a ConnectionInfo
 * and start an asynchronous receive handled by ReceiveCallback. CloseClient ends that connection
 * and reports the change through OnConnectedStateMsg.
 */
using RALRIRO.Proxy;
using RALRIRO.Proxy.Client;
using RALRIRO.Sockets.Connection;
using System;
using System.Net;
using System.Net.Sockets;

namespace RALRIRO.Sockets.Clnt
{
    public class ClientSocket: SocketDecorator
    {
        private volatile ConnectionInfo cl_connection = null;
        public ConnectionInfo Cl_Connection
        {
            get => cl_connection;
        }
        
        public ConnectionInfo SetupClientConnect(string address, 
            int port)
        {
            ValidateEstablishedConnection(address, port);
            // IPAddress.Parse throws on a malformed address, and because the socket is IPv4 only,
            // an IPv6 address fails at Connect.
            var ep = new IPEndPoint(IPAddress.Parse(address), port);
            var asyncClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Connect blocks until the TCP handshake succeeds or throws, so nothing is stored when
            // it fails.
            asyncClientSocket.Connect(ep);
            CreateConnectionInfo(asyncClientSocket);
         
            return cl_connection;
        }


        public ConnectionInfo SetupClientConnectionViaProxy(ProxyCfg proxyCfg, ProxyType proxyType, string address,
            int port)
        {
            ValidateEstablishedConnection(address, port);

            var proxyClient = new ProxyClientFactory().CreateProxyClient(proxyCfg,proxyType);

            CreateConnectionInfo(proxyClient.ConnectToHost(address, port).Client);

            return cl_connection;
        }

        private void CreateConnectionInfo(Socket socket)
        {
            cl_connection = new ConnectionInfo();
            cl_connection.socket = socket;
            // The receive fills IncomMsgBuff from offset 0 and passes the ConnectionInfo as state,
            // so the callback gets both the buffer and the socket.
            cl_connection.socket.BeginReceive(cl_connection.IncomMsgBuff, 0, cl_connection.IncomMsgBuff.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), cl_connection);
        }

        private void ValidateEstablishedConnection(string address, int port)
        {
            if (SocketConnected(cl_connection))
            {
                throw new ApplicationException(string.Format("Попытка повторного соединения. Соединение с сервером {0}:{1} уже существует.", address, port));
            }
        }


        public void CloseClient()
        {
            if (SocketConnected(cl_connection))
            {
                // Shutdown comes before Close so that both directions end before the socket is
                // released.
                cl_connection.socket.Shutdown(SocketShutdown.Both);
                cl_connection.socket.Close();
                OnConnectedStateMsg(false, string.Format("CloseClient: Разрыв соединения с сервером. Время: {0}", DateTime.Now), cl_connection);
            }
            else
            {
                // Listeners get a disconnected message even when no connection existed.
                OnConnectedStateMsg(false, string.Format("CloseClient: Cоединение с сервером отсутствует. Время: {0}", DateTime.Now), cl_connection);
            }

        }
    }
}
