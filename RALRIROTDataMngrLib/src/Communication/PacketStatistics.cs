using RALRIRO.SrvKernel.Communication;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// Packet counters of the connection to the telematics server.
    /// </summary>
    internal class PacketStatistics : BasePacketStatistics
    {
    }
}
