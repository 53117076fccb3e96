using System.Threading;

namespace RALRIRO.SrvKernel.Communication
{
    /// <summary>
    /// Counters of received, sent and unrecognised packets of a communicator; safe to increment
    /// from any thread.
    /// </summary>
    public abstract class BasePacketStatistics
    {
        private int receivePacketCount;
        private int sendPacketCount;
        private int receiveErrorPacketCount;

        public void IncrementReceivePacketCount()
        {
            Interlocked.Increment(ref receivePacketCount);
        }

        public void IncrementSendPacketCount()
        {
            Interlocked.Increment(ref sendPacketCount);
        }

        public void IncrementReceiveErrorPacketCount()
        {
            Interlocked.Increment(ref receiveErrorPacketCount);
        }
    }
}
