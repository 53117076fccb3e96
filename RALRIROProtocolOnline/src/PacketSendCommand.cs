using System;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Клсас пакет, с командой от Клиента Серверу.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet,Message_id,log_TT,id_cmd_cl,com_text} </c>, где <c>ID_Packet</c> - идентификатор пакета,
    /// <c>Message_id</c> - уникальный ID для данного пакета, <c>log_TT</c> - login теллетрека в системе, <c>id_cmd_cl</c> - id команды в базе данных ТСн,
    /// <c>comtext</c> - строка, содержащая команду
    /// </summary>
    /// <see cref="comtext"/>    
    public class PacketSendCommand : Packet
    {
        /// <summary>
        /// Конструктор по умолчания
        /// </summary>
        public PacketSendCommand() { }
        private string loginTT;
        private int idCmdInClDB;
        private byte[] comtext;

        /// <summary>
        /// Конструктор инициализирует поля классы
        /// </summary>        
        /// <param name="message_id">Идентификатор сообщения, уникально идентифицирующй пакет.</param>
        /// <param name="loginTT">Идентификатор теллетрека в системе теллетрек</param>
        /// <param name="id_comCl">Идентификатор команды в базе данных ТСн</param>
        /// <param name="com_text">Данные с командой определнной строкой</param>
        /// <remarks>
        /// Команды Терминального Сервера разрабатывались для работы через GSM канал, поэтому длина
        /// текста команды строго ограничена. В сообщение (digit), передаваемое Терминальному Серверу,
        /// может содержать как от 1 до 3 символов без пробелов (<![CDATA[ log_name <command_name> ]]>), так и от 1 до 15
        /// параметров (<![CDATA[ log_name <command_name> param1->paramN ]]>). Разделителем должен служить один пробел. GSM-Bridge
        /// не проверяет введенные команды на достоверность. Он только обеспечивает доставку сообщения к
        /// Терминальному Серверу и доставку ответа от него к пользователю.  
        /// В отличие от протокола TeletrackProtocol данных Online, сообщения, передаваемые 
        /// пользователю от Теллетрек Сервера, не ограничиваются  одним символом. <see cref="comtext"/>
        /// </remarks>
        public PacketSendCommand(int message_id, string logTT, int id_comCl, byte[] com_text)
        {
            MessageID = message_id;
            loginTT = logTT;
            idCmdInClDB = id_comCl;            
            comtext = com_text;
        }
        /// <summary>
        /// Устанавливает логин пользователя
        /// </summary>
        public string LoginTT
        {
            get { return loginTT; }
            set { loginTT = value; }
        }
        /// <summary>
        /// Устанавливает идентификатор команды 
        /// </summary>
        public int IDCmdInClDB
        {
            get { return idCmdInClDB; }
            set { idCmdInClDB = value; }
        }
        /// <summary>
        /// Устанавливает данные по протоколу TeletrackProtocol для телетрека
        /// </summary>
        public byte[] ComText
        {
            get { return comtext; }
            set { comtext = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки <see cref="RALRIROConnect"/>.
        /// </summary>
        /// <param name="message_id">Идентификатор сообщения, уникально идентифицирующй пакет.</param>
        /// <param name="loginTT">Идентификатор теллетрека в системе теллетрек</param>
        /// <param name="id_cmd_Cl">Идентификатор команды в базе данных ТСн</param>
        /// <param name="com_text">Данные с командой определнной строкой</param>
        /// <returns>пакет для передачи RALRIROConnect - тип <see cref="Byte"/>[]</returns>
        /// <see cref="comtext"/>
        public byte[] AssemblePacket(int message_id, string loginTT, int id_comCl, byte[] com_text)
        {
            // Writes only the arguments, leaving the fields unchanged. Size is five header slots
            // plus the command bytes; for example, a 12-byte command gives ATR_LENGTH * 5 + 12. A
            // null com_text throws.
            byte[] attr_pack = new byte[ATR_LENGTH * 5 + com_text.Length];
            PACK_SN_COM.CopyTo(attr_pack,0);
            // This total length, header included, is what DisassemblePacket reads back as
            // pack_len.
            BitConverter.GetBytes(attr_pack.Length).CopyTo(attr_pack, ATR_LENGTH);
            BitConverter.GetBytes(message_id).CopyTo(attr_pack, ATR_LENGTH * 2);
            // The login must encode to at most ATR_LENGTH ASCII bytes. Extra bytes land in the
            // command ID slot and are overwritten when it is written next. A null login throws.
            Encoding.ASCII.GetBytes(loginTT).CopyTo(attr_pack, ATR_LENGTH * 3);
            BitConverter.GetBytes(id_comCl).CopyTo(attr_pack, ATR_LENGTH * 4);
            // An empty command is allowed. The packet is then header only and decodes to an empty
            // ComText.
            com_text.CopyTo(attr_pack, ATR_LENGTH * 5);
            return attr_pack;
        }

        /// <summary>
        /// Формирует пакет для отправки <see cref="RALRIROConnect"/>.
        /// </summary>        
        /// <returns>пакет для передачи RALRIROConnect - тип <see cref="Byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            // Built from the fields, so comtext and loginTT must be set first through the
            // constructor or the properties. Null in either throws.
            byte[] attr_pack = new byte[ATR_LENGTH * 5 + comtext.Length];
            PACK_SN_COM.CopyTo(attr_pack, 0);
            BitConverter.GetBytes(attr_pack.Length).CopyTo(attr_pack, ATR_LENGTH);
            BitConverter.GetBytes(message_id).CopyTo(attr_pack, ATR_LENGTH * 2);
            Encoding.ASCII.GetBytes(loginTT).CopyTo(attr_pack, ATR_LENGTH * 3);
            BitConverter.GetBytes(idCmdInClDB).CopyTo(attr_pack, ATR_LENGTH * 4);
            comtext.CopyTo(attr_pack, ATR_LENGTH * 5);
            return attr_pack;
        }       

        /// <summary>
        /// Функция разбора полученной части пакета от клиента или сервера. Вызывается конструктом.
        /// </summary>
        /// <param name="incomPack">части пакета, как массив <see cref="byte"/> для разборки</param>
        /// <param name="pos">позиция идентификатора пакета в пришедшей части пакета</param>
        /// <returns>Если attribute.PACK_HEADER=0x015, функция вернет attribute.PACK_HEADER=0x015,
        /// в противном случае - возвращает размер разобранного пакета, так как длины пакетов отличаюся, требуется знать размер получаемого пакета.
        /// По возвращаемому значению выставляется механизм ожидания для получения следующего пакета, тем самым выстраивается ессерверство данных,
        /// а также позволяет находить пакеты согласно заголовка и не ожидать данных вечно.</returns>
        public override int DisassemblePacket(byte[] incomPack, int pos)
        {
            try
            {
                int pack_len = BitConverter.ToInt32(incomPack, ATR_LENGTH + pos);

                // проверка полноты полученного пакета
                if (pos + pack_len <= incomPack.Length)
                {
                    this.MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH * 2 + pos);
                    // Exactly ATR_LENGTH bytes are decoded, so a shorter login keeps trailing '\0'
                    // characters.
                    this.loginTT = Encoding.ASCII.GetString(incomPack, ATR_LENGTH * 3 + pos, ATR_LENGTH);
                    this.idCmdInClDB = BitConverter.ToInt32(incomPack, ATR_LENGTH * 4 + pos);
                    // Command size is the total minus the five header slots. A pack_len below
                    // ATR_LENGTH * 5 makes it negative, and the allocation throws, wrapped below.
                    int end_tele_pack = pack_len - ATR_LENGTH * 5;
                    byte[] tele_pack = new byte[end_tele_pack];
                    Array.Copy(incomPack, ATR_LENGTH * 5 + pos, tele_pack, 0, end_tele_pack);
                    this.ComText = tele_pack;                    
                }
                // Returned whether or not the packet was complete, letting the caller wait for the
                // missing bytes.
                return pack_len;
            }
            catch (Exception ex)
            {
                // Only the original exception's message is kept, prefixed with the class name.
                throw new PacketDisassemblingException(string.Format("PacketSendCommand.\r\n {0}.", ex.Message));                
            }
        }
    }
}
