namespace RALRIRO.SrvKernel.SrvSystem.Hp
{
    using System;
    using System.Threading;
    using RALRIRO.HLibrary;
    using RALRIRO.SrvKernel.Logging;
    using RALRIRO.SrvKernel.SrvSystem.Messages;

    /// <summary>
    /// Поиск аппаратного ключа: пробует ключ через CHp, пока он не найден (тогда посылает
    /// владельцу HL_FOUND) или пока не вызван Stop; каждая неудача пишется в лог.
    /// </summary>
    internal class HLFinder : IHLFinder
    {
        /// <summary>
        /// Pause between two tries, in milliseconds.
        /// </summary>
        private const int RETRY_INTERVAL = 30000;

        private readonly int logLevel;

        private readonly IMsgDispatcher owner;

        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        public HLFinder(int logLevel, IMsgDispatcher owner)
        {
            this.logLevel = logLevel;
            this.owner = owner;
        }

        public void Inspect()
        {
            do
            {
                try
                {
                    new CHp(logLevel);
                }
                catch (Exception ex)
                {
                    Logger.Write(String.Format("Ключ не найден: {0}", ex.Message));
                    continue;
                }

                MessageSpec message = new MessageSpec();
                message.msgType = MessageType.HL_FOUND;
                owner.Post(message);
                return;
            }
            while (!stopEvent.WaitOne(RETRY_INTERVAL));
        }

        public void Stop()
        {
            stopEvent.Set();
        }
    }
}
