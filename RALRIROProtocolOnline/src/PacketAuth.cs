using System;
using System.Collections.Generic;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Класс пакет с результатом аутентификации.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet, State, login, password, Message_id}</c>,
    /// где <c>login</c> - login Клиента, <c>password</c> - password пользователя,<c>Message_id</c> - уникальный ID для данного пакета, <c>ID_Packet</c> - идентификатор пакета.
    /// </summary>
    /// <remarks>
    /// класс расширяет абстрактный класс <see cref="Packet"/>
    /// имеет <see cref="String"/> конструктор
    /// </remarks>
    public class PacketAuth:Packet
    {
        private string login;
        private string password;

        public PacketAuth() { }

        /// <summary>
        /// Конструктор инициализирует поля класса
        /// </summary>
        /// <param name="log">login пользователя</param>
        /// <param name="pass">password пользователя</param>
        public PacketAuth(string log, string pass)
        {
            this.login = log;
            this.password = pass;          
        }

        /// <summary>
        /// TeleTrack ID
        /// </summary>
        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        /// <summary>
        /// Пароль, соответсвующий TelTrack ID
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Формирует пакет для отправки <see cref="RALRIROConnect"/>.
        /// </summary>
        /// <param name="login">TeleTrack ID</param>
        /// <param name="pass">Пароль, соответсвующий TelTrack ID</param>
        /// <returns>пакет для передачи RALRIROConnect - тип <see cref="Byte"/>[]</returns>
        public byte[] AssemblePacket(string login, string pass)
        {
            byte[] login_b = Encoding.ASCII.GetBytes(login);
            Array.Resize(ref login_b, login_b.Length + NUL_SIMB.Length);
            byte[] pass_b = Encoding.ASCII.GetBytes(pass);
            Array.Resize(ref pass_b, pass_b.Length + NUL_SIMB.Length);
            byte[] attrPack = new byte[ATR_LENGTH * 2 + login_b.Length + pass_b.Length];
            PACK_AUTH.CopyTo(attrPack, 0);
            BitConverter.GetBytes(attrPack.Length).CopyTo(attrPack, ATR_LENGTH);
            login_b.CopyTo(attrPack, ATR_LENGTH * 2);
            pass_b.CopyTo(attrPack, ATR_LENGTH * 2 + login_b.Length);
            return attrPack;
        }

        /// <summary>
        /// Формирует пакет для отправки Серверу.
        /// </summary>        
        /// <returns>пакет для передачи Серверу - тип <see cref="Byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            byte[] login_b = Encoding.ASCII.GetBytes(login);
            System.Array.Resize(ref login_b, login_b.Length + NUL_SIMB.Length);
            byte[] pass_b = Encoding.ASCII.GetBytes(password);
            Array.Resize(ref pass_b, pass_b.Length + NUL_SIMB.Length);
            byte[] attrPack = new byte[ATR_LENGTH * 2 + login_b.Length + pass_b.Length];
            PACK_AUTH.CopyTo(attrPack, 0);
            BitConverter.GetBytes(attrPack.Length).CopyTo(attrPack, ATR_LENGTH);
            login_b.CopyTo(attrPack, ATR_LENGTH * 2);
            pass_b.CopyTo(attrPack, ATR_LENGTH * 2 + login_b.Length);
            return attrPack;
        }

        public override int DisassemblePacket(byte[] incomPack, int header_pos)
        {
            try
            {
                int pack_len = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);
                // проверка полноты полученного пакета
                if (header_pos + pack_len <= incomPack.Length)
                {
                    int login_end = this.FindBytes(incomPack, NUL_SIMB, ATR_LENGTH * 2 + header_pos);
                    this.login = Encoding.ASCII.GetString(incomPack, ATR_LENGTH * 2 + header_pos, login_end - (ATR_LENGTH * 2 + header_pos));
                    int pass_end = this.FindBytes(incomPack, NUL_SIMB, login_end + NUL_SIMB.Length);
                    this.password = Encoding.ASCII.GetString(incomPack, login_end + NUL_SIMB.Length, pass_end - (login_end + NUL_SIMB.Length));
                }
                return pack_len;
            }
            catch (Exception ex)
            {
                throw new PacketDisassemblingException(string.Format("PacketAuth.\r\n {0}.", ex.Message));                
            }
        }
    }
}
