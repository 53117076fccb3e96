/*
 * Two loopback tests. The first opens a ServerSocket on an OS-chosen port, turns keep-alive on,
 * accepts asynchronously and checks that three bytes from a TcpClient reach the IncomMessage
 * handler. The second checks that SocketDecorator.IsRealConnected goes from true to false once the
 * accepted peer shuts down and closes.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using RALRIRO.Sockets;
using Xunit;

namespace Transport.Tests
{
    /// <summary>ServerSocket, which the stand-in server listens with, and the live-connection check beside it.</summary>
    public class SocketTests
    {
        /// <summary>
        /// Subclass that exposes the protected listening socket, so the test can read its bound
        /// port and socket options.
        /// </summary>
        class Listener : ServerSocket
        {
            public Socket Listening { get { return socket; } }
        }

        [Fact]
        public void ServerSocketKeepsAliveAndServesClientsAcceptedWithoutAConnectionType()
        {
            var server = new Listener();
            Assert.True(server.SetupServerSocket("127.0.0.1", 0));
            // Port 0 lets the OS pick a free port, and the real port is read back from the bound
            // endpoint.
            int port = ((IPEndPoint)server.Listening.LocalEndPoint).Port;
            try
            {
                Assert.True(server.KeepAliveOn());
                Assert.NotEqual(0, (int)server.Listening.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive));
                var received = new BlockingCollection<byte[]>();
                // Drains the queue until DeQueueIncomPack returns null, so one event can yield
                // several packets. The BlockingCollection hands them to the test thread.
                server.IncomMessage += (o, c) => { for (byte[] b; (b = c.DeQueueIncomPack()) != null;) received.Add(b); };
                server.AsynchronousAcceptConnections();
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    client.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                    byte[] got;
                    Assert.True(received.TryTake(out got, 5000), "nothing came from the accepted client");
                    Assert.Equal(new byte[] { 1, 2, 3 }, got);
                }
            }
            finally
            {
                server.bEndOfAcceptConn = true;
                server.CloseServer();
            }
        }

        [Fact]
        public void IsRealConnectedSeesThePeerClose()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                Socket peer = listener.AcceptSocket();
                // Listening stops once the single connection is accepted.
                listener.Stop();
                Assert.True(SocketDecorator.IsRealConnected(client.Client));
                peer.Shutdown(SocketShutdown.Both);
                peer.Close();
                // The timeout is in microseconds, here 5 s. After the peer closes, the socket
                // turns readable with zero bytes, so the close has arrived before IsRealConnected
                // is checked.
                Assert.True(client.Client.Poll(5000000, SelectMode.SelectRead));
                Assert.False(SocketDecorator.IsRealConnected(client.Client));
            }
        }
    }
}
