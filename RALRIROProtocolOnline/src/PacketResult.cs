using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Security.Cryptography;
using TransitServisLib;

namespace RALRIRO.Protocol.Online
{
    /// <summary>
    /// Класс пакет, с результатами выборки из базы данных по телетреку в параметрах <see cref="PacketSendQuery"/>.
    /// Пакет форматируется в последовательность байт <c>array[]{ID_Packet,Message_id,log_TT,res_query} </c>, где <c>ID_Packet</c> - идентификатор пакета,
    /// <c>Message_id</c> - уникальный ID для данного пакета, <c>log_TT</c> - login теллетрека в системе, <c>id_last</c> - id последней
    /// записи в res_query, <c>res_query</c>- результат выборки сериализованный объекта <see cref="Dictionary"/> в массив <see cref="byte"/>.
    /// </summary>
    public class PacketResult:Packet
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public PacketResult() { }

        private long lastIDInResult;
        private string log_teletrack;
        /// <summary>
        /// Результат выборки из базы данных
        /// </summary>
        public Dictionary<long, byte[]> res_query;
        
        /// <summary>
        /// Конструктор инициализирует поля классы
        /// </summary>        
        /// <param name="message_id">Идентификатор сообщения, уникально идентифицирующй пакет.</param>
        /// <param name="loginTT">Идентификатор теллетрека в системе теллетрек</param>
        /// <param name="lastId">ID последней записи в dictionary</param>
        /// <param name="result_query">Результат выборки из базы данных</param>
        /// <remarks>
        /// Для пользователей, которые подключились к телетреку в первый раз, сервер устанавливает 
        /// ID последней записи в dictionary в значение 0.        
        /// </remarks>
        public PacketResult( int message_id, string loginTT, long lastId, Dictionary<long, byte[]> result_query )
        {
            this.MessageID = message_id;
            this.log_teletrack = loginTT;
            this.LastIDInResult = lastId;
            this.res_query = result_query;
        }
        /// <summary>
        /// Устанавливает ID последней записи в dictionary
        /// </summary>
        public long LastIDInResult
        {
            get { return lastIDInResult; }
            set { lastIDInResult = value; }
        }
        /// <summary>
        /// Устанавливает логин пользователя
        /// </summary>
        public string LoginTT
        {
            get { return log_teletrack; }
            set { log_teletrack = value; }
        }

        /// <summary>
        /// Serializes the argument dictionary, not res_query. Of this object's fields only
        /// lastIDInResult is updated.
        /// </summary>
        public byte[] AssemblePacket(int message_id,Dictionary<long, byte[]> result_query )
        {
            byte[] attr_pack = null;
            byte[] res_bytes = null;
            // An empty dictionary gives a header-only packet of ATR_LENGTH * 3 bytes, which
            // DisassemblePacket turns back into an empty dictionary. A null dictionary throws
            // here.
            if (result_query.Count != 0)
            {
                // lastIDInResult becomes the key the enumeration yields last. No maximum is
                // computed, and it stays unchanged when the dictionary is empty.
                foreach (long id in result_query.Keys) lastIDInResult = id;
                MemoryStream res = new MemoryStream();
                try
                {
                    // изменим битики
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize( res, result_query );
                    res_bytes = res.GetBuffer();
                    attr_pack = new byte[ ATR_LENGTH * 3 + res_bytes.Length ];
                }
                finally
                {
                    if (res != null)
                    {
                        res.Dispose();
                    }
                }
            }
            else
            {
                attr_pack = new byte[ATR_LENGTH * 3];
                res_bytes = new byte[0];
            }            
            // Layout: identifier at 0, total length at ATR_LENGTH, login at ATR_LENGTH * 2 and
            // serialized dictionary from ATR_LENGTH * 3.
            PACK_RES_QU.CopyTo(attr_pack, 0);
            BitConverter.GetBytes(attr_pack.Length).CopyTo(attr_pack, ATR_LENGTH);
            // The login must fit in ATR_LENGTH ASCII bytes. Longer text is overwritten by the data
            // copied next, or throws when there is no data to cover it.
            Encoding.ASCII.GetBytes( log_teletrack ).CopyTo( attr_pack, ATR_LENGTH * 2 );
            Array.Copy(res_bytes, 0, attr_pack, ATR_LENGTH * 3, res_bytes.Length);            
            return attr_pack;
        }

        /// <summary>
        /// Формирует пакет для отправки.
        /// </summary>        
        /// <returns>пакет для передачи - тип <see cref="Byte"/>[]</returns>
        public override byte[] AssemblePacket()
        {
            byte[] attr_pack = null;
            byte[] res_bytes = null;
            // res_query must be set before calling, since a null dictionary throws. An empty one
            // yields the header-only packet.
            if (res_query.Count != 0)
            {
                MemoryStream res = new MemoryStream();
                try
                {
                    // изменим битики                    
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize( res, res_query );
                    res_bytes = res.GetBuffer();                    
                }
                finally
                {
                    if (res != null)
                    {
                        res.Dispose();
                    }
                }
                attr_pack = new byte[ATR_LENGTH * 3 + res_bytes.Length];
            }
            else
            {
                attr_pack = new byte[ATR_LENGTH * 3];
                res_bytes = new byte[0];
            }            
            PACK_RES_QU.CopyTo(attr_pack, 0);
            BitConverter.GetBytes(attr_pack.Length).CopyTo(attr_pack, ATR_LENGTH);
            Encoding.ASCII.GetBytes(log_teletrack).CopyTo(attr_pack, ATR_LENGTH * 2);
            Array.Copy(res_bytes, 0, attr_pack, ATR_LENGTH * 3, res_bytes.Length);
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
                int pack_len = BitConverter.ToInt32(incomPack, ATR_LENGTH + header_pos);
                // проверка неполного приема пакета
                if (header_pos + pack_len <= incomPack.Length)
                {
                    this.MessageID = BitConverter.ToInt32(incomPack, ATR_LENGTH * 2 + header_pos);

                    // помещаем в поле res_query, которая представляет десериализованный из потока объект res_query 
                    if (pack_len <= ATR_LENGTH * 3)
                    {
                        res_query = new Dictionary<long, byte[]>();
                    }
                    else
                    {
                        using(Stream s=new MemoryStream())
                        {
                            // Copies from the data start to the end of incomPack, not only
                            // pack_len bytes. Deserialization reads one object graph from position
                            // 0.
                            s.Write(incomPack,ATR_LENGTH*3+header_pos,incomPack.Length-(ATR_LENGTH*3+header_pos));
                            s.Position = 0;
                            // A graph of another type fails the cast. That and any deserialization
                            // error are wrapped below.
                            res_query = (Dictionary<long, byte[]>) new BinaryFormatter { Binder = new PacketSerializationBinder() }.Deserialize( s );
                        }
                    }
                }
                // Returned even when the packet is incomplete and nothing was read, so the caller
                // can wait for the rest.
                return pack_len;
            }
            catch (Exception ex)
            {
                // Only the original exception's message is kept, prefixed with the class name.
                throw new PacketDisassemblingException(string.Format("PacketResult.\r\n {0}.", ex.Message));                
            }
        }        
    }
}
