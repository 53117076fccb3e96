using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

using RALRIRO.SrvKernel.Logging;
using RALRIRO.Sockets;
using TransitServisLib;
using RALRIRO.Sockets.Connection;
using RALRIRO.Sockets.Clnt;

using RALRIRO.Protocol.Online;
using RemoteInteractionLib;
using RALRIRO.Proxy.Client;
using RALRIRO.Proxy;

namespace RALRIRO.TDataMngrLib.Communication
{
	/// <summary>
	/// Обработка обмена данными с сервером
	/// </summary>
    public class HandlingOfIncomDataSrv
	{
        //номер последнего исходящего пакета
		private const int MAX_PACKET_NAMBER = 2147482647;
		private IncomPacketFromSrv packFromSrvHandler;
		private ConnectedStateEventHandler connectedStateHandler;
		private MessageErrorEventHandler errorOfLevelHandler;

        /// <summary>
        /// Static, so every instance draws its outgoing packet numbers from one shared counter.
        /// </summary>
        private static int numb_packet = 0;
        private static readonly object numb_packet_lock = new object();
        protected int Numb_packet_out
        {
            get
            {
                // The wrap check and the increment are one step under the lock, so no number is
                // handed out twice near the limit.
                lock (numb_packet_lock)
                {
                    if (HandlingOfIncomDataSrv.numb_packet > MAX_PACKET_NAMBER)
                    {
                        HandlingOfIncomDataSrv.numb_packet = 0;
                    }
                    // The first number issued is 1, and after each reset numbering starts again from
                    // 1.
                    return Interlocked.Increment(ref HandlingOfIncomDataSrv.numb_packet);
                }
            }
        }

        private ClientSocket socket;
        List<ConnectionInfo> taskList = new List<ConnectionInfo>();

		#region == Properties ============================================

		/// <summary>
		/// Сообщение о получение обрамленого пакета в сторону сервера.
		/// </summary>
		public event IncomPacketFromSrv packFromSrv
		{
			// Synchronized locks on this instance, so adding and removing handlers is serialised
			// against other synchronized members.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { packFromSrvHandler = (IncomPacketFromSrv)Delegate.Combine(packFromSrvHandler, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { packFromSrvHandler = (IncomPacketFromSrv)Delegate.Remove(packFromSrvHandler, value); }
		}

		/// <summary>
		/// Событие изменения состояния соединения.
		/// </summary>
		public event ConnectedStateEventHandler connectedState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.connectedStateHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.connectedStateHandler -= value; }
		}

		/// <summary>
		/// Событие возникновения ошибки транпортного уровня.
		/// </summary>
		public event MessageErrorEventHandler errorOfLevel
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.errorOfLevelHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.errorOfLevelHandler -= value; }
		}

		#endregion == Properties ============================================



		/// <summary>
		/// Создает клиентский сокет и подписывается на его события
		/// </summary>
		public HandlingOfIncomDataSrv()
		{
			this.socket = new ClientSocket();

            this.socket.IncomMessage += new IncomingMessageEventHandler(this.EnqueueToParser);
            this.socket.connectedStateMsg += new ConnectedStateEventHandler(this.ConnStateMsg);
            this.socket.messageError += new MessageErrorEventHandler(this.ErrorFromTrLevel);
		}
		//=================================================================================================
        /// <summary>
        /// Формирует пакет запроса и отправляет на сервер
        /// </summary>
        /// <param name="id_teletrack">Номер телетрека</param>
        /// <param name="startNum">Начальный номер последовательности</param>
        /// <param name="endNum">Конечный  номер последовательности</param>
		public int SendQuery(string id_teletrack, long startNum, long endNum)
		{
            // The number is returned so the caller can match the server's acknowledgement to this
            // request.
            int numI_o = Numb_packet_out;
            byte[] bytes = PacketSendQuery.AssemblePacket(id_teletrack, startNum, endNum, numI_o);
			this.socket.Send(this.socket.Cl_Connection, bytes);
			return numI_o;
		}
		/// <summary>
		/// Формирует пакет команды и отправляет на сервер
		/// </summary>
		/// <param name="loginTT"></param>
        /// <param name="id_cmdInClDB">Номер команды в базе данных клиента</param>
		/// <param name="cmd">Команда</param>
		/// <returns></returns>
		public int SendCommand(string loginTT, int id_cmdInClDB, byte[] cmd)
		{
			int numI_o = Numb_packet_out;
			PacketSendCommand packet = new PacketSendCommand();
            byte[] bytes = packet.AssemblePacket(numI_o, loginTT, id_cmdInClDB, cmd);
			this.socket.Send(this.socket.Cl_Connection, bytes);
			return numI_o;
		}
		/// <summary>
		/// Формирует пакет подтверждения отправки из Клиента (КлиентБазы) 
		/// </summary>
		/// <param name="answCod">Код ответа</param>
		/// <param name="numIncomPack">Номер подтверждаемого пакета</param>
		public int SendAckExtendCl(int answCod, int numIncomPack)
		{
            int numI_o = Numb_packet_out;
            PacketAckExCl packet = new PacketAckExCl();
            byte[] bytes = packet.AssemblePacket(answCod, numIncomPack, numI_o);
			this.socket.Send(this.socket.Cl_Connection, bytes);
			return numI_o;
		}
		//================================================================================================
        /// <summary>
        /// Устанавливает соединение с сервером через прокси.
        /// </summary>
        /// <param name="proxyCfg">Настройки прокси</param>
        /// <param name="proxyType">Тип прокси</param>
        /// <param name="address">Адрес сервера</param>
        /// <param name="port">Порт сервера</param>
        public bool ConnectToServerViaProxy(ProxyCfg proxyCfg, ProxyType proxyType, string address, int port)
        {
            ConnectionInfo conInfo = socket.SetupClientConnectionViaProxy(proxyCfg, proxyType, address, port);
            return (conInfo != null);
        }

        public bool ConnectToServer(string ip_address, int port)
         {
             ConnectionInfo conInfo = socket.SetupClientConnect(ip_address, port);
             return ( conInfo != null );
         }

        /// <summary>
        /// закрывает соединение
        /// </summary>
        public void CloseConnection()
        {
            // Closes the connection stored in Cl_Connection; the event subscriptions made in the
            // constructor are kept.
            socket.CloseSocket(socket.Cl_Connection);
        }
        /// <summary>
        /// Посылает на сервер (через нашу сторону) сообщение аутентификации
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int Authentication(string login, string password)
        {
            PacketAuth auth = new PacketAuth(login, password);
            byte[] bytes = auth.AssemblePacket();
            this.socket.Send(this.socket.Cl_Connection, bytes);
            // Always returns 0; authentication packets carry no outgoing sequence number.
            return 0;
        }
		/// <summary>
		/// Сообщение из транспортного уровня об изменении состояния соединения. 
		/// </summary>
		/// <param name="con_state"></param>
		private void ConnStateMsg(ConnectedStateEvArg con_state)
		{
			if(this.connectedStateHandler != null)
				this.connectedStateHandler(con_state);
		}
		/// <summary>
		/// Сообщение из server-слоя, что на транспортном уровне произошла ошибка и нужно принять меры.
		/// </summary>
		/// <param name="sender">SocketDecorator</param>
		/// <param name="e">MessageErrorEventArgs</param>
		private void ErrorFromTrLevel(object sender, MessageErrorEventArgs e)
		{
			if(this.errorOfLevelHandler != null)
				this.errorOfLevelHandler(sender, e);
		}
		/// <summary>
		/// Информационный (связанный с существом задачи) пакет данных от Сервера или Клиента.
		/// Действия при получении инфопакета определяются бизнесс-логикой.
		/// </summary>
		/// <param name="pk"></param>
		private void OnPackFromSrv(IPacket pk)
		{
			if(this.packFromSrvHandler != null)
				this.packFromSrvHandler(pk);
		}
		//================================================================================================
		#region MyRegion

		/// <summary>
		/// Посылает из очереди входящих соединения информацию о принятых пакетах в парсер 
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="connection"></param>
        private void EnqueueToParser(object obj, ConnectionInfo connection)
        {
            IncomToParser(connection);
        }
		/// <summary>
		/// Метод, в котором происходит обработка пакетов пришедших из Сервера. 
		/// </summary>
		private void IncomToParser(ConnectionInfo conn)
		{
            // Drains the connection's queue until it is empty, parsing each chunk in arrival
            // order.
            byte[] packet;
            do
            {
                int pos = 0;
                packet = conn.DeQueueIncomPack();

                if (packet != null)
                {
                    // A tail left over from the previous chunk is joined onto the front of the new
                    // one, so a packet split across reads is parsed as a whole.
                    if (conn.incompl_pack.Len > 0)
                    {              
                        byte[] Sequence = conn.incompl_pack.AddHeadOfPacket(packet);
                        this.ExtractPacket(conn, Sequence, pos);
                    }
                    else
                        this.ExtractPacket(conn, packet, pos);
                }
                else
                {
                    // Runs only once the queue is empty, so the connection leaves taskList after
                    // its last chunk has been handled.
                    taskList.Remove(conn);
                }

            } while (packet != null);   
		}
		/// <summary>
		/// Метод Опознает и откручивает пакет
		/// </summary>
		/// <param name="conn">Подключение</param>
		/// <param name="data">Принятый массив для разбора</param>
        /// <param name="pos">Позиция начала</param>
        private void ExtractPacket(ConnectionInfo conn, byte[] data, int pos)
		{
			int posi = pos;
			try
			{
                // posi is advanced past the recognised header, so HandlingOfPack receives the
                // position where the packet body starts.
                IPacket pac = Packet.PacketIdentifyNew(data, ref posi);
                if (pac != null)
                {
                    this.HandlingOfPack(pac, conn, data, posi);
                }
			}
			catch (Exception exc)
			{
				throw exc;
			}
        }
        /// <summary>
        /// Первоначальная обработка пакетов. На этом этапе устанавливаются длинны пакета,
        /// выделяется пакет (кусок массива) из недоразобранного массива, удаляется из хвоста
        /// очереди этот пакет.
        /// </summary>
        /// <param name="pk"></param>
        /// <param name="conn"></param>
        /// <param name="bytes"></param>
        /// <param name="header_pos"></param>
        private void HandlingOfPack(IPacket pk, ConnectionInfo conn, byte[] bytes, int header_pos)
        {
            // -1 means the body could not be parsed, and that is turned into an exception instead
            // of being skipped.
            int total_size = pk.DisassemblePacket(bytes, header_pos);
            if (total_size != -1)
            {
                // bound is where the next packet starts. Example: header at 0 and total_size 40
                // give bound 40.
                int bound = total_size + header_pos;
                if (bound <= bytes.Length)
                {
                    pk.PacketSize = total_size;
                    this.PutStatDataToReposit(conn, pk);
                    // Parsing recurses only when more than 8 bytes remain after the packet. A
                    // shorter remainder, such as 5 bytes after bound 40 in a 45-byte buffer, is
                    // kept as an incomplete tail.
                    if ((bound + 8) < bytes.Length)
                        this.ExtractPacket(conn, bytes, bound);
                    else if (bound != bytes.Length)
                        conn.incompl_pack.PutBufIncompletePack(bytes, bound); 
                }
                else
                    conn.incompl_pack.PutBufIncompletePack(bytes, header_pos);
            }
            else
                throw new Exception("Ошибка обработки в DisassemblePacket");
        }
        /// <summary>
        /// Поддержание статистики входящего трафика
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="packet"></param>
        private void PutStatDataToReposit(ConnectionInfo sender, IPacket packet)
        {
            // Matched by simple type name, so a renamed packet class would silently stop being
            // counted.
            switch (packet.GetType().Name)
            {
                case "PacketAckExSr":
                    RepositOfStat.AddSizeOfIncomTraffic(((PacketAckExSr)packet).PacketSize);
                    break;
                case "PacketInfo":
                        this.HandlePacketInfo(packet);
                    break;
                case "PacketResult":
                    HandlePacketResult(packet);
                    break;
                case "PacketAnswCommand":
                    RepositOfStat.AddLettInfo("", "A1", 160, 1);
                    // The size comes from a freshly created packet, not from the one received.
                    RepositOfStat.AddSizeOfIncomTraffic(new PacketAnswCommand().PacketSize);
                    break;
            }

            // Subscribers get every packet, including types the switch does not count.
            this.OnPackFromSrv(packet);
        }

        private void HandlePacketInfo(IPacket packet)         
        {
            
            PacketInfo packetInfo = (packet as PacketInfo);
            if (packetInfo.lstNewBin != null)
            {
                Dictionary<string, int> dictOnlineLoginCount = new Dictionary<string, int>();
                
                // Counts packets per device login in one batch so each device gets one statistics
                // entry. Example: 3 packets from one login record 96 bytes and count 3.
                foreach (NewPacketFromTT pack in packetInfo.lstNewBin)
                {
                    if (dictOnlineLoginCount.ContainsKey(pack.LoginTT))
                        dictOnlineLoginCount[pack.LoginTT] = dictOnlineLoginCount[pack.LoginTT] + 1;
                    else
                        dictOnlineLoginCount.Add(pack.LoginTT, 1);
                }
                foreach (String login in dictOnlineLoginCount.Keys)
                    RepositOfStat.AddLettInfo(login, "Онлайн", dictOnlineLoginCount[login]*32, dictOnlineLoginCount[login]);
            }
            else
                RepositOfStat.AddLettInfo(packetInfo.LoginTT, "Онлайн", 32, 1);
            RepositOfStat.AddSizeOfIncomTraffic(packetInfo.PacketSize);
        }
        private static void HandlePacketResult(IPacket packet)
        {
            PacketResult packetRes = (packet as PacketResult);
            if (packetRes.res_query.Count > 0)
            {
                // The first four bytes of MessageID, read as ASCII, give the device id, the same
                // way StateQueryLastPackets matches replies.
                RepositOfStat.AddLettInfo(Encoding.ASCII.GetString(BitConverter.GetBytes(packetRes.MessageID)),
                                          "Дозапрос", packetRes.res_query.Count*32, packetRes.res_query.Count);
            }
            RepositOfStat.AddSizeOfIncomTraffic(packetRes.PacketSize);
        }
		#endregion MyRegion
	}
}
