using System;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Класс пакет с информаией об состоянии соединения с Сервером.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet, State, ID_Last_Packet, Message_Id_In,Message_Id_Cl}</c>,
    /// где <c>Message_Id_In</c> - ID пришедшего пакета с Сервера, <c>Message_Id_Cl</c> - уникальный ID для данного пакета,<c>ID_Packet</c> - идентификатор пакета.
    /// </summary>
    /// <remarks>
    /// класс расширяет абстрактный класс <see cref="Packet"/>
    /// имеет <see cref="int"/> конструктор
    /// </remarks>
    public class PacketAckExSr:Packet
    {
        /// <summary>
        /// Состояние соединения с Сервером
        /// </summary>
        protected int con_state;
        /// <summary>
        /// ID последнего пакета, принятого клиентом от Сервера
        /// </summary>
        protected long id_lastPack;
        /// <summary>
        /// Six slots: packet identifier, connection state, two slots for the 8-byte id_lastPack,
        /// incoming message ID and own message ID.
        /// </summary>
        private static readonly int _packetLength = Packet.ATR_LENGTH * 6;

        /// <summary>
        /// ID пакета, полученного с сервера
        /// </summary>
        protected int message_id_in;

        /// <summary>
        /// Конструктор по умолчания
        /// </summary>
        public PacketAckExSr() { }

        /// <summary>
        /// Конструктор инициализирует поля класса
        /// </summary>
        /// <param name="cn_state">Состояние соединения с Сервером</param>
        /// <param name="id_lstPack">ID последнего пакета, принятого клиентом от Сервера</param>
        /// <param name="msg_id_cl">ID пакета полученного клиентом от сервера</param>
        /// <param name="msg_id">уникальный ID пакета</param>
        public PacketAckExSr(int cn_state, long id_lstPack,int msg_id_cl, int msg_id)
        {
            // Filling the fields here lets the parameterless AssemblePacket build the packet
            // without further setup.
            con_state = cn_state;
            id_lastPack = id_lstPack;
            message_id_in = msg_id_cl;
            MessageID = msg_id;
        }
        /// <summary>
        /// Состояние соединения с Сервером
        /// </summary>
        public int ConState
        {
            get { return con_state; }
            set { con_state = value; }
        }
        /// <summary>
        /// Id последнего пакета, принятого клиентом от Сервера
        /// </summary>
        public long IDLastPack
        {
            get { return id_lastPack; }
            set { id_lastPack = value; }
        }
        /// <summary>
        /// ID пакета, полученног пакета сервером
        /// </summary>
        public int MessageID_In
        {
            get { return message_id_in; }
            set { message_id_in = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки Серверу.
        /// </summary>       
        /// <returns>пакет для передачи Серверу - тип <see cref="byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            byte[] res = new byte[_packetLength];            
            ACK_EX_SR.CopyTo(res, 0);
            BitConverter.GetBytes(con_state).CopyTo(res, ATR_LENGTH);
            // id_lastPack is a long, so it takes the two slots from ATR_LENGTH * 2 and the next
            // field starts at ATR_LENGTH * 4. DisassemblePacket reads it back with ToInt64 at the
            // same offset.
            BitConverter.GetBytes(id_lastPack).CopyTo(res, ATR_LENGTH * 2);
            BitConverter.GetBytes(message_id_in).CopyTo(res,ATR_LENGTH*4);
            BitConverter.GetBytes(message_id).CopyTo(res,ATR_LENGTH*5);            
            return res;
        }
       
        /// <summary>
        /// Формирует пакет для отправки Серверу.
        /// </summary>
        /// <param name="con_state">Состояние соединения с Сервером</param>
        /// <param name="id_lastPack">ID последнего пакета, принятого клиентом от Сервера</param>
        /// <param name="message_id">уникальный ID пакета</param>
        /// <param name="message_id_in">ID пакет полученный сервером</param>
        /// <returns>пакет для передачи Серверу - тип <see cref="byte"/>[]</returns>
        public byte[] AssemblePacket(int con_state, long id_lastPack, int message_id_in, int message_id)
        {
            // Writes only the arguments. The fields of this object are not changed.
            byte[] res = new byte[_packetLength];            
            ACK_EX_SR.CopyTo(res, 0);
            BitConverter.GetBytes(con_state).CopyTo(res, ATR_LENGTH);
            BitConverter.GetBytes(id_lastPack).CopyTo(res, ATR_LENGTH * 2);
            BitConverter.GetBytes(message_id_in).CopyTo(res,ATR_LENGTH*4);
            BitConverter.GetBytes(message_id).CopyTo(res,ATR_LENGTH*5); 
            return res;
        }

        public override int DisassemblePacket(byte[] incomPack, int header_pos)
        {
            try
            {
                // Example: with header_pos at 10 the buffer needs at least 10 + 6 * ATR_LENGTH
                // bytes. Otherwise nothing is read and the previous values stay.
                if (header_pos + _packetLength <= incomPack.Length)
                {
                    this.ConState = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);
                    this.IDLastPack = BitConverter.ToInt64(incomPack, ATR_LENGTH * 2 + header_pos);
                    this.MessageID_In = BitConverter.ToInt32(incomPack, ATR_LENGTH * 4 + header_pos);
                    this.MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH * 5 + header_pos);
                }
                // Returned even when the fields were not read, so the caller can wait for the rest
                // of the packet.
                return _packetLength;
            }
            catch (Exception ex)
            {
                // Only the original exception's message is kept, prefixed with the class name.
                throw new PacketDisassemblingException(string.Format("PacketAckExSr.\r\n {0}.", ex.Message));                
            }
        }
    }
}
