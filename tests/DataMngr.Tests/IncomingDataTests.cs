/*
 * Checks that the receiving side reassembles server packets cut across TCP reads. A local listener
 * plays the server. It sends one whole ack packet together with the first 4 bytes of the next one,
 * pauses, and then sends the rest. The packFromSrv event must deliver each message id once, in
 * order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RALRIRO.Protocol.Online;
using RALRIRO.TDataMngrLib.Communication;
using Xunit;

namespace RALRIRO.TDataMngrLib.Tests
{
    /// <summary>The data manager's receiving side: server packets cut across reads.</summary>
    public class IncomingDataTests
    {
        [Fact]
        public void PacketFollowedByTheHeadOfTheNextIsDeliveredOnce()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var transport = new HandlingOfIncomDataSrv();
            var delivered = new BlockingCollection<int>();
            transport.packFromSrv += p => delivered.Add(((Packet)p).MessageID);
            Assert.True(transport.ConnectToServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            using (Socket server = listener.AcceptSocket())
            {
                // Only one connection is needed, so the listener stops as soon as it has accepted
                // it.
                listener.Stop();
                byte[] first = new PacketAckExSr(0, 5, 0, 1).AssemblePacket(), second = new PacketAckExSr(0, 6, 0, 2).AssemblePacket();
                server.Send(first.Concat(second.Take(4)).ToArray());
                // The pause lets the client read the whole first packet and the partial head
                // before the tail arrives.
                Thread.Sleep(300);
                server.Send(second.Skip(4).ToArray());
                var ids = new List<int>();
                // Ids are collected until none arrives for one second, so a duplicate or a lost
                // delivery shows up in the list.
                for (int id; delivered.TryTake(out id, 1000);) ids.Add(id);
                Assert.Equal(new[] { 1, 2 }, ids);
            }
            transport.CloseConnection();
        }
    }
}
