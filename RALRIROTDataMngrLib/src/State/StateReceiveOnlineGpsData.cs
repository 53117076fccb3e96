/*
 * The state only waits for SrvAnswerTimeout, or until Stop. Meanwhile HandleCommand, called on
 * another thread, stores each PacketInfo and acknowledges it, passes each PacketAnswCommand to
 * msgHandler, and logs any other packet as unexpected. HandleCommand never sets waitEvent, so
 * arriving data does not end the state early.
 */
using System;
using System.Collections.Generic;

using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.A1Handler;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.TDataMngrLib.TSrvCommand;
using RALRIRO.Protocol.Online;
using TransitServisLib;

namespace RALRIRO.TDataMngrLib.State
{
    /// <summary>
    /// Состояние "Прием данных GPS online": в течение времени ожидания ответа сервера принимает
    /// присланные сервером данные online, сохраняет их и подтверждает; ответы телетреков на
    /// команды передаются MsgHandler.
    /// </summary>
    internal class StateReceiveOnlineGpsData : AbstractCtrlState
    {
        //ссылка на обеспечивающий менеджер данных
        private DataManager dataManager;
        //обработчик сообщений A1
        private MsgHandler msgHandler;

        public StateReceiveOnlineGpsData(IMsgDispatcher iMsgDispatcher, ITCommunicator communicator, DataManager dataManager, MsgHandler msgHandler)
            : base(iMsgDispatcher, communicator)
        {
            this.dataManager = dataManager;
            this.msgHandler = msgHandler;
        }

        protected override TControllerState GetStateName()
        {
            return TControllerState.ReceiveOnlineGpsData;
        }

        protected override void InnerRun()
        {
            //пакеты принимаются в HandleCommand; раньше срока состояние завершает только Stop
            waitEvent.WaitOne(TSettings.SrvAnswerTimeout, false);
        }

        public override void HandleCommand(object parameters)
        {
            HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            PacketInfo info = param.Packet as PacketInfo;
            PacketAnswCommand answer = param.Packet as PacketAnswCommand;

            if (info != null)
            {
                List<NewPacketFromTT> packets = info.lstNewBin;
                // A packet with a single record has no lstNewBin; wrapping its fields in a
                // one-element list lets both shapes go through the same insert command.
                if (packets == null)
                {
                    //пакет с одной записью
                    NewPacketFromTT packet = new NewPacketFromTT();
                    packet.LoginTT = info.LoginTT;
                    packet.Packet = info.Packet;
                    packet.ID_packet = info.ID_Packet;
                    packets = new List<NewPacketFromTT>();
                    packets.Add(packet);
                }
                // The insert runs on the calling thread, so the acknowledgement below is sent only
                // after it finishes.
                SendingInfo result = new InsertSetDataGpsCommand(dataManager, param.ConnectionCtx, packets).Execute();
                // The acknowledgement carries the packet's MessageID, with code 0 when the insert
                // returned OK and 1 for any other status.
                communicator.SendAckExtendCl(result.Status == ExecutionStatus.OK ? 0 : 1, info.MessageID);
            }
            else if (answer != null)
            {
                // The command answer is handed on unchanged: its text, answer code and command id.
                msgHandler.HandleIncomingMessage(answer.ComText, answer.Answer_code, answer.ID_CommandCl);
            }
            else
            {
                WriteErrorCommand(param.Packet.GetType().Name);
            }
        }
    }
}
