using System;
using System.Collections.Generic;
using System.Text;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Cемейство классов, описывающие пакеты, передаваемые по протоколу Online от <see cref="RALRIROConnect"/> к <see cref="RALRIROServer"/> 
    /// и обратно. Являются возвращаемыми значениями и аргументами функций, использующихся для запросов.
    /// С их помощью Клиенты и Сервер общаются между собой.
    /// </summary>
    public abstract class Packet : TransitServisLib.IPacket
    {
        /// <summary>
        /// Конуструктор по умолчанию.
        /// </summary>
        protected Packet() { }
        // определяет длину пакета в байтах
        private int packetSize;
        /// <summary>
        /// Идентификатор сообщения, уникально идентифицирующй пакет.
        /// Связывает запросы и ответы один-ко-одному и дополняет каждый пакет в информационном поле возможностью идентификации.
        /// </summary>
        protected int message_id;
        /// <summary>
        /// Непечатный символ для символьных строк передаваемых как часть пакета
        /// </summary>
        public static readonly byte[] NUL_SIMB = { 0 };

#region Attributes
        /// <summary>
        /// Массив для идентификации пакета аутентификации, открывает сессию
        /// </summary>
        public static readonly byte[] PACK_AUTH = System.Text.Encoding.ASCII.GetBytes("%AuC");
        /// <summary>
        /// Массив для идентификации пакета с состоянием подключения от <see cref="RALRIROServer"/>
        /// </summary>
        public static readonly byte[] ACK_EX_SR = System.Text.Encoding.ASCII.GetBytes("%AcS");
        /// <summary>
        /// Массив для идентификации пакета с состоянием подключения от <see cref="RALRIROConnect"/> 
        /// </summary>
        public static readonly byte[] ACK_EX_CL = System.Text.Encoding.ASCII.GetBytes("%AcC");
        /// <summary>
        /// Массив для идентификации пакета с углубленной информацией о ТСн
        /// </summary>
        public static readonly byte[] PACK_INFO = System.Text.Encoding.ASCII.GetBytes("%PkI");
        /// <summary>
        /// Массив для индентификации пакета с командой от Клиента
        /// </summary>
        public static readonly byte[] PACK_SN_COM = System.Text.Encoding.ASCII.GetBytes("%SnC");
        /// <summary>
        /// Массив для индентификации пакета с запросом к базе данных Сервера
        /// </summary>
        public static readonly byte[] PACK_SN_QU = System.Text.Encoding.ASCII.GetBytes("%SeQ");
        /// <summary>
        /// Массив для индентификации пакета с результатом запроса к базе данных
        /// </summary>
        public static readonly byte[] PACK_RES_QU = System.Text.Encoding.ASCII.GetBytes("%ReS");
        /// <summary>
        /// Массив для идентификации пакета с результатом параметров исполнения команды
        /// </summary>
        public static readonly byte[] PACK_ANSW_COM = System.Text.Encoding.ASCII.GetBytes("%AnC");

        private static object locker = new object();
        /// <summary>
        /// Список пакетов <see cref="byte"/>[], известные серверу
        /// </summary>
        protected static readonly List<byte[]> attributesPack = new List<byte[]>();

        /// <summary>
        /// Все аттрибуты имеют одинаковую длину
        /// </summary>
        public static readonly int ATR_LENGTH = 4;        
#endregion

        /// <summary>
        /// устанавливает длину пакета
        /// </summary>
        public int PacketSize
        {
            get { return this.packetSize; }
            set { this.packetSize = value; }
        }

        /// <summary>
        /// Устанавливает уникальный идентификатор пакета
        /// </summary>
        public int MessageID
        {
            get { return this.message_id; }
            set { this.message_id = value; }
        }

        /// <summary>
        ///Инициализирует список известных пакетов
        /// </summary>
        static Packet()
        {            
            attributesPack.Add(ACK_EX_SR);
            attributesPack.Add(ACK_EX_CL);
            attributesPack.Add(PACK_INFO);
            attributesPack.Add(PACK_RES_QU);
            attributesPack.Add(PACK_SN_COM);
            attributesPack.Add(PACK_SN_QU);
            attributesPack.Add(PACK_AUTH);
            attributesPack.Add(PACK_ANSW_COM);
        }

        /// <summary>
        /// Обработчик принятого от клиента или сервера пакета. 
        /// Создает объект пакета вызывая соответсвующий конструктор.
        /// </summary>
        /// <param name="incom_pack">пакет, полученный от клиента или сервера</param>
        /// <param name="pos">указатель в пакете на начале найденного идентификатора пакета в списке известных<see cref=" List"/></param>
        /// <returns>Возвращает созданный объект пакета <see cref="Packet"/></returns>
        public static TransitServisLib.IPacket PacketIdentifyNew(byte[] incom_pack,ref int pos)
        {
            byte[] ath = FindPacketHeader(incom_pack,ref pos);
            if (ath == PACK_AUTH)
            {
                return new PacketAuth();
            }
            else if (ath == ACK_EX_SR)
            {
                return new PacketAckExSr();
            }
            else if (ath == ACK_EX_CL)
            {
                return new PacketAckExCl();
            }
            else if (ath == PACK_INFO)
            {
                return new PacketInfo();
            }
            else if (ath == PACK_SN_COM)
            {
                return new PacketSendCommand();
            }
            else if (ath == PACK_SN_QU)
            {
                return new PacketSendQuery();
            }
            else if (ath == PACK_RES_QU)
            {
                return new PacketResult();
            }
            else if (ath == PACK_ANSW_COM)
            {
                return new PacketAnswCommand();
            }
            else
            {
                return null;
            }
        }        

        /// <summary>
        /// Обработчик принятого от клиента или сервера пакета. 
        /// Механизм пакетов потока данных синхронизован с обработчиком, 
        /// что избавляет от реальных необходимостей разбирать пакет, 
        /// т.к. и так известно его содержимое (разборку пакета осуществляет конструктор, который вызывается в обработчике) 
        /// </summary>
        /// <param name="incom_pack">пакет, полученный от клиента или сервера</param>
        /// <param name="pos">указатель в пакете на начале найденного идентификатора пакета в списке известных<see cref=" List"/></param>
        /// <returns>Возвращает целочисленный идентификатор пакета</returns>
        public static int PacketIdentify(byte[] incom_pack, ref int pos)
        {
            byte[] ath = FindPacketHeader(incom_pack, ref pos);
            if (ath != null)
            {
                if (ath == PACK_AUTH)
                {
                    return (int)PacketID.PACK_AUTH;
                }
                else if (ath == ACK_EX_SR)
                {
                    return (int)PacketID.ACK_EX_SR;
                }
                else if (ath == ACK_EX_CL)
                {
                    return (int)PacketID.ACK_EX_CL;
                }
                else if (ath == PACK_INFO)
                {
                    return (int)PacketID.PACK_INFO;
                }
                else if (ath == PACK_SN_COM)
                {
                    return (int)PacketID.PACK_SN_COM;
                }
                else if (ath == PACK_SN_QU)
                {
                    return (int)PacketID.PACK_SN_QU;
                }
                else if (ath == PACK_RES_QU)
                {
                    return (int)PacketID.PACK_SN_RES;
                }
                else if (ath == PACK_ANSW_COM)
                {
                    return (int)PacketID.PACK_ANSW_COM;
                }
            }
            return (int)PacketID.NonIntegrity;
        }

        /// <summary>
        /// Функция нахождения заголовка пакета - идентификатора.
        /// Ищет пакет, для которого выполняется условие (head_pos + Attribute.PACK_HEADER.Length) <  Message.Length без создания "сервисных" объектов.
        /// </summary>
        /// <param name="bs">пакет, полученный от клиента</param>
        ///<param name="head_pos">позиция в пакете начала информативной части, синхронизованная с известными пакетами</param>
        /// <returns>тип <see cref=" byte[]"/> - идентификатор найденного пакета, <c>null</c> - при несоответствии.
        /// Из-за ключевой реализации функции параметры являются передаваемыми по ссылке.</returns>
        internal static byte[] FindPacketHeader(byte[] bs,ref int head_pos)
        {
            lock (locker)
            {
                byte[] id = new byte[ATR_LENGTH];
                bool matched = false;

                if (bs.Length < id.Length) 
                {
                    return null;
                }

                for (int i = head_pos; i < bs.Length - ( id.Length - 1 ); i++ )
                {
                    for (int j = 0; j < attributesPack.Count; j++)
                    {
                        id=attributesPack[j];
                        for (int k = 0; k < id.Length; k++) // сравнение известного пакета с проверяемым
                        {
                            if (bs[i + k] == id[ k ])
                            {
                                matched = true;
                            }
                            else
                            {
                                matched = false;
                                break;
                            }
                        }
                        if (matched)
                        {
                            head_pos = i;                       
                            return id;
                        }
                    }
                }                
                return null;
            } 
        }
        /// <summary>
        /// Фунции поиска байтов в байтовом массиве.
        /// <param name="bs">массив байтов, в котором происходит согласование</param>
        /// <param name="bd">массив байтов, согласуемый с bs</param>
        /// <param name="start_pos">Смещение(дельта) согласуемого байта в массиве для поиска</param>
        /// </summary>
        internal int FindBytes(byte[] bs,byte[] bd,int start_pos)
        {
            bool matched = false;
            if (bs.Length < bd.Length)
            {
                return -1;
            }
            for (int i = start_pos; i < bs.Length - (bd.Length - 1); i++)
            {                
                for (int k = 0; k < bd.Length; k++) // сравнение известного пакета с проверяемым
                {
                    if (bs[i + k] == bd[k])
                    {
                        matched = true;
                    }
                    else
                    {
                        matched = false;
                        break;
                    }
                }
                if (matched)
                {
                    return i;                    
                }                
            }
            return -1;
        }
        /// <summary>
        /// Фунции поиска байтов в байтовом массиве.
        /// <param name="bs">массив байтов, в котором происходит согласование</param>
        /// <param name="bd">массив байтов, согласуемый с bs</param>        
        /// </summary>
        internal int FindBytes(byte[] bs, byte[] bd)
        {
            return FindBytes(bs, bd, 0);
        }

        /// <summary>
        /// Функция разбора полученной части пакета от клиента или сервера. Вызывается конструктом.
        /// </summary>
        /// <param name="incomPack">части пакета, как массив <see cref="byte"/> для разборки</param>
        /// <param name="header_pos">позиция идентификатора пакета в пришедшей части пакета</param>
        /// <returns>Если attribute.PACK_HEADER=0x015 (код ошибки), функция вернет attribute.PACK_HEADER=0x015.
        /// PacketSize - возвращает размер разобранного пакета, т.к. так как длины пакетов отличаюся, требуется знать размер получаемого пакета.
        /// По возвращаемому значению выставляется механизм ожидания для получения следующего пакета, тем самым выстраивается ессерверство данных,
        /// а также позволяет находить пакеты согласно заголовка и не ожидать данных вечно.</returns>
        public abstract int DisassemblePacket(byte[] incomPack, int header_pos);

        /// <summary>
        /// Формирует пакет для отправки.
        /// </summary>
        /// <returns>пакет для передачи - тип <see cref="byte"/>[]</returns>
        public abstract byte[] AssemblePacket();
    }
}
