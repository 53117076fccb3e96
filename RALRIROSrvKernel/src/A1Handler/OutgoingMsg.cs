namespace RALRIRO.SrvKernel.A1Handler
{
    using System;
    using RALRIRO.Protocol.A1.Entity;

    /// <summary>
    /// Тип сообщения поступившего от клиента
    /// </summary>
    public class OutgoingMsg
    {        
                /// <summary>
        /// Номер сообщения
        /// </summary>
        public Int32 MessageId
        {
            // MessageId is a plain stored value with no validation, so zero or a negative id
            // passes through unchanged.
            get { return messageId; }
            set { messageId = value; }
        }      
        /// <summary>
        /// Содержание конфигурации
        /// </summary>
        public CommonDescription Message
        {
            // Message holds a reference to the configuration object. It may be null until it is
            // assigned.
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// Номер сообщения во внутренней БД
        /// </summary>
        private Int32 messageId;        
        /// <summary>
        /// Содержание конфигурации
        /// </summary>
        private CommonDescription message;
    }
}
