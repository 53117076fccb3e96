using RALRIRO.Protocol.Online;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// The last packet sent to the server (number, type, arguments), so that answers can be
    /// matched to it.
    /// </summary>
    public struct OnlineSendCommandInfo
    {
        //номер исходящего пакета, -1 если номера нет
        public int PacketID;
        public PKType PacketType;
        //аргументы отправки или null
        public object[] Parameters;
    }
}
