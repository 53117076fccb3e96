using TransitServisLib;
using RALRIRO.Sockets.Connection;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// Carries a received packet and its connection from the transport thread to the controller's
    /// current state.
    /// </summary>
    public class HandleCmdParamObject
    {
        public IPacket Packet { get; set; }

        public ConnectionInfo ConnectionCtx { get; set; }
    }
}
