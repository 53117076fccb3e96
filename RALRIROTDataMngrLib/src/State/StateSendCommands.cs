/*
 * Sends the outgoing tracker messages waiting in the database to the server, one frame at a time,
 * and waits for the server to acknowledge each frame. InnerRun goes through the trackers that have
 * new messages and gets their A1-encoded messages from MsgHandler. It saves each message's text as
 * sent, then passes its frames to SendCommand. SendCommand blocks on waitEvent until
 * HandleCommand, which receives the server's packets, stores the acknowledged packet number in the
 * shared volatile ackedPacketID and sets the event. A missing acknowledgement or a stop request
 * ends the whole run.
 */
using System;
using System.Collections.Generic;

using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.Protocol.Online;
using RALRIRO.Protocol.A1.Entity;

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
            // With no new messages the run does nothing.
            if (count == 0) return;
            Logger.Write(string.Format("Новых сообщений для телетреков: {0}", count));
            //цикл по телетрекам, которым есть сообщения
            foreach (int mobitelId in dataManager.GetMobitelsInNewMessages())
            {
                string devIdShort;
                // Trackers without a short id get no messages this run.
                if (!dataManager.TryGetDevIdShort(mobitelId, out devIdShort)) continue;

                foreach (OutgoingMsg msg in msgHandler.GetOutgoingA1Messages(mobitelId, devIdShort))
                {
                    // Checked between messages, so a stop leaves the remaining messages unsent.
                    if (shouldStop) return;
                    //конфигурация зон закодирована в несколько пакетов, которые хранит она сама
                    ZoneConfig zones = msg.Message as ZoneConfig;
                    // A ZoneConfig is sent as all of its own frames; any other message is sent as
                    // the single frame in its Source.
                    List<byte[]> frames = zones != null ? zones.Source : new List<byte[]> { msg.Message.Source };
                    string text = zones != null ? string.Concat(zones.Message) : msg.Message.Message;
                    // The message is saved as sent before anything goes out; if saving fails,
                    // nothing is sent for it.
                    if (dataManager.SaveOutMessage(msg.MessageId, text) != ExecutionStatus.OK) continue;

                    foreach (byte[] frame in frames)
                        if (!SendCommand(devIdShort, msg.MessageId, frame)) return;
                    dataManager.FixRepeatedMessages(mobitelId, (int)msg.Message.CommandID, msg.Message.MessageID);
                }
            }
        }

        /// <summary>
        /// Отправляет пакет команды и ждет подтверждения сервера; оно может прийти раньше, чем
        /// SendCommand запомнит номер отправленного пакета.
        /// </summary>
        private bool SendCommand(string devIdShort, int messageId, byte[] frame)
        {
            // The reset comes before the send, so an acknowledgement that arrives before PacketID
            // is read below is still counted.
            ackedPacketID = -1;
            communicator.SendCommand(devIdShort, messageId, frame);
            int sentPacketID = communicator.LastSentCommand.PacketID;
            DateTime deadline = DateTime.Now.AddMilliseconds(TSettings.SrvAnswerTimeout);
            // The loop ends on a match, on a stop, or when WaitOne times out. An acknowledgement
            // for another packet only waits again for the time left: with a 30000 ms timeout and a
            // wrong acknowledgement at 10000 ms, it waits about 20000 ms more. Math.Max turns a
            // passed deadline into a zero wait.
            while (ackedPacketID != sentPacketID && !shouldStop
                   && waitEvent.WaitOne(Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds), false)) { }
            if (ackedPacketID == sentPacketID) return true;
            WriteTimeoutError();
            return false;
        }

        public override void HandleCommand(object parameters)
        {
            HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            PacketAckExSr ack = param.Packet as PacketAckExSr;
            PacketAnswCommand answer = param.Packet as PacketAnswCommand;

            if (ack != null)
            {
                // MessageID_In is compared with the PacketID of the frame that SendCommand sent.
                ackedPacketID = ack.MessageID_In;
                waitEvent.Set();
            }
            else if (answer != null)
            {
                msgHandler.HandleIncomingMessage(answer.ComText, answer.Answer_code, answer.ID_CommandCl);
            }
            else
            {
                // Packets of any other type are logged as errors by their type name.
                WriteErrorCommand(param.Packet.GetType().Name);
            }
        }
    }
}
