// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
using System;

namespace TransitServisLib
{
    /// <summary>
    /// Raised by DisassemblePacket when a packet is malformed or cannot be read.
    /// </summary>
    public class PacketDisassemblingException : Exception
    {
        public PacketDisassemblingException(string message)
            : base(message)
        {
        }
    }
}
