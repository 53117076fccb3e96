// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
using System;

namespace TransitServisLib
{
    /// <summary>
    /// One GPS record of a tracker; the server batches these, serialized, in a PACK_INFO packet
    /// whose ID_Packet is -1.
    /// </summary>
    [Serializable]
    public class NewPacketFromTT
    {
        public string LoginTT;
        public byte[] Packet;
        public long ID_packet;
    }
}
