namespace RALRIRO.SrvKernel.A1Handler
{
    using System;
    /// <summary>
    /// Тип сообщения поступившего от клиента
    /// </summary>
    public class NewMessage
    {               
        /// <summary>
        /// Номер сообщения
        /// </summary>
        public Int32 MessageId
        {
            get { return messageId; }
            set { messageId = value; }
        }
        /// <summary>
        /// Код ID мобитела, для которого послана команда
        /// </summary>
        public Int32 MobitelID
        {
            get { return mobitelID; }
            set { mobitelID = value; }
        }
        /// <summary>
        /// Короткий идентификатор планшета (для РК)
        /// </summary>
        public string DevIdShort
        {
            // DevIdShort may be null. No default is assigned.
            get { return devIdShort; }
            set { devIdShort = value; }
        }
        /// <summary>
        /// Код команды
        /// </summary>
        public Int32 CommandID
        {
            get { return commandID; }
            set { commandID = value; }
        }
        /// <summary>
        /// Количество несделанных попыток доставки
        /// </summary>
        public Int32 MessageCounter
        {
            // MessageCounter is a stored value only. This class neither decrements it nor checks
            // it against any limit.
            get { return messageCounter; }
            set { messageCounter = value; }
        }

        /// <summary>
        /// Номер сообщения во внутренней БД
        /// </summary>
        private Int32 messageId; 
        /// <summary>
        /// Код ID мобитела
        /// </summary>
        private Int32 mobitelID;        
        /// <summary>
        /// Короткий идентификатор планшета (для РК)
        /// </summary>
        private String devIdShort;
        /// <summary>
        /// Код команды
        /// </summary>
        private Int32 commandID;
        /// <summary>
        /// Количество несделанных попыток доставки
        /// </summary>
        private Int32 messageCounter;
    }
}
