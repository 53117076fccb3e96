/*
 * Keeps the tail of a received buffer and puts it in front of the next chunk received.
 * PutBufIncompletePack saves a tail and AddHeadOfPacket consumes it; both clear the previous
 * remainder first, so at most one tail is held at a time.
 */
using System;

namespace RALRIRO.Sockets.Connection
{
    public class IncompletePacket
    {
        protected byte[] remainderOfPacket = new byte[0];

        protected static int max_size = 10000000;

        public int Len { get { return remainderOfPacket.Length; } }

        private byte[] RemOfPac { get { return remainderOfPacket; } set { remainderOfPacket = value; } }

        // Обходим проблему неполноты принятого пакета. 
        public byte[] AddHeadOfPacket(byte[] pack)
        {
            byte[] newBuf;

            // Chunks of 10,000,000 bytes or more are dropped: an empty array is returned and the
            // saved remainder is discarded too. Otherwise a 3-byte remainder and a 5-byte chunk
            // give an 8-byte array with the remainder first.
            if (pack.Length < max_size)
            {
                newBuf = new byte[Len + pack.Length];
                Array.Copy(RemOfPac, 0, newBuf, 0, Len);
                Array.Copy(pack, 0, newBuf, Len, pack.Length);
            }
            else
            {
                newBuf = new byte[0];
            }
            CleanupRemeinderBuf();
            return newBuf;
        }

        protected void CleanupRemeinderBuf()
        {
            Array.Resize(ref remainderOfPacket, 0);
        }

        public void PutBufIncompletePack(byte[] data, int pos)
        {
            CleanupRemeinderBuf();
            // Keeps data from pos to the end. A pos equal to data.Length leaves an empty
            // remainder, and a pos beyond it makes the resize throw.
            Array.Resize(ref remainderOfPacket, data.Length - pos);
            Array.Copy(data, pos, remainderOfPacket, 0, Len);
        }
    }
}
