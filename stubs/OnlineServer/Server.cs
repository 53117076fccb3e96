// Plain stand-in for the telematics (Online) server, which can't be had here. Built on the
// project's own ServerSocket (001) and the Online packet classes (003), which assemble and parse
// every packet; all it sends is computed from the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RALRIRO.Protocol.Online;
using RALRIRO.Sockets;
using RALRIRO.Sockets.Connection;
using TransitServisLib;

namespace OnlineServer
{
    /// <summary>
    /// Listens on 127.0.0.1, checks the client's credentials, answers its queries and commands from
    /// the tracker data and pushes the online records after login; one console line per packet.
    /// </summary>
    public class Server
    {
        /// <summary>
        /// The online records are pushed once the client has sent nothing for this long (ms), i.e.
        /// has done its queries and commands and waits for online data, and pushed again after each
        /// such pause until it acknowledges them.
        /// </summary>
        private const int QUIET_MS = 1000;
        private readonly ServerSocket socket = new ServerSocket();
        private readonly string login;
        private readonly string password;
        private readonly Dictionary<string, TrackerData> trackers;
        private readonly long lastPacketId;
        private readonly List<Connection> connections = new List<Connection>();
        private int messageId;

        /// <summary>
        /// A client connection; ServerSocket creates it on accept.
        /// </summary>
        private class Connection : ConnectionInfo
        {
            public bool LoggedIn;
            public Timer PushTimer;
            /// <summary>Trackers whose online records the client has not acknowledged yet.</summary>
            public SortedSet<string> Unacked = new SortedSet<string>();
            /// <summary>Tracker of each pushed PacketInfo, by its message id.</summary>
            public Dictionary<int, string> Pushed = new Dictionary<int, string>();
        }

        public Server(int port, string login, string password, string dataDir)
        {
            this.login = login;
            this.password = password;
            trackers = TrackerData.Load(dataDir);
            lastPacketId = trackers.Values.SelectMany(t => t.Records.Keys).DefaultIfEmpty(0).Max();
            socket.IncomMessage += OnIncomMessage;
            socket.connectedStateMsg += OnClosed;
            socket.messageError += (s, e) => Log(null, string.Format("socket error ({0}): {1}", e.IPaddress, e.Message.Split('\r', '\n')[0]));
            if (!socket.SetupServerSocket("127.0.0.1", port))
                throw new InvalidOperationException(string.Format("Cannot listen on 127.0.0.1:{0}.", port));
            socket.AsynchronousAcceptConnections(typeof(Connection));
            Log(null, string.Format("listening on 127.0.0.1:{0}; {1} trackers, {2} records, last packet id {3}",
                port, trackers.Count, trackers.Values.Sum(t => t.Records.Count), lastPacketId));
        }

        /// <summary>
        /// Stops accepting and closes the client connections.
        /// </summary>
        public void Stop()
        {
            socket.bEndOfAcceptConn = true;
            socket.CloseServer();
            Connection[] open;
            lock (connections) open = connections.ToArray();
            foreach (Connection c in open) socket.CloseSocket(c);
            Log(null, "stopped");
        }

        private static void Log(ConnectionInfo conn, string text)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now,
                conn != null && conn.RemoteAddress != null ? "[" + conn.RemoteAddress + "] " : "", text);
        }

        private void OnClosed(ConnectedStateEvArg e)
        {
            lock (connections) if (connections.Remove(e.conn as Connection)) Log(e.conn, "connection closed");
        }

        private void OnIncomMessage(object sender, ConnectionInfo ci)
        {
            Connection conn = (Connection)ci;
            lock (conn)
            {
                byte[] chunk;
                while ((chunk = conn.DeQueueIncomPack()) != null)
                    Parse(conn, conn.incompl_pack.AddHeadOfPacket(chunk));
                if (conn.PushTimer != null) conn.PushTimer.Change(QUIET_MS, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Handles every whole packet in the data and keeps an unfinished one for the next chunk.
        /// </summary>
        private void Parse(Connection conn, byte[] data)
        {
            int pos = 0;
            while (pos < data.Length)
            {
                int head = pos;
                IPacket pk = Packet.PacketIdentifyNew(data, ref head);
                if (pk == null)
                {
                    // A header may be cut at the end of the chunk.
                    conn.incompl_pack.PutBufIncompletePack(data, Math.Max(pos, data.Length - (Packet.ATR_LENGTH - 1)));
                    return;
                }
                int size = -1;
                try { size = pk.DisassemblePacket(data, head); }
                catch (PacketDisassemblingException) { }
                if (size <= 0 || head + size > data.Length)
                {
                    conn.incompl_pack.PutBufIncompletePack(data, head);
                    return;
                }
                Handle(conn, pk);
                pos = head + size;
            }
        }

        private void Send(Connection conn, Packet pk, string text)
        {
            socket.Send(conn, pk.AssemblePacket());
            Log(conn, string.Format("-> {0} #{1} {2}", pk.GetType().Name, pk.MessageID, text));
        }

        private void Handle(Connection conn, IPacket packet)
        {
            if (packet is PacketAuth)
            {
                PacketAuth auth = (PacketAuth)packet;
                bool ok = auth.Login == login && auth.Password == password;
                Log(conn, string.Format("<- PacketAuth login {0}: {1}", auth.Login, ok ? "accepted" : "wrong credentials, closing"));
                if (!ok)
                {
                    socket.CloseSocket(conn);
                    return;
                }
                conn.LoggedIn = true;
                lock (connections) connections.Add(conn);
                Send(conn, new PacketAckExSr(0, lastPacketId, auth.MessageID, NextId()), "last packet id " + lastPacketId);
                conn.Unacked.UnionWith(trackers.Values.Where(t => t.Online.Count > 0).Select(t => t.Id));
                conn.PushTimer = new Timer(PushOnline, conn, Timeout.Infinite, Timeout.Infinite);
            }
            else if (!conn.LoggedIn)
                Log(conn, string.Format("<- {0} before login, ignored", packet.GetType().Name));
            else if (packet is PacketSendQuery)
            {
                PacketSendQuery q = (PacketSendQuery)packet;
                Dictionary<long, byte[]> result = new Dictionary<long, byte[]>();
                TrackerData t;
                if (trackers.TryGetValue(q.LoginTT, out t))
                    foreach (KeyValuePair<long, byte[]> r in t.Records)
                        if (r.Key >= q.Param1 && r.Key <= q.Param2) result.Add(r.Key, r.Value);
                Log(conn, string.Format("<- PacketSendQuery #{0} tracker {1}, packets {2}..{3}", q.MessageID, q.LoginTT, q.Param1, q.Param2));
                Send(conn, new PacketResult(NextId(), q.LoginTT, result.Keys.DefaultIfEmpty(0).Max(), result),
                    string.Format("tracker {0}, {1} records", q.LoginTT, result.Count));
            }
            else if (packet is PacketSendCommand)
            {
                PacketSendCommand c = (PacketSendCommand)packet;
                Log(conn, string.Format("<- PacketSendCommand #{0} tracker {1}, command {2}, {3} bytes", c.MessageID, c.LoginTT, c.IDCmdInClDB, c.ComText.Length));
                Send(conn, new PacketAckExSr(0, lastPacketId, c.MessageID, NextId()), "for command packet #" + c.MessageID);
                byte code = 0;
                TrackerData t;
                byte[] frame = trackers.TryGetValue(c.LoginTT, out t) ? t.NextAnswer(out code) : new byte[0];
                Send(conn, new PacketAnswCommand(NextId(), c.IDCmdInClDB, code, frame),
                    string.Format("command {0}, answer code {1}, {2}-byte frame", c.IDCmdInClDB, code, frame.Length));
            }
            else if (packet is PacketAckExCl)
            {
                PacketAckExCl a = (PacketAckExCl)packet;
                string tracker;
                if (conn.Pushed.TryGetValue(a.MessageID_In, out tracker)) conn.Unacked.Remove(tracker);
                Log(conn, string.Format("<- PacketAckExCl #{0} code {1} for packet #{2}{3}", a.MessageID, a.ConState, a.MessageID_In,
                    tracker != null ? " (online records of tracker " + tracker + ")" : ""));
            }
            else
                Log(conn, string.Format("<- {0}, not expected from a client, ignored", packet.GetType().Name));
        }

        /// <summary>
        /// Sends the online records of each tracker not acknowledged yet as one PacketInfo in the
        /// list form; runs after a quiet time of the client.
        /// </summary>
        private void PushOnline(object state)
        {
            Connection conn = (Connection)state;
            lock (conn)
            {
                if (conn.socket == null || !conn.socket.Connected)
                {
                    conn.PushTimer.Dispose();
                    return;
                }
                if (conn.Unacked.Count == 0) return;
                foreach (TrackerData t in conn.Unacked.Select(id => trackers[id]))
                {
                    List<NewPacketFromTT> list = t.Online.Select(id => new NewPacketFromTT { LoginTT = t.Id, Packet = t.Records[id], ID_packet = id }).ToList();
                    PacketInfo info = new PacketInfo(NextId(), t.Id, -1, null, list);
                    conn.Pushed[info.MessageID] = t.Id;
                    Send(conn, info, string.Format("tracker {0}, {1} online records", t.Id, list.Count));
                }
                conn.PushTimer.Change(QUIET_MS, Timeout.Infinite);
            }
        }

        private int NextId()
        {
            return Interlocked.Increment(ref messageId);
        }
    }
}
