/*
 * Runs the authentication step of the controller. InnerRun sends the login and password through
 * the communicator and blocks on waitEvent for up to TSettings.SrvAnswerTimeout. HandleCommand
 * runs when a reply arrives and sets waitEvent: a PacketAckExSr fills the response code, message
 * id and last packet id and marks the step as passed, and any other packet type is logged.
 * PostDoneMessage then reports the passed flag and LastPacketID in an AuthenticationResult.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvSystem.Messages;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.TDataMngrLib.Communication;
using RALRIRO.Protocol.Online;

namespace RALRIRO.TDataMngrLib.State
{
	/// <summary>
	/// Состояние "Аутентификация"
    /// </summary>
	internal class StateAuthentication : AbstractCtrlState
	{
	    //идентификатор последнего полученного сервером пакета
        private long lastPacketID;

		private const string AUTH_PROC_OK = "Аутентификация завершена. Номер последнего пакета на сервере {0}";

        /// <summary>
        /// Volatile because HandleCommand writes it and InnerRun reads it after the wait.
        /// </summary>
        private volatile bool passed;

        /// <summary>
        /// Interlocked keeps the 64-bit reads and writes whole, even in a 32-bit process.
        /// </summary>
        private long LastPacketID
        {
            get { return Interlocked.Read(ref lastPacketID); }
            set { Interlocked.Exchange(ref lastPacketID, value); }
        }
        
        public StateAuthentication(IMsgDispatcher iMsgDispatcher, ITCommunicator iCommunicator)
            : base(iMsgDispatcher, iCommunicator) { }

		protected override TControllerState GetStateName()
		{
			return TControllerState.Authentication;
		}
		public override void HandleCommand(object parameters)
		{
		    HandleCmdParamObject param = (HandleCmdParamObject)parameters;
            // Set for any reply, so a packet of the wrong type still ends the timeout case, but
            // passed stays false.
            answerReceived = true;
            if (param.Packet.GetType().Name == typeof(PacketAckExSr).Name)
            {
                PacketAckExSr packet = (PacketAckExSr)param.Packet;
                srvResponseCode = packet.ConState;
                srvMessageID = packet.MessageID;
                LastPacketID = packet .IDLastPack;
                passed = true;
            }
            else
            {
                WriteErrorCommand(param.Packet.GetType().Name);
            }
            // The null check guards against a reply arriving when no wait handle has been created.
            if (waitEvent != null)
            {
                waitEvent.Set();
            }
		}

        protected override void InnerRun()
        {
            Logger.Write("Начат процесс аутентификации...");
            // Cleared on each run so a success from an earlier run is not reported again.
            passed = false;
            if (!shouldStop)
            {
                // Reset before sending, so a reply that arrives during the wait is the only thing
                // that can set it.
                answerReceived = false;
                communicator.SendAuthentication(TSettings.User, TSettings.Password);
                // Returns when HandleCommand sets the event or the timeout expires; a timeout
                // leaves answerReceived false and logs a timeout error.
                waitEvent.WaitOne(TSettings.SrvAnswerTimeout, false);
                if (!answerReceived)
                {
                    WriteTimeoutError();
                }
            }
            if (passed)
            {
                Logger.Write(string.Format(AUTH_PROC_OK, LastPacketID));
            }
            else
            {
                ErrorHandler.Handle(new ApplicationException("TDM_3. Аутентификация не пройдена"));
            }
        }

        protected override void PostDoneMessage()
        {
            AuthenticationResult notification = new AuthenticationResult();
            notification.IsAuthenticationPassed = passed;
            // Sent even when authentication failed; then it holds the last value stored, which is
            // 0 if no acknowledgement ever came.
            notification.LastPacketID = LastPacketID;

            PostDoneMessage(notification);
        }
	}
}
