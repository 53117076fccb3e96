using System;
using RALRIRO.SrvKernel.Communication;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// Connection to the telematics server as the controller and its states use it: connect, and
    /// one send method for each packet the client sends.
    /// </summary>
    internal interface ITCommunicator : ICommunicator
    {
        OnlineSendCommandInfo LastSentCommand { get; set; }

        bool Connect();

        void SendAuthentication(string login, string password);

        void SendAckExtendCl(int answCode, int srvProtocolPacketID);

        void SendCommand(string teletrackID, int commandID, byte[] command);

        void SendQuery(string teletrackID, Int64 beginPacketID, Int64 endPacketID);
    }
}
