// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
namespace TransitServisLib
{
    /// <summary>
    /// Integer id of a found Online packet header (the wire codes of PKType);
    /// NonIntegrity means no known header was found.
    /// </summary>
    public enum PacketID
    {
        NonIntegrity = 0,
        PACK_AUTH = 1,
        ACK_EX_SR = 2,
        ACK_EX_CL = 3,
        PACK_INFO = 4,
        PACK_SN_COM = 5,
        PACK_SN_QU = 6,
        PACK_SN_RES = 7,
        PACK_ANSW_COM = 8,
    }
}
