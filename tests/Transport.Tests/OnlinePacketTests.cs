/*
 * Checks the Online packet types in both directions. Each packet is built with AssemblePacket,
 * then read back through Packet.PacketIdentifyNew and DisassemblePacket, and its fields are
 * compared with the values it was built from. Receive holds that receiver path for a buffer
 * containing one packet. The second test puts a whole packet and the first 12 bytes of the next
 * one in one buffer. It shows that the first packet parses alone, and that the partial one is
 * reported with its full length, kept in IncompletePacket and completed from the remaining bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALRIRO.Protocol.Online;
using RALRIRO.Sockets.Connection;
using TransitServisLib;
using Xunit;

namespace Transport.Tests
{
    /// <summary>Online packets: assembled as the program sends them, taken apart the way the receiver does.</summary>
    public class OnlinePacketTests
    {
        /// <summary>
        /// 32 bytes valued 1 to 32, so a reversed or shifted copy never equals the original.
        /// </summary>
        static readonly byte[] Record = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();

        // The receiver's path: find the header, let the packet parse itself; the whole buffer is one packet.
        static T Receive<T>(byte[] bytes, int expectedSize = -1) where T : Packet
        {
            // The packet is expected at position 0, so identifying it must leave pos unchanged.
            int pos = 0;
            IPacket p = Packet.PacketIdentifyNew(bytes, ref pos);
            Assert.IsType<T>(p);
            Assert.Equal(0, pos);
            // DisassemblePacket returns the packet's length from pos. By default it must match the
            // whole buffer.
            Assert.Equal(expectedSize < 0 ? bytes.Length : expectedSize, p.DisassemblePacket(bytes, pos));
            return (T)p;
        }

        [Fact]
        public void EachPacketTypeIsAssembledAndTakenApart()
        {
            // sent by the client
            PacketAuth auth = Receive<PacketAuth>(new PacketAuth("user1", "secret").AssemblePacket());
            Assert.Equal(new[] { "user1", "secret" }, new[] { auth.Login, auth.Password });

            // 5000000000 is above the int range, so it checks that Param2 travels as 64 bits.
            PacketSendQuery query = Receive<PacketSendQuery>(PacketSendQuery.AssemblePacket("TT01", 100, 5000000000, 7));
            Assert.Equal(new object[] { "TT01", 100L, 5000000000L, 7 }, new object[] { query.LoginTT, query.Param1, query.Param2, query.MessageID });

            PacketSendCommand cmd = Receive<PacketSendCommand>(new PacketSendCommand().AssemblePacket(9, "TT01", 42, Record));
            Assert.Equal(new object[] { 9, "TT01", 42, Record }, new object[] { cmd.MessageID, cmd.LoginTT, cmd.IDCmdInClDB, cmd.ComText });

            PacketAckExCl ackCl = Receive<PacketAckExCl>(new PacketAckExCl().AssemblePacket(1, 55, 10));
            Assert.Equal(new[] { 1, 55, 10 }, new[] { ackCl.ConState, ackCl.MessageID_In, ackCl.MessageID });

            // received by the client
            PacketAckExSr ackSr = Receive<PacketAckExSr>(new PacketAckExSr(0, 123456789012, 5, 6).AssemblePacket());
            // 123456789012 likewise checks that IDLastPack is a 64-bit field.
            Assert.Equal(new object[] { 0, 123456789012L, 5, 6 }, new object[] { ackSr.ConState, ackSr.IDLastPack, ackSr.MessageID_In, ackSr.MessageID });

            // Two rows with different contents, so a swap of rows or keys fails the comparison.
            var rows = new Dictionary<long, byte[]> { { 11, Record }, { 12, Record.Reverse().ToArray() } };
            PacketResult result = Receive<PacketResult>(new PacketResult(3, "TT01", 12, rows).AssemblePacket());
            Assert.Equal(rows, result.res_query);
            // the receiver reads the tracker id out of MessageID
            Assert.Equal("TT01", Encoding.ASCII.GetString(BitConverter.GetBytes(result.MessageID)));
            // An empty result dictionary still gives a valid packet with no rows.
            Assert.Empty(Receive<PacketResult>(new PacketResult(3, "TT01", 0, new Dictionary<long, byte[]>()).AssemblePacket()).res_query);

            PacketAnswCommand answ = Receive<PacketAnswCommand>(new PacketAnswCommand(8, 42, 1, Record).AssemblePacket());
            Assert.Equal(new object[] { 8, 42, (byte)1, Record }, new object[] { answ.MessageID, answ.ID_CommandCl, answ.Answer_code, answ.ComText });

            // A single record: an id of 77 and the record bytes, with no batch list.
            PacketInfo one = Receive<PacketInfo>(new PacketInfo(4, "TT01", 77, Record, null).AssemblePacket());
            Assert.Equal(new object[] { 4, "TT01", 77L, Record }, new object[] { one.MessageID, one.LoginTT, one.ID_Packet, one.Packet });

            var batch = new List<NewPacketFromTT>
            {
                new NewPacketFromTT { LoginTT = "TT01", Packet = Record, ID_packet = 501 },
                new NewPacketFromTT { LoginTT = "TT02", Packet = new byte[32], ID_packet = 502 },
            };
            // A batch packet has no single packet: the id is -1 and Packet is null. The records
            // travel in the list.
            PacketInfo online = Receive<PacketInfo>(new PacketInfo(5, "TT01", -1, null, batch).AssemblePacket());
            // Compared as strings, because the list items and byte arrays would otherwise be
            // compared by reference.
            Assert.Equal(batch.Select(b => b.LoginTT + b.ID_packet + BitConverter.ToString(b.Packet)),
                         online.lstNewBin.Select(b => b.LoginTT + b.ID_packet + BitConverter.ToString(b.Packet)));
        }

        [Fact]
        public void BufferWithOnePacketAndTheHeadOfTheNext()
        {
            // A 4000-byte record makes the first packet far longer than the 12-byte head that
            // follows it.
            byte[] first = new PacketInfo(1, "TT01", 5, new byte[4000], null).AssemblePacket();
            var nexts = new[]
            {
                new PacketResult(3, "TT01", 11, new Dictionary<long, byte[]> { { 11, Record } }).AssemblePacket(),
                new PacketInfo(4, "TT01", -1, null, new List<NewPacketFromTT> { new NewPacketFromTT { LoginTT = "TT01", Packet = Record, ID_packet = 9 } }).AssemblePacket(),
                new PacketAnswCommand(8, 42, 1, Record).AssemblePacket(),
                new PacketSendCommand().AssemblePacket(9, "TT01", 42, Record),
                new PacketAuth("user1", "secret").AssemblePacket(),
            };
            foreach (byte[] next in nexts)
            {
                // The buffer holds the whole first packet followed by only the first 12 bytes of
                // the next packet.
                byte[] buf = first.Concat(next.Take(12)).ToArray();
                int pos = 0;
                IPacket p = Packet.PacketIdentifyNew(buf, ref pos);
                // The first packet parses to exactly its own length and ignores the trailing head.
                Assert.Equal(first.Length, pos + p.DisassemblePacket(buf, pos));
                Assert.Equal(4000, ((PacketInfo)p).Packet.Length);

                // the head is recognised, found incomplete and kept until the rest arrives
                int headPos = first.Length;
                // The head is recognised at the first packet's end, and headPos stays at its
                // start.
                IPacket head = Packet.PacketIdentifyNew(buf, ref headPos);
                Assert.Equal(first.Length, headPos);
                // The head reports the full length of the next packet, more than the 12 bytes
                // present, which marks it as incomplete.
                Assert.Equal(next.Length, head.DisassemblePacket(buf, headPos));
                var tail = new IncompletePacket();
                tail.PutBufIncompletePack(buf, headPos);
                // The remaining bytes of the next packet are appended to the kept head, and the
                // result must equal the original packet byte for byte.
                byte[] whole = tail.AddHeadOfPacket(next.Skip(12).ToArray());
                Assert.Equal(next, whole);
                int wpos = 0;
                Assert.Equal(next.Length, Packet.PacketIdentifyNew(whole, ref wpos).DisassemblePacket(whole, wpos));
            }
        }
    }
}
