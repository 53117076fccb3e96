using System;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Клсас пакет, с запросом от Клиента Серверу.    
    /// Пакет форматируется в последовательность байт <c>Array[]{ID_Packet,Message_id,log_TT,param1,param2} ,
    /// где ID_Packet - идентификатор пакета, Message_id - уникальный ID для данного пакета,
    /// log_TT - login теллетрека в системе теллетрек, param1 - Целочисленный идентификатор параметра, информация о котором необходима Клиенту. Значение устанавливается взависимости от протокола TeletrackProtocol.
    /// param2 - Целочисленный идентификатор канала телетрека, в котором находится данный параметр, значение устанавливается взависимости от протокола TeletrackProtocol.
    /// </summary> 
    /// <remarks>
    /// Серверу при запросе на данные по параметрам по протоколу TeletrackProtocol выполнить поиск всех каналов, 
    /// ассоциированных с параметром и все известные экземпляры параметра искать по каналу и параметру. 
    /// Передаваемый параметром <see cref="param1"/> - идентификатор кода параметра, а не условное обозначение. 
    /// Для запроса на данные, "привязаные" к определнным каналам необходимо передавать конкретный номер канала, либо null.
    /// Если надо получить данные по всем каналам - передать null.    
    /// </remarks>
    /// <seealso cref="Pararams"/>
    public class PacketSendQuery : Packet
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public PacketSendQuery() { }
        private string loginTT;
        private long param1;
        private long param2;
        /// <summary>
        /// Seven slots: identifier, message ID, login, and two slots for each 8-byte parameter. The
        /// size is fixed, so no length field is sent, and the message ID sits directly after the
        /// identifier, unlike in the variable-length packets.
        /// </summary>
        private static readonly int _packetLength = Packet.ATR_LENGTH * 7;
        /// <summary>
        /// Устанавливает логин пользователя
        /// </summary>
        public string LoginTT
        {
            get { return loginTT; }
            set { loginTT = value; }
        }
        /// <summary>
        /// Устанавливает идентификатор параметра
        /// </summary>
        public long Param1
        {
            get { return param1; }
            set { param1 = value; }
        }
        /// <summary>
        /// Устанавливает идентификатор канала
        /// </summary>
        public long Param2
        {
            get { return param2; }
            set { param2 = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки.
        /// </summary>
        /// <param name="teletr">телетрек</param>
        /// <param name="param1">Идентификатор параметра</param>.
        /// <param name="param2">Идентификатор канала</param>.
        /// <param name="message_id">Идинтификатор пакета</param>.
        /// <returns>пакет для передачи - тип <see cref="Byte"/>[]</returns>
        public static byte[] AssemblePacket(string teletr, long param1,long param2, int message_id)
        {
            // | id | log | p1 | p2 |
            byte[] attr_pack = new byte[_packetLength];
            // Static, so the packet is built from the arguments only and no instance fields are
            // read or set.
            PACK_SN_QU.CopyTo(attr_pack, 0);
            BitConverter.GetBytes(message_id).CopyTo(attr_pack,ATR_LENGTH);
            // The login must encode to at most ATR_LENGTH ASCII bytes. Extra bytes land in the
            // param1 slot and are overwritten when it is written next. A null login throws.
            Encoding.ASCII.GetBytes(teletr).CopyTo(attr_pack, ATR_LENGTH * 2);
            BitConverter.GetBytes(param1).CopyTo(attr_pack, ATR_LENGTH * 3);
            // param1 occupies the slots at ATR_LENGTH * 3 and * 4, so param2 starts at ATR_LENGTH
            // * 5. DisassemblePacket reads both with ToInt64 at the same offsets.
            BitConverter.GetBytes(param2).CopyTo(attr_pack, ATR_LENGTH * 5);
            return attr_pack;
        }

        /// <summary>
        /// Формирует пакет для отправки.
        /// </summary>        
        /// <returns>пакет для передачи - тип <see cref="Byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            // | id | log | p1 | p2 |
            byte[] attr_pack = new byte[_packetLength];
            PACK_SN_QU.CopyTo(attr_pack, 0);
            BitConverter.GetBytes(message_id).CopyTo(attr_pack, ATR_LENGTH);
            Encoding.ASCII.GetBytes(loginTT).CopyTo(attr_pack, ATR_LENGTH * 2);
            BitConverter.GetBytes(param1).CopyTo(attr_pack, ATR_LENGTH * 3);
            BitConverter.GetBytes(param2).CopyTo(attr_pack, ATR_LENGTH * 5);
            return attr_pack;
        }

        /// <summary>
        /// Функция разбора полученной части пакета.
        /// </summary>
        /// <param name="incompack">части пакета, как массив <see cref="byte"/> для разборки</param>
        /// <param name="header_pos">позиция идентификатора пакета в пришедшей части пакета</param>
        /// <returns>Если attribute.PACK_HEADER=0x015,функция вернет attribute.PACK_HEADER=0x015,
        /// в противном случае - возвращает размер разобранного пакета, так как длины пакетов отличаюся, требуется знать размер получаемого пакета.
        /// По возвращаемому значению выставляется механизм ожидания для получения следующего пакета, тем самым выстраивается ессерверство данных,
        /// а также позволяет находить пакеты согласно заголовка и не ожидать данных вечно.</returns>
        public override int DisassemblePacket(byte[] incomPack, int header_pos)
        {
            try
            {
                // проверка полноты полученного пакета
                if (header_pos + _packetLength <= incomPack.Length)
                {
                    // Reached only when all seven slots from header_pos are present. Otherwise the
                    // fields keep their previous values.
                    this.MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);
                    // Exactly ATR_LENGTH bytes are decoded, so a shorter login keeps trailing '\0'
                    // characters.
                    this.loginTT = Encoding.ASCII.GetString(incomPack, ATR_LENGTH * 2 + header_pos, ATR_LENGTH);
                    this.Param1 = BitConverter.ToInt64(incomPack, ATR_LENGTH * 3 + header_pos);
                    this.Param2 = BitConverter.ToInt64(incomPack, ATR_LENGTH * 5 + header_pos);
                }
                // The fixed length is returned even when nothing was read, so the caller knows how
                // many bytes to wait for.
                return _packetLength;
            }
            catch(Exception ex)
            {
                // Only the original exception's message is kept, prefixed with the class name.
                throw new PacketDisassemblingException(string.Format("PacketSendQuery.\r\n {0}.", ex.Message));                
            }
        }        
    }
}
