using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.Communication
{
    /// <summary>
    /// Base of a transport to a remote peer: Start creates the transport object and then starts
    /// it, Stop and Send are passed to the subclass; the subclass also supplies the packet counters.
    /// </summary>
    public abstract class BaseCommunicator : ICommunicator
    {
        //обработчик команд контроллера
        protected HandleCommandDelegate mCtrlCommandHandler;
        //счетчики пакетов
        protected BasePacketStatistics statistics;

        protected BaseCommunicator(HandleCommandDelegate mCtrlCommandHandler)
        {
            this.mCtrlCommandHandler = mCtrlCommandHandler;
            statistics = CreatePacketStatistics();
        }

        public void Start()
        {
            CreateTransportLevelObject();
            InnerStart();
        }

        public void Stop()
        {
            InnerStop();
        }

        public void Send(SendingInfo response)
        {
            InnerSend(response);
        }

        protected abstract BasePacketStatistics CreatePacketStatistics();

        protected abstract void CreateTransportLevelObject();

        protected abstract void InnerStart();

        protected abstract void InnerStop();

        protected abstract void InnerSend(SendingInfo response);

        protected void WriteInfo(string symbol, string msg)
        {
            Logger.Write(symbol, msg);
        }
    }
}
