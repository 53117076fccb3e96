namespace RALRIRO.SrvKernel.SrvCommand.Sending
{
	using TransitServisLib;
	using RALRIRO.Sockets.Connection;

	/// <summary>
	/// Данные для формирования BEGIN сообщения
	/// </summary>
	public class SendingInfo
	{
		/// <summary>
		/// Идентификатор команды
		/// </summary>
		public int CommandID;
		/// <summary>
		/// Идентификатор пакета(из Configes.PacketId)
		/// </summary>
		public int PacketID;
		/// <summary>
		/// Имя команды
		/// </summary>
		public string CommandName;
		/// <summary>
		/// Режим отправки
		/// </summary>
		public SendingType Mode;
		/// <summary>
		/// Статус исполнения команды
		/// </summary>
		public ExecutionStatus Status;
		/// <summary>
		/// Тело команды (данные для отправки АТС)
		/// </summary>
		public byte[] Body;
		/// <summary>
		/// Контекст подключения для асинхронного выполнения команды
		/// </summary>
		public ConnectionInfo ConnectionCtx;
	}
}
