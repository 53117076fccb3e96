using System;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Класс пакет с информаией об состоянии соединения с Клиентом.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet, State, ID_Last_Packet, Message_Id_In,Message_Id_Cl}</c>,
    /// где <c>Message_Id_In</c> - ID пришедшего пакета с Клиента, <c>Message_Id_Cl</c> - уникальный ID для данного пакета,<c>ID_Packet</c> - идентификатор пакета.
    /// </summary>
    /// <remarks>
    /// класс расширяет абстрактный класс <see cref="Packet"/>
    /// имеет <see cref="int"/> конструктор
    /// </remarks>
    public class PacketAckExCl:Packet
    {
        /// <summary>
        /// Four slots: packet identifier, connection state, incoming message ID and own message ID.
        /// The size is fixed, so no length field is written.
        /// </summary>
        private static readonly int _packetLength = Packet.ATR_LENGTH * 4;
        private int con_state;
        private int message_id_in;

        /// <summary>
        /// Состояние соединения с Клиентом
        /// </summary>
        public int ConState
        {
            get { return con_state; }
            set { con_state = value; }
        }
        /// <summary>
        /// Id пришедшего пакета с Клиента
        /// </summary>
        public int MessageID_In
        {
            get { return message_id_in; }
            set { message_id_in = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки Клиенту.
        /// </summary>
        /// <param name="con_state">Состояние соединения с Клиентом</param>
        /// <param name="message_id_in">ID пришедшего пакета с Клиента</param>
        /// <param name="message_id">уникальный ID пакета</param>
        /// <returns>пакет для передачи Серверу - тип <see cref="byte"/>[]</returns>
        public byte[] AssemblePacket(int con_state, int message_id_in, int message_id)
        {
            // Writes only the arguments. con_state, message_id_in and the message ID held by this
            // object stay unchanged.
            byte[] res = new byte[_packetLength];
            ACK_EX_CL.CopyTo(res, 0);
            BitConverter.GetBytes(con_state).CopyTo(res, ATR_LENGTH);
            BitConverter.GetBytes(message_id_in).CopyTo(res, ATR_LENGTH * 2);
            BitConverter.GetBytes(message_id).CopyTo(res, ATR_LENGTH * 3);
            return res;
        }
        /// <summary>
        /// Формирует пакет для отправки Клиенту.
        /// </summary>       
        /// <returns>пакет для передачи Серверу - тип <see cref="byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            byte[] res = new byte[_packetLength];
            ACK_EX_CL.CopyTo(res, 0);
            BitConverter.GetBytes(con_state).CopyTo(res, ATR_LENGTH);
            BitConverter.GetBytes(message_id_in).CopyTo(res, ATR_LENGTH * 2);
            BitConverter.GetBytes(message_id).CopyTo(res, ATR_LENGTH * 3);
            return res;
        }

        public override int DisassemblePacket(byte[] incomPack, int header_pos)
        {            
            try
            {
                // Fields are read only when all four slots from header_pos are present. With fewer
                // bytes the object keeps its previous values.
                if (header_pos + _packetLength <= incomPack.Length)
                {
                    this.ConState = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);
                    this.MessageID_In = BitConverter.ToInt32(incomPack, ATR_LENGTH * 2 + header_pos);
                    this.MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH * 3 + header_pos);
                }
                // The fixed length is returned whether or not the fields were read, so the caller
                // knows how many bytes to wait for.
                return _packetLength;
            }
            catch (Exception ex)
            {
                // Only the original exception's message is kept, prefixed with the class name to
                // show which parser failed.
                throw new PacketDisassemblingException(string.Format("PacketAckExCl.\r\n {0}.", ex.Message));                
            }
        }
    }
}
