using RALRIRO.Sockets.Connection;

namespace RALRIRO.Sockets
{
    /// <summary>
    /// Getting message
    /// </summary>
    public delegate void IncomingMessageEventHandler(object sender, ConnectionInfo e);
    /// <summary>
    /// Messag processed
    /// </summary>
    public delegate void OutMessageEventHandler(string ip_address, byte[] sendMsg);
    /// <summary>
    /// Unlike the other handlers it has no sender argument, only the state payload.
    /// </summary>
    public delegate void ConnectedStateEventHandler(ConnectedStateEvArg con_state);
}
