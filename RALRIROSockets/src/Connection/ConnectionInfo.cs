/*
 * Holds the per-connection state: the socket, a remote address captured once, an 8192-byte receive
 * buffer, an IncompletePacket for leftover bytes, and two byte-array queues. Raw chunks read from
 * the socket go in through EnQueueIncomPack and are taken out with DeQueueIncomPack. A second
 * queue of byte arrays has its own lock, so the two queues can be used from different threads
 * without blocking each other.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace RALRIRO.Sockets.Connection
{
    public class ConnectionInfo
    {
        volatile private Socket _socket;
        public Socket socket 
        {
            get{ return _socket;}
            // Only the first connected socket assigned sets RemoteAddress. Later assignments
            // change the socket but keep the earlier address, and a null or unconnected socket
            // leaves the address unset.
            set 
            { 
                _socket = value;
                //устанавливаем удаленный IP-адрес если он не установлен
                if (_remouteAddress == null && _socket!=null && _socket.Connected) 
                    _remouteAddress = new HostAddress(((System.Net.IPEndPoint)socket.RemoteEndPoint).Address.ToString(), ((System.Net.IPEndPoint)socket.RemoteEndPoint).Port); 
            } 
        }

        /// <summary>
        /// Holds bytes left over between reads; see IncompletePacket.
        /// </summary>
        public IncompletePacket incompl_pack = new IncompletePacket();

        // Buffer size for reading incoming bytes
        private static int BufferSize = 8192;

        private HostAddress _remouteAddress;
        public HostAddress RemoteAddress
        {
            get { return _remouteAddress; }
        }

        //приемный буфер
        protected volatile byte[] incomingMessage = new byte[BufferSize];
        public byte[] IncomMsgBuff
        {
            get { return incomingMessage; }
            set { incomingMessage = value; }
        }

        //остаток пакета
        internal volatile byte[] remainderOfPacket = new byte[0];

        //очередь пакетов
        private Queue<byte[]> queueIncomPack = new Queue<byte[]>();
        private object locker = new object();
        public byte[] DeQueueIncomPack()
        {
            // Returns null rather than throwing when the queue is empty, so callers can drain it
            // in a loop until they get null.
            lock (locker) return queueIncomPack.Count > 0 ? queueIncomPack.Dequeue() : null;
        }

        public void EnQueueIncomPack(byte[] bytes)
        {
            lock (locker) queueIncomPack.Enqueue(bytes);
        }
   
        //образованные сообщения
        private Queue<byte[]> qUnpackedMsg = new Queue<byte[]>();
        private object unpackedMsgLocker = new object();
        public byte[] DeQUnpackedMsg()
        {
            // Same null-on-empty rule as DeQueueIncomPack, but under a separate lock.
            lock (unpackedMsgLocker) return qUnpackedMsg.Count > 0 ? qUnpackedMsg.Dequeue() : null;
        }

        public void EnQUnpackedMsg(byte[] bytes)
        {
            lock (unpackedMsgLocker) qUnpackedMsg.Enqueue(bytes);
        }

        // Время прихода последнего пакета
        private DateTime timeIncomLastPack = DateTime.Now;
        /// <summary>
        /// Starts at construction time; nothing in this class updates it.
        /// </summary>
        public DateTime TimeIncomLastPack
        {
            get { return timeIncomLastPack; }
            set { timeIncomLastPack = value; }
        }
    }
}
