using System;

using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.Protocol.Online;

namespace RALRIRO.TDataMngrLib.State
{
    /// <summary>
    /// Состояние "Отправка команд телетрекам": новые исходящие сообщения из базы данных кодируются
    /// в A1, сохраняются как отправленные и уходят через сервер; ответы телетреков сохраняет MsgHandler.
    /// </summary>
    internal class StateSendCommands : AbstractCtrlState
    {
        //ссылка на обеспечивающий менеджер данных
        private DataManager dataManager;
        //обработчик сообщений A1
        private MsgHandler msgHandler;
        //номер пакета, который подтвердил сервер
        private volatile int ackedPacketID = -1;

        public StateSendCommands(IMsgDispatcher iMsgDispatcher, ITCommunicator communicator, DataManager dataManager, MsgHandler msgHandler)
            : base(iMsgDispatcher, communicator)
        {
            this.dataManager = dataManager;
            this.msgHandler = msgHandler;
        }

        protected override TControllerState GetStateName()
        {
            return TControllerState.SendCommands;
        }

        protected override void InnerRun()
        {
            int count = dataManager.GetNewMessageCount();
            if (count == 0) return;
            Logger.Write(string.Format("Новых сообщений для телетреков: {0}", count));
            //цикл по телетрекам, которым есть сообщения
            foreach (int mobitelId in dataManager.GetMobitelsInNewMessages())
            {
                string devIdShort;
                if (!dataManager.TryGetDevIdShort(mobitelId, out devIdShort)) continue;

                foreach (OutgoingMsg msg in msgHandler.GetOutgoingA1Messages(mobitelId, devIdShort))
                {
                    if (shouldStop) return;
                    if (dataManager.SaveOutMessage(msg.MessageId, msg.Message.Message) != ExecutionStatus.OK) continue;

                    ackedPacketID = -1;
                    communicator.SendCommand(devIdShort, msg.MessageId, msg.Message.Source);
                    //ждем подтверждения сервера; оно может прийти раньше, чем SendCommand
                    //запомнит номер отправленного пакета
                    int sentPacketID = communicator.LastSentCommand.PacketID;
                    DateTime deadline = DateTime.Now.AddMilliseconds(TSettings.SrvAnswerTimeout);
                    while (ackedPacketID != sentPacketID && !shouldStop
                           && waitEvent.WaitOne(Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds), false)) { }
                    if (ackedPacketID != sentPacketID)
                    {
                        WriteTimeoutError();
                        return;
                    }
                    dataManager.FixRepeatedMessages(mobitelId, (int)msg.Message.CommandID, msg.Message.MessageID);
                }
            }
        }

        public override void HandleCommand(object parameters)
        {
            HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            PacketAckExSr ack = param.Packet as PacketAckExSr;
            PacketAnswCommand answer = param.Packet as PacketAnswCommand;

            if (ack != null)
            {
                ackedPacketID = ack.MessageID_In;
                waitEvent.Set();
            }
            else if (answer != null)
            {
                msgHandler.HandleIncomingMessage(answer.ComText, answer.Answer_code, answer.ID_CommandCl);
            }
            else
            {
                WriteErrorCommand(param.Packet.GetType().Name);
            }
        }
    }
}
