/*
 * Exposes the figures kept in RepositOfStat to IPC clients. As a MarshalByRefObject it is used
 * through a proxy, so every read runs in the service's domain and returns RepositOfStat's current
 * value; nothing is cached here.
 */
namespace RemoteInteractionLib
{
    using System;

    /// <summary>
    /// What an IPC client reads: the values RepositOfStat holds.
    /// </summary>
    public class StatisticsReader : MarshalByRefObject
    {
        public int ConnectionCount
        {
            get { return RepositOfStat.ConnectionCount; }
        }

        public long SizeOfIncomTraffic
        {
            get { return RepositOfStat.GetSizeOfIncomTraffic(); }
        }

        public LettInfo[] GetLettInfo()
        {
            return RepositOfStat.GetLettInfo();
        }

        public string[] GetErrorLst()
        {
            return RepositOfStat.GetErrorLst();
        }
    }
}
