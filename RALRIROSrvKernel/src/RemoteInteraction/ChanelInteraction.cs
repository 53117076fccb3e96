namespace RemoteInteractionLib
{
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;

    /// <summary>
    /// Opens and closes the IPC server channel named after the service, through which a client
    /// reads the statistics (StatisticsReader at ipc://{serviceName}/RepositOfStat).
    /// </summary>
    public static class ChanelInteraction
    {
        /// <summary>
        /// Object URI of the StatisticsReader on the channel.
        /// </summary>
        public const string ObjectUri = "RepositOfStat";

        public static void OpenServerChanel(string serviceName)
        {
            IpcServerChannel channel = new IpcServerChannel(serviceName, serviceName);
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(StatisticsReader), ObjectUri, WellKnownObjectMode.Singleton);
        }

        public static void CloseServerChanel(string serviceName)
        {
            IChannel channel = ChannelServices.GetChannel(serviceName);
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
