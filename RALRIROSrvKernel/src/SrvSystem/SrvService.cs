/*
 * Windows service base class that drives a main controller by posting it CMD_START and CMD_STOP
 * messages. OnStart loads settings, opens the IPC channel and logs. When NeedErrorHandle is true
 * it starts a finder thread, whose HL_FOUND message later starts the controller; otherwise it
 * starts the controller directly. Replies arrive through the dispatcher in HandleMessage: STOPPED
 * signals the event that SendStopMessage waits on, and ERROR_OVERFLOW restarts the controller on a
 * pool thread. Subclasses must override CreateMainController, and also GetLogLevel when the finder
 * is used.
 */
namespace RALRIRO.SrvKernel.SrvSystem
{
	using System;
	using System.Threading;
	using System.Reflection;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.ServiceProcess;
	using System.Windows.Forms;
	using RALRIRO.SrvKernel.Logging;
	using RALRIRO.SrvKernel.SrvSystem.Hp;
	using RALRIRO.SrvKernel.ErrorHandling;
	using RALRIRO.SrvKernel.SrvSystem.Messages;
	using RemoteInteractionLib;

	public class SrvService : ServiceBase, IMsgDispatcher
	{
		private delegate DialogResult ShowMsgDelegate(String text, String caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options);



		// Additional time for SCMonitor (Система упр. Службами)
		const Int32 ADDITIONAL_TIME = 180000;		// 3 min

		// Ошибка Win32:
		const Int32 ERROR_SERVICE_SPECIFIC_ERROR = 1066;

		// Сообщения для лога
		const String START_MESSAGE = "\r\n *** Служба {0}({1}) запускается *** \r\n";
		const String STOP_MESSAGE = "\r\n *** Служба {0}({1}) остановлена *** \r\n";
		const String SRV_RUNNING_MESSAGE = "\r\n ---------------------\r\n Сервер запускается... \r\n ---------------------\r\n";
		const String SRV_RUN_MESSAGE = "\r\n\r\n Сервер успешно стартовал \r\n";
		const String SRV_STOPPING_MESSAGE = "\r\n\r\n Сервер останавливается...\r\n";
		const String SRV_STOPPED_MESSAGE = "\r\n ---------------------\r\n Сервер остановлен \r\n ---------------------\r\n";

		protected string RealServiceName
		{
			// Falls back to ServiceBase.ServiceName when the settings name is null or empty.
			// Because LoadSettings runs before OpenIpcChannel, the channel is opened under the
			// loaded name.
			get { return string.IsNullOrEmpty(SrvSettings.ServiceName) ? ServiceName : SrvSettings.ServiceName; }
		}

		
		// События:
		private volatile EventWaitHandle waitControllerStopEvent;

		// Обработчик сообщений:
		protected IMsgDispatcher iMsgDispatcher;
		// Контроллер:
		protected IMainController mainController;



		public SrvService()
		{		
			InitializeComponent();
			// The dispatcher is named after the runtime type, so a subclass's name is used. Its
			// messages come back through EventHandleMessage into OnHandleMessage.
			MsgDispatcher dispatcher = new MsgDispatcher(this.GetType().Name);
			dispatcher.EventHandleMessage += new HandleMessageDelegate(this.OnHandleMessage);
			iMsgDispatcher = dispatcher;

			// The event is created unsignalled, so SendStopMessage blocks until
			// HandleControllerStopped calls Set or the timeout expires. Being an AutoResetEvent,
			// one Set releases one wait. The same object also serves as the lock in
			// RestartAfterOverflow.
			waitControllerStopEvent = new AutoResetEvent(false);
		}



		/// <summary>
		/// Обработчик сообщения MessageDispatcher-а
		/// </summary>
		private void OnHandleMessage(MessageSpec message)
		{
			this.HandleMessage(message);
		}
		/// <summary>
		/// Обработка сообщений от диспетчера сообщений
		/// </summary>
		/// <param name="message">Сообщениe</param>
		protected virtual void HandleMessage(MessageSpec message)
		{
			switch (message.msgType)
			{
				case MessageType.STARTED:
					HandleControllerStarted();
					break;

				case MessageType.STOPPED:
					HandleControllerStopped();
					break;
				
				case MessageType.ERROR_OVERFLOW:
					// Если счетчик ошибок переполнился, перезапускаем контроллер
					// Off the dispatcher thread, because the controller's STOPPED comes through it
					ThreadPool.QueueUserWorkItem(RestartAfterOverflow);
					break;

				case MessageType.HL_FOUND:
					HandleHL();
					break;

				// CMD_STOP is deliberately ignored here.
				case MessageType.CMD_STOP:
					break;

				default:
					break;
			}
		}

		public bool Post(MessageSpec message)
		{
			bool res = iMsgDispatcher.Post(message);
			// Every Post through this service, including StopMessageThread, blocks the caller for
			// 50 ms after queuing.
			Thread.Sleep(50);
			return res;
		}
		
		// Завершить поток диспетчера сообщений
		private void StopMessageThread()
		{
			MessageSpec message = new MessageSpec();
			message.msgType = MessageType.STOP_EXECUTING_THREAD;
			Post(message);
		}

		protected virtual bool NeedErrorHandle()
		{
			return true;
		}

		protected virtual int GetLogLevel()
		{
			// StartHlThread calls this, so a subclass that keeps NeedErrorHandle returning true
			// must override it.
			throw new Exception(String.Format(AppError.NOT_IMPLEMENTED, "GetLogLevel", "SrvService"));
		}

		#region Алгоритм поиска DC
		private IHLFinder нlFinder;
		private Thread нlFinderThread;

		/// <summary>
		/// Runs the finder's Inspect on a dedicated named thread. HandleHL, reached on HL_FOUND,
		/// stops that thread and starts the controller.
		/// </summary>
		void StartHlThread()
		{
			нlFinder = new HLFinder(this.GetLogLevel(), this);
			нlFinderThread = new Thread(new ThreadStart(нlFinder.Inspect));
			нlFinderThread.Name = "HlThread";
			нlFinderThread.Start();
		}

		void HandleHL()
		{
			DisposeHlObjects();
			StartMainController();
		}

		void DisposeHlObjects()
		{
			// Stop followed by Join blocks until Inspect returns. Both fields are then cleared, so
			// a later call from InnerStop does nothing.
			if (нlFinder != null && нlFinderThread != null)
			{
				нlFinder.Stop();
				нlFinderThread.Join();
			}
			нlFinder = null;
			нlFinderThread = null;
		}
		#endregion

		#region IPC channels (remoting)
		protected virtual void OpenIpcChannel()
		{
			ChanelInteraction.OpenServerChanel(RealServiceName);
		}

		protected virtual void CloseIpcChannel()
		{
			ChanelInteraction.CloseServerChanel(RealServiceName);
		}
		#endregion

		#region OnStart
		/// <summary>
		/// Код, исполняемый при запуске сервиса
		/// </summary>
		/// <param name="args">
		/// Аргументы командной строки
		/// </param>
		protected override void OnStart(string[] args)
		{
			// Не дадим SCMointor-у "прибить" нашу Службу 
			// раньше, чем запустится все:
			try { RequestAdditionalTime(ADDITIONAL_TIME); } catch (NotImplementedException) { } // Mono does not implement it

			// Subscribed before setup, so exceptions on other threads from this point on are
			// reported through ShowException.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
			try
			{
				RepositOfStat.ConnectionCount = 0;
				LoadSettings();
				OpenIpcChannel();
				Logger.Write(GetStartMessage());
				Logger.Write(Assembly.GetCallingAssembly().FullName);

			}
			catch (Exception e)
			{
				// On a setup failure, OnStop runs the cleanup and the exception is rethrown, so
				// the service fails to start.
				ShowException(String.Format("{0} \r\n {1}", e.Message, e.StackTrace), true);
				OnStop();
				throw e;
			}

			// With the default true, controller creation is deferred until the finder posts
			// HL_FOUND.
			if (NeedErrorHandle())
			{
				StartHlThread();
			}
			else
			{
				StartMainController();
			}

			base.OnStart(args);
		}

		void StartMainController()
		{
			try
			{
				// Also reached from HandleHL on the dispatcher thread. There the rethrow
				// propagates out of HandleHL.
				mainController = CreateMainController();

				Logger.Write(GetRunningMessage());
				SendStartMessage();
			}
			catch (Exception e)
			{
				ShowException(String.Format("{0} \r\n {1}", e.Message, e.StackTrace), true);
				OnStop();
				throw e;
			}
		}

		protected virtual void LoadSettings()
		{
			SrvSettings.LoadSettings();
		}

		protected virtual IMainController CreateMainController()
		{
			throw new Exception(String.Format(AppError.NOT_IMPLEMENTED, "CreateMainController", "SrvService"));
		}
		#endregion

		#region OnStop
		/// <summary>
		/// Код, исполняемый при остановке сервиса
		/// </summary>
		protected override void OnStop()
		{
			// Не позволим SCMonitor-у "прибить" нашу
			// Службу раньше, чем мы все завершим:
			try { RequestAdditionalTime(ADDITIONAL_TIME); } catch (NotImplementedException) { } // Mono does not implement it

			// The controller and dispatcher are stopped before base.OnStop and before the IPC
			// channel is closed.
			InnerStop();
			base.OnStop();
			CloseIpcChannel();

			FinallOperations();
		}

		private void FinallOperations()
		{
			GC.Collect();
			Logger.Write(GetStopMessage());
		}
		private void InnerStop()
		{
			try
			{
				DisposeHlObjects();
				StopServer();
				StopMessageThread();

				// Closed only after SendStopMessage has finished waiting on it.
				this.waitControllerStopEvent.Close();
			}
			catch (Exception e)
			{
				ShowException(e.Message, true);
			}
		}

		/// <summary>
		/// Обработка выключения системы
		/// </summary>
		protected override void OnShutdown()
		{
			// Unlike OnStop, this path neither requests extra time nor closes the IPC channel.
			if (mainController != null) Logger.Write(" OS SHUTDOWN (Событие завершения работы операционной системы)");
			InnerStop();
			FinallOperations();
			base.OnShutdown();
		}

		/// <summary>
		/// Остановка контроллера
		/// </summary>
		private void StopServer()
		{
			// mainController is null when it was never created or was already stopped, so no
			// CMD_STOP is posted and no wait happens.
			if (mainController != null)
				SendStopMessage();
		}
		#endregion

		#region Artificial handlers
		private void UnhandledExceptionHandler(object Sender, UnhandledExceptionEventArgs ExArgs)
		{
			ShowException(
				String.Format("Исключительная ситуация: {0} \r\n {1}",
				((Exception)ExArgs.ExceptionObject).Message, ((Exception)ExArgs.ExceptionObject).StackTrace), true);
		}
		#endregion

		#region Alert methods
		private void ShowException(string message)
		{
			ShowException(message, false);
		}

		private void ShowException(String message, Boolean asyncMode)
		{
			String messageToShow = String.Format("Критическая ошибка! {0}", message);

			// 1066 makes the service control manager report a service-specific error when the
			// service ends.
			ExitCode = ERROR_SERVICE_SPECIFIC_ERROR;
			EventLog.WriteEntry(messageToShow, EventLogEntryType.Error);

			ErrorHandler.Handle(new ApplicationException(message));

			if (asyncMode)
			{
				// The message box is shown through delegate BeginInvoke on a pool thread, so the
				// caller does not block on the dialog.
				new ShowMsgDelegate(MessageBox.Show).BeginInvoke(
					messageToShow, "Служба " + ServiceName, MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification, null, null);
			}
			else
			{
				MessageBox.Show(
					messageToShow, "Служба " + ServiceName, MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
			}
		}
		#endregion

		#region Auxillary methods
		protected virtual void SendStartMessage()
		{
			MessageSpec messageSpec = new MessageSpec();
			messageSpec.msgType = MessageType.CMD_START;
			((IMsgDispatcher)mainController).Post(messageSpec);
		}

		protected virtual void SendStopMessage()
		{
			Logger.Write(GetStoppingMessage());
			MessageSpec messageSpec = new MessageSpec();
			messageSpec.msgType = MessageType.CMD_STOP;

			((IMsgDispatcher)mainController).Post(messageSpec);

			// Ждем завершения работы контроллера, если этого не произойдет за 170 сек. 
			// (В SCMonitor-е указан тайм-аут в 180 сек.)
			this.waitControllerStopEvent.WaitOne(170000, false);

			// Cleared after the wait whether or not STOPPED arrived within the timeout.
			mainController = null;
			Logger.Write(this.GetStoppedMessage());
		}
		#endregion

		#region Commands handlers
		protected virtual void HandleControllerStarted()
		{
			Logger.Write(this.GetRunMessage());
		}
		protected virtual void HandleControllerStopped()
		{
			this.waitControllerStopEvent.Set();
		}

		// One restart at a time; its errors are handled as on the dispatcher thread.
		private void RestartAfterOverflow(object state)
		{
			// Locking on the event object lets only one overflow restart run at a time. Exceptions
			// go to ErrorHandler instead of escaping the pool thread.
			lock (waitControllerStopEvent)
			{
				try
				{
					HandleOverflowExceptionCount();
				}
				catch (Exception e)
				{
					ErrorHandler.Handle(e);
				}
			}
		}

		/// <summary>
		/// Перезапуск виххронизатора по переполнению счетчика
		/// </summary>
		private void HandleOverflowExceptionCount()
		{

			// A controller still in Start is reported as failed and the whole service is stopped.
			// One in Operate is stopped and replaced. Any other state is left alone. A null
			// mainController throws here, and RestartAfterOverflow catches it.
			if (mainController.State == ServiceState.Start)
			{
				mainController.HandleException(new ApplicationException(AppError.MAINCTRL_START_FAILURE));
				this.Stop();
				return;
			}

			if (mainController.State == ServiceState.Operate)
			{
				// Глушим текущий контроллер:
				try
				{
					// This waits up to the stop timeout for STOPPED. Running on a pool thread lets
					// the dispatcher deliver that message meanwhile. Any error is swallowed so the
					// restart still goes ahead.
					this.SendStopMessage();
				}
				catch {; }

				// Произведем принудительную "уборку" :)
				GC.Collect();

				try
				{
					// И запускаем новый:
					mainController = this.CreateMainController();
					this.SendStartMessage();
				}
				catch (Exception ex)
				{
					ShowException(ex.Message, true);
					this.Stop();
				}
			}
		}
		#endregion

		#region Messages
		protected virtual string GetStartMessage()
		{
			// {0} is the ServiceBase name and {1} the name from settings.
			return String.Format(START_MESSAGE, ServiceName, SrvSettings.ServiceName);
		}
		protected virtual string GetStopMessage()
		{
			return String.Format(STOP_MESSAGE, ServiceName, SrvSettings.ServiceName);
		}
		protected virtual string GetRunningMessage()
		{
			return SRV_RUNNING_MESSAGE;
		}
		protected virtual string GetRunMessage()
		{
			return SRV_RUN_MESSAGE;
		}
		protected virtual string GetStoppingMessage()
		{
			return SRV_STOPPING_MESSAGE;
		}
		protected virtual string GetStoppedMessage()
		{
			return SRV_STOPPED_MESSAGE;
		}
		#endregion


		#region Component designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CanShutdown = true;
		}
		#endregion
	}
}
