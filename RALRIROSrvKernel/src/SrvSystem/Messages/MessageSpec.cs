namespace RALRIRO.SrvKernel.SrvSystem.Messages
{
    /// <summary>
    /// Внутреннее сообщение: тип и параметры.
    /// </summary>
    public class MessageSpec
    {
        public MessageType msgType;

        public object Params;
    }
}
