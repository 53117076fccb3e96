using TransitServisLib;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// Packet received from the telematics server and recognised by the parser.
    /// </summary>
    public delegate void IncomPacketFromSrv(IPacket pk);
}
