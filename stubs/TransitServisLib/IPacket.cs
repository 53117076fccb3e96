// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
namespace TransitServisLib
{
    /// <summary>
    /// Common contract of the Online protocol packets: the transport finds a header, lets the
    /// packet parse itself and passes it on without knowing its type.
    /// </summary>
    public interface IPacket
    {
        int PacketSize { get; set; }
        int DisassemblePacket(byte[] incomPack, int header_pos);
    }
}
