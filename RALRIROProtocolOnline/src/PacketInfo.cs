using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Класс пакет, предаваемый от Сервера, информирующий клиента о состоянии GPS приемника.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet,Message_id,log_TT,struct_teletrack_packet} , ID_Packet - идентификатор пакета,
    /// Message_id - уникальный ID для данного пакета, log_TT - login теллетрека в системе, struct_teletrack_packet - Структура, модернизированная согласно протоколу TeletrackProtocol и содержащаяя информацию о состоянии GPS приемника
    /// </summary>    
    /// <remarks>
    /// класс расширяет абстрактный класс <see cref="Packet"/>
    /// имеет <see cref="String"/> и <see cref="TeletrackPacket"/> конструктор
    /// </remarks>
    public class PacketInfo:Packet
    {
        public PacketInfo() { }

        /// <summary>
        /// Конструктор инициализирует поля класса
        /// </summary>
        /// <param name="msg_id">Идентификатор сообщения</param>
        /// <param name="loginTT">логин пользователя</param>
        /// <param name="id_pack">Идентификатор номера пакета</param>
        /// <param name="inf_struct">Стуктуру-пакет пришедшую от ТСн</param>
        public PacketInfo(int msg_id,string loginTT,long id_pack,byte[] inf_struct,List<NewPacketFromTT> lst)
        {
            this.message_id = msg_id;
            this.log_teletrack = loginTT;
            this.id_packet = id_pack;
            this.packet = inf_struct;
            this.lstNewBin=lst;
        }
        private string log_teletrack;
        private long id_packet;
        /// Структура-пакет, полученная в ответ на пакет-запрос от<see cref="TeletrackDevice"/>
        ///<see cref = "TeletrackPacketForOnline" />
        public List<NewPacketFromTT> lstNewBin;
        private byte[] packet;
        /// <summary>
        /// Устанавливает логин пользователя
        /// </summary>
        public string LoginTT
        {
            get { return log_teletrack; }
            set { log_teletrack = value; }
        }

        /// <summary>
        /// Устанавливает номер потеряного пакета. При 0 расценивается как отсутствие пропавших данных
        /// </summary>
        public long ID_Packet
        {
            get { return id_packet; }
            set { id_packet = value; }
        }

        /// <summary>
        /// Устанавливает структуру <see cref="TeletrackPacketForOnline"/>
        /// </summary>
        public byte[] Packet
        {
            get { return packet; }
            set { packet = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки <see cref="RALRIROConnect"/>.
        /// </summary>        
        /// <returns>пакет для передачи RALRIROConnect - тип <see cref="Byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            // Layout: identifier at 0, total length at ATR_LENGTH, message ID at ATR_LENGTH * 2
            // and login at ATR_LENGTH * 3. id_packet (8 bytes, two slots) is at ATR_LENGTH * 4,
            // and the payload starts at ATR_LENGTH * 6.
            byte[] attr_pack = null;
            byte[] inf_struct = null;
            // id_packet == -1 is the marker DisassemblePacket uses to expect a serialized
            // lstNewBin, so in that mode packet must stay null. Any other combination sends packet
            // as is, and a null packet then fails on packet.Length.
            if (id_packet == -1 & packet == null)
            {
                if (this.lstNewBin == null)
                    throw new ArgumentOutOfRangeException("Не задан список lstNewBin");
                using (MemoryStream stm = new MemoryStream())
                {
                    BinaryFormatter binForm = new BinaryFormatter();
                    binForm.Serialize(stm, this.lstNewBin);
                    // GetBuffer returns the whole internal buffer, which can be longer than what
                    // was written, so only stm.Length bytes are copied.
                    byte[] tmpBuff = stm.GetBuffer();
                    inf_struct = new byte[stm.Length];
                    Array.Copy(tmpBuff, 0, inf_struct, 0, inf_struct.Length);
                }
                attr_pack = new byte[ATR_LENGTH * 6 + inf_struct.Length];
            }
            else
            {
                attr_pack = new byte[ATR_LENGTH * 6 + packet.Length];
                inf_struct = packet;
            }
            PACK_INFO.CopyTo(attr_pack, 0);
            // The length counts the whole packet including header slots. For example, a 10-byte
            // payload gives ATR_LENGTH * 6 + 10.
            BitConverter.GetBytes(attr_pack.Length).CopyTo(attr_pack, ATR_LENGTH);
            BitConverter.GetBytes(message_id).CopyTo(attr_pack, ATR_LENGTH * 2);
            // The login must encode to at most ATR_LENGTH ASCII bytes. Extra bytes land in the
            // id_packet slot and are overwritten when it is written next. A null login throws.
            Encoding.ASCII.GetBytes(log_teletrack).CopyTo(attr_pack, ATR_LENGTH * 3);
            BitConverter.GetBytes(id_packet).CopyTo(attr_pack, ATR_LENGTH * 4);
            Array.Copy(inf_struct, 0, attr_pack, ATR_LENGTH * 6, inf_struct.Length);
            return attr_pack;
        }

        /// <summary>
        /// Функция разбора полученной части пакета.
        /// </summary>
        /// <param name="incompack">части пакета, как массив <see cref="byte"/> для разборки</param>
        /// <param name="header_pos">позиция идентификатора пакета в пришедшей части пакета</param>
        /// <returns>Воззращает длину пакета</returns>
        public override int DisassemblePacket(byte[] incomPack, int header_pos)
        {
            try
            {
                int pack_len = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);

                // проверка полноты полученного пакета
                if (header_pos + pack_len <= incomPack.Length)
                {
                    this.message_id = BitConverter.ToInt32(incomPack, ATR_LENGTH * 2 + header_pos);
                    // Exactly ATR_LENGTH bytes are decoded, so a shorter login comes back with
                    // trailing '\0' characters.
                    this.log_teletrack = Encoding.ASCII.GetString(incomPack, ATR_LENGTH * 3 + header_pos, ATR_LENGTH);
                    this.id_packet = BitConverter.ToInt64(incomPack, ATR_LENGTH * 4 + header_pos);

                    if (id_packet == -1)
                    {
                         BinaryFormatter binForm = new BinaryFormatter();
                         binForm.Binder = new PacketSerializationBinder();
                         using (Stream s = new MemoryStream())
                         {
                             // записать саму сериализуемую конструкцию PacketInfo.
                             s.Write( incomPack, ATR_LENGTH * 6+header_pos, incomPack.Length - (ATR_LENGTH * 6+header_pos) );
                             s.Position = 0;
                             // The stream holds everything from the payload start to the end of
                             // incomPack, not only pack_len bytes. One object graph is read from
                             // position 0, and a graph of another type fails the cast and is
                             // wrapped below.
                             this.lstNewBin = ( List<TransitServisLib.NewPacketFromTT> )binForm.Deserialize( s );
                         }
                    }
                    else
                    {
                        // Payload size is the total minus the six header slots. A pack_len below
                        // ATR_LENGTH * 6 makes it negative and the allocation throws.
                        int end_tele_pack = pack_len - ATR_LENGTH * 6;
                        byte[] info_pack_in = new byte[end_tele_pack];
                        Array.Copy(incomPack, ATR_LENGTH * 6+header_pos, info_pack_in, 0, end_tele_pack);
                        this.packet = info_pack_in;
                    }
                }
                // Returned whether or not the packet was complete, so the caller can wait for the
                // missing bytes.
                return pack_len;
            }
            catch (Exception ex)
            {
                throw new PacketDisassemblingException(string.Format("PacketInfo.\r\n {0}.", ex.Message));                
            }
        }
    }
}
