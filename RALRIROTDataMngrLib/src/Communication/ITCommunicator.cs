using System;
using RALRIRO.SrvKernel.Communication;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// Connection to the telematics server as the controller's states use it: one send method for
    /// each packet the client sends, and the last packet sent.
    /// </summary>
    internal interface ITCommunicator : ICommunicator
    {
        OnlineSendCommandInfo LastSentCommand { get; }

        void SendAuthentication(string login, string password);

        void SendAckExtendCl(int answCode, int srvProtocolPacketID);

        void SendCommand(string teletrackID, int commandID, byte[] command);

        void SendQuery(string teletrackID, Int64 beginPacketID, Int64 endPacketID);
    }
}
