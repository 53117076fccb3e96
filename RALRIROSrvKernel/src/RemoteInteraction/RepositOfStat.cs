namespace RemoteInteractionLib
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Statistics and error store of the service (connections, incoming traffic, per-tracker
    /// counts, errors) that a monitoring client reads over the IPC channel.
    /// </summary>
    public static class RepositOfStat
    {
        /// <summary>
        /// How many of the latest error texts are kept.
        /// </summary>
        private const int MAX_ERRORS = 100;

        private static readonly object sync = new object();

        private static long sizeOfIncomTraffic;

        private static readonly Dictionary<string, LettInfo> lettInfo = new Dictionary<string, LettInfo>();

        private static readonly Queue<string> errorLst = new Queue<string>();

        /// <summary>
        /// Number of connections made to the server.
        /// </summary>
        public static int ConnectionCount { get; set; }

        public static void AddSizeOfIncomTraffic(int bytes)
        {
            lock (sync)
            {
                sizeOfIncomTraffic += bytes;
            }
        }

        /// <summary>
        /// Adds the bytes and the count of records of one kind received from one tracker.
        /// </summary>
        public static void AddLettInfo(string login, string kind, int bytes, int count)
        {
            lock (sync)
            {
                LettInfo info;
                if (!lettInfo.TryGetValue(login + "\n" + kind, out info))
                {
                    info = new LettInfo { Login = login, Kind = kind };
                    lettInfo.Add(login + "\n" + kind, info);
                }
                info.Bytes += bytes;
                info.Count += count;
            }
        }

        public static void AddInErrorLst(string error)
        {
            lock (sync)
            {
                errorLst.Enqueue(error);
                if (errorLst.Count > MAX_ERRORS)
                {
                    errorLst.Dequeue();
                }
            }
        }

        internal static long GetSizeOfIncomTraffic()
        {
            lock (sync)
            {
                return sizeOfIncomTraffic;
            }
        }

        internal static LettInfo[] GetLettInfo()
        {
            lock (sync)
            {
                List<LettInfo> copy = new List<LettInfo>();
                foreach (LettInfo info in lettInfo.Values)
                {
                    copy.Add(new LettInfo { Login = info.Login, Kind = info.Kind, Bytes = info.Bytes, Count = info.Count });
                }
                return copy.ToArray();
            }
        }

        internal static string[] GetErrorLst()
        {
            lock (sync)
            {
                return errorLst.ToArray();
            }
        }
    }

    /// <summary>
    /// Bytes and count of records of one kind received from one tracker.
    /// </summary>
    [Serializable]
    public class LettInfo
    {
        public string Login;
        public string Kind;
        public long Bytes;
        public int Count;
    }
}
