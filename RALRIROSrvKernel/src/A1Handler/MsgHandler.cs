/*
 * Handles A1 protocol traffic with trackers in both directions, and one BaseDataManager is the
 * only shared state. Incoming replies go through HandleIncomingMessage. It records delivery of the
 * server's earlier message, decodes the bytes, resolves the tracker id from its short id and
 * passes the command to InnerHandling. InnerHandling logs the command, stores it in Messages and
 * picks the matching data manager save call by CommandID. Outgoing work goes through
 * GetOutgoingA1Messages, which reads pending messages for one tracker and builds each with a Fill
 * helper that sets header fields, loads any payload and encodes it. Exceptions go to ErrorHandler,
 * and on the outgoing side the failed message is also marked through SetMessageErrorCfg while the
 * loop carries on.
 */
using System;
using System.Collections.Generic;
using RALRIRO.Protocol.A1;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.SrvKernel.DataManagement;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.A1Handler
{
    public class MsgHandler
    {
        /// <summary>
        /// Storage and lookup service for both directions; it is assigned once in the constructor
        /// and is protected so derived handlers reach the same instance.
        /// </summary>
        protected BaseDataManager dataManager;

        /// <summary>
        /// The manager is stored without a null check, so a null argument only shows up as a
        /// NullReferenceException on first use. HandleIncomingMessage catches that exception.
        /// GetOutgoingA1Messages does not, because it calls GetNewMessages outside its per-message
        /// try.
        /// </summary>
        public MsgHandler(BaseDataManager dataManager)
        {
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Processes one reply to a message the server sent earlier: sentMessageId names that
        /// earlier message and answerCode says whether the tracker reported an error. Any exception
        /// raised in the body, whether from decoding, casting, lookup or storage, is caught and
        /// passed to ErrorHandler instead of reaching the caller.
        /// </summary>
        public void HandleIncomingMessage(byte[] message, int answerCode, int sentMessageId)
        {
            try
            {
                if (answerCode == 1) // Answer on message error.
                {
                    // An error answer only updates the state of the earlier message; any bytes in
                    // message are ignored and nothing reaches InnerHandling.
                    dataManager.SetErrorMessageIsDelivered(sentMessageId);
                    return;
                }

                // Delivery is recorded before decoding, so a payload that later fails to decode or
                // comes from an unknown tracker still leaves the earlier message marked delivered.
                // If recording fails, the payload is dropped unread.
                if (dataManager.SetMessageIsDelivered(sentMessageId) != ReturnCode.Success)
                {
                    return;
                }

                // A null or empty payload is a bare acknowledgement: delivery has already been
                // recorded and there is nothing to decode.
                if ((message == null) || (message.Length == 0))
                {
                    return;
                }

                // The decoder returns the base type, and the casts in InnerHandling assume its
                // runtime type matches CommandID; a mismatch throws InvalidCastException into the
                // catch below.
                CommonDescription command = Decoder.DecodeMessage(message);

                // The -1 is only an initial value for the out parameter; when the lookup returns
                // false the method throws before InnerHandling is reached.
                int mobitelID = -1;
                // A short id with no registered tracker stops processing with an error, so nothing
                // from that payload is written to Messages, although delivery was already recorded
                // above.
                if (!dataManager.IsMobitelExists(command.ShortID, out mobitelID))
                {
                    throw new ApplicationException(string.Format(
                        "{0}. Телетрек с коротким идентификатором {1} не зарегистрирован в базе данных.",
                        "Srv_171", command.ShortID));
                }

                InnerHandling(command, mobitelID);
            }
            catch (Exception exc)
            {
                // Every failure in the body ends here; this method does not retry or keep the
                // incoming bytes anywhere else.
                ErrorHandler.Handle(exc);
            }
        }

        #region Non-public members

        /// <summary>
        /// Format for the receipt log line: {0} is the command id and {1} is the decoded command's
        /// debug text.
        /// </summary>
        private const String SERVICE_MSG = "A1. Принято для обработки сообщение {0}. {1}";

        /// <summary>
        /// Logs, stores and dispatches one decoded command whose tracker id is already resolved.
        /// Exceptions it throws are left for HandleIncomingMessage to catch, and it is protected so
        /// derived handlers can reuse it.
        /// </summary>
        protected void InnerHandling(CommonDescription command, Int32 mobitelID)
        {
            // The log line is written before the QueryAnswerError check, so a command that is not
            // stored is still logged.
            Logger.Write(string.Format(SERVICE_MSG, command.CommandID, command.GetDebugInfo()));

            // An error answer to a query is logged but returns before the Messages insert, so it
            // leaves no row.
            if (command.CommandID == CommandDescriptor.QueryAnswerError)
            {
                return;
            }

            // The resolved id is set on the command before any save, because several save calls
            // below take the whole command object.
            command.MobitelID = mobitelID;
            Int32 messageId;
            // Сохраняем информацию о сообщении в таблице Messages.
            if (dataManager.SaveInMessages(command.Message, (int)command.CommandID, mobitelID, command.MessageID,
                out messageId) != ReturnCode.Success)
            {
                // If the Messages insert does not succeed, no config detail is saved, since every
                // detail save below except the zone one takes the messageId it returns.
                return;
            }

            // Each answer and its error variant share one branch and decode to the same entity
            // type, so one cast and one save call serve both. messageId ties each saved config to
            // the Messages row just written.
            switch (command.CommandID)
            {
                case CommandDescriptor.SetSmsNumbersAnswer:
                case CommandDescriptor.SetSmsNumbersAnswerError:
                {
                    SmsAddrConfig _com = (SmsAddrConfig)command;
                    dataManager.SaveConfigSms(messageId, _com);
                    break;
                }
                case CommandDescriptor.SetCallingNumbersAnswer:
                case CommandDescriptor.SetCallingNumbersAnswerError:
                {
                    PhoneNumberConfig _com = (PhoneNumberConfig)command;
                    dataManager.SaveConfigPhoneNumbers(messageId, _com);
                    break;
                }
                case CommandDescriptor.SetEventsNumbersAnswer:
                case CommandDescriptor.SetEventsNumbersAnswerError:
                {
                    EventConfig _com = (EventConfig)command;
                    dataManager.SaveConfigEvents(messageId, _com);
                    break;
                }
                case CommandDescriptor.SetUniquesAnswer:
                case CommandDescriptor.SetUniquesAnswerError:
                {
                    UniqueConfig _com = (UniqueConfig)command;
                    // Unlike the other config branches, this one passes only the password and the
                    // tracker id, not the whole command.
                    dataManager.SaveConfigUnique(messageId, mobitelID, _com.Password);
                    break;
                }
                case CommandDescriptor.SetPredefinedIdsAnswer:
                case CommandDescriptor.SetPredefinedIdsAnswerError:
                {
                    IdConfig _com = (IdConfig)command;
                    dataManager.SaveConfigId(messageId, _com);
                    break;
                }
                // Zone confirmations have no error variant and do not use messageId: the result is
                // saved against ZoneMsgID, which the tracker's answer carries.
                case CommandDescriptor.SetZonesStateAnswer:
                {
                    ZoneConfigConfirm _zoneConfig = (ZoneConfigConfirm)command;
                    dataManager.SaveZoneConfirm(_zoneConfig.ZoneMsgID, _zoneConfig.Result);
                    break;
                }
                case CommandDescriptor.SetGprsBaseAnswer:
                case CommandDescriptor.SetGprsBaseAnswerError:
                {
                    GprsBaseConfig _com = (GprsBaseConfig)command;
                    dataManager.SaveConfigGprsBase(messageId, _com);
                    break;
                }
                case CommandDescriptor.SetGprsEmailAnswer:
                case CommandDescriptor.SetGprsEmailAnswerError:
                {
                    GprsEmailConfig _com = (GprsEmailConfig)command;
                    dataManager.SaveConfigGprsEmail(messageId, _com);
                    break;
                }
                case CommandDescriptor.SetGprsProvidersAnswer:
                case CommandDescriptor.SetGprsProvidersAnswerError:
                {
                    GprsProviderConfig _com = (GprsProviderConfig)command;
                    dataManager.SaveConfigGprsProvider(messageId, _com);
                    break;
                }
                case CommandDescriptor.DataAnswer:    // Для обратной совместимости с версиями A1-firmware.
                // Both codes decode to DataGpsAnswer and go to the overridable SaveDataGps.
                case CommandDescriptor.DataGpsAnswer:
                {
                    DataGpsAnswer _gpsAnswer = (DataGpsAnswer)command;
                    SaveDataGps(_gpsAnswer);
                    break;
                }
                case CommandDescriptor.SetGprsFtpAnswer:
                case CommandDescriptor.SetGprsFtpAnswerError:
                {
                    throw new NotImplementedException(
                        string.Format("{0}. Сохранение {1} поступающих по протоколу A1 не поддерживается в текущей версии.",
                        "Srv_172", "настроек GPRS FTP"));
                }
                case CommandDescriptor.SetGprsSocketAnswer:
                case CommandDescriptor.SetGprsSocketAnswerError:
                {
                    throw new NotImplementedException(
                        string.Format("{0}. Сохранение {1} поступающих по протоколу A1 не поддерживается в текущей версии.",
                        "Srv_172", "настроек GPRS Socket"));
                }
                // Unknown command codes reach this branch only after the Messages insert has
                // succeeded, so the raw message stays stored even though an error is reported.
                default:
                {
                    throw new ApplicationException(string.Format(
                        "{0}. Непредвиденное появление команды-сообщения {1} от телетрека {2}.",
                        "Srv_170", command.CommandID, command.ShortID));
                }
            }
        }

        /// <summary>
        /// Hook for storing GPS data that a derived handler can override. This version throws
        /// NotImplementedException, and HandleIncomingMessage's catch passes it to ErrorHandler
        /// after the Messages row already exists.
        /// </summary>
        protected virtual void SaveDataGps(DataGpsAnswer dataGpsAnswer)
        {
            throw new NotImplementedException(
                string.Format("{0}. Сохранение {1} поступающих по протоколу A1 не поддерживается в текущей версии.",
                "Srv_172", "данных DataGps"));
        }
        #endregion

        #region Handle-outgoing-A1-messages

        /// <summary>
        /// Builds the encoded commands waiting for one tracker, in the order GetNewMessages yields
        /// them. Each message is handled in its own try, so a failure marks only that message and
        /// the rest are still built; the result can be an empty list.
        /// </summary>
        public List<OutgoingMsg> GetOutgoingA1Messages(int mobitelId, string shortId)
        {
            List<OutgoingMsg> msgs = new List<OutgoingMsg>();
            
            // The cases in this switch are database command codes. Set commands (10–17, 50–54)
            // need a payload row and are skipped when it cannot be read; get commands (3x, 7x)
            // carry no payload and are always added.
            foreach (var newMsg in dataManager.GetNewMessages(mobitelId, shortId))
            {
                try
                {
                    // The stored integer code is compared with CommandDescriptor values cast to
                    // int, so the database codes have to equal the enum values.
                    switch (newMsg.CommandID)
                    {
                        // Send config.
                        case (int)CommandDescriptor.SMSConfigSet:
                        {
                            // A null result means the payload could not be read. The message is
                            // then left out without being marked as failed, since only exceptions
                            // reach SetMessageErrorCfg.
                            var msg = FillSmsConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.SMSConfigQuery:
                        {
                            // Query helpers read nothing from the database and return a non-null
                            // message unless they throw, so no null check is made.
                            msgs.Add(FillSmsConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.PhoneConfigSet:
                        {
                            var msg = FillPhoneConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.PhoneConfigQuery:
                        {
                            msgs.Add(FillPhoneConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.EventConfigSet:
                        {
                            var msg = FillEventConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.EventConfigQuery:
                        {
                            msgs.Add(FillEventConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.UniqueConfigSet:
                        {
                            var msg = FillUniqueConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.UniqueConfigQuery:
                        {
                            msgs.Add(FillUniqueConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.IdConfigSet:
                        {
                            var msg = FillIdConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.IdConfigQuery:
                        {
                            msgs.Add(FillIdConfigQuery(newMsg));
                        }
                            break;
                        // Send message to driver.
                        case (int)CommandDescriptor.MessageToDriver:
                        {
                            // Driver messages and GPS data queries are not config set commands,
                            // but they need a stored payload just like the set commands and are
                            // handled the same way.
                            var msg = FillMessageToDriver(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.ZoneConfigSet:
                        {
                            var msg = FillZoneConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get data.
                        case (int)CommandDescriptor.DataGpsQuery:
                        {
                            var msg = FillDataGpsQuery(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.GprsBaseConfigSet:
                        {
                            var msg = FillGprsBaseConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.GprsBaseConfigQuery:
                        {
                            msgs.Add(FillGprsBaseConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.GprsEmailConfigSet:
                        {
                            var msg = FillGprsEmailConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.GprsEmailConfigQuery:
                        {
                            msgs.Add(FillGprsEmailConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.GprsProviderConfigSet:
                        {
                            var msg = FillGprsProviderConfigSet(newMsg);
                            if (msg != null)
                            {
                                msgs.Add(msg);
                            }
                        }
                            break;
                        // Get config.
                        case (int)CommandDescriptor.GprsProviderConfigQuery:
                        {
                            msgs.Add(FillGprsProviderConfigQuery(newMsg));
                        }
                            break;
                        // Send config.
                        case (int)CommandDescriptor.GprsFtpConfigSet:
                        {
                            throw new NotImplementedException(
                                string.Format("{0}. Формирование сообщения {1} для телетрека (протокол A1) не поддерживается в текущей версии.",
                                "Srv_174", "Установка параметров GPRS FTP"));
                        }
                        // Get config.
                        case (int)CommandDescriptor.GprsFtpConfigQuery:
                        {
                            throw new NotImplementedException(
                                string.Format("{0}. Формирование сообщения {1} для телетрека (протокол A1) не поддерживается в текущей версии.",
                                "Srv_174", "Запрос параметров GPRS FTP"));
                        }
                        // Send config.
                        case (int)CommandDescriptor.GprsSocketConfigSet:
                        {
                            throw new NotImplementedException(
                                string.Format("{0}. Формирование сообщения {1} для телетрека (протокол A1) не поддерживается в текущей версии.",
                                "Srv_174", "Установка параметров GPRS Socket"));
                        }
                        // Get config.
                        case (int)CommandDescriptor.GprsSocketConfigQuery:
                        {
                            throw new NotImplementedException(
                                string.Format("{0}. Формирование сообщения {1} для телетрека (протокол A1) не поддерживается в текущей версии.",
                                "Srv_174", "Запрос параметров GPRS Socket"));
                        }
                        // An unknown code throws here, and the catch below turns it into a failed
                        // message.
                        default:
                        {
                            throw new ApplicationException(string.Format(
                                "{0}. Непредвиденное появление команды-сообщения {1} для телетрека {2}.",
                                "Srv_173", newMsg.CommandID, newMsg.DevIdShort));
                        }
                    }
                }
                catch (Exception exc)
                {
                    ErrorHandler.Handle(exc);
                    // After the error is reported, the stored message is marked by its MessageId
                    // through SetMessageErrorCfg and the loop moves on to the next one.
                    dataManager.SetMessageErrorCfg(newMsg.MessageId);
                }
            }

            // Only successfully built messages are returned; skipped and failed ones are absent
            // rather than present as null entries.
            return msgs;
        }

        /// <summary>
        /// Pairs the stored message id with the command object after encoding, so each outgoing
        /// item carries the id of the database row it came from.
        /// </summary>
        OutgoingMsg CreateOutgoingMsg(Int32 messageId, CommonDescription message)
        {
            OutgoingMsg outMsg = new OutgoingMsg();
            outMsg.MessageId = messageId;
            outMsg.Message = message;

            return outMsg;
        }

        /// <summary>
        /// Used by the query helpers, which need only header fields. The counter is cast to UInt16
        /// in C#'s default unchecked context and keeps only its low 16 bits, so 65537 becomes 1.
        /// </summary>
        SimpleQuery CreateSimpleQuery(Int32 mobitelID, Int32 messageCounter, string devIdShort)
        {
            SimpleQuery query = new SimpleQuery();
            query.MessageID = (UInt16)messageCounter;
            query.ShortID = devIdShort;
            query.MobitelID = mobitelID;

            return query;
        }

        /// <summary>
        /// Sets the same header fields as CreateSimpleQuery on an already created command, with the
        /// same 16-bit truncation of MessageCounter.
        /// </summary>
        void FillBaseCommandInfo(CommonDescription command, NewMessage message)
        {
            command.MessageID = (UInt16)message.MessageCounter;
            command.ShortID = message.DevIdShort;
            command.MobitelID = message.MobitelID;
        }

        /// <summary>
        /// This shape is shared by every payload-bearing helper below. It fills the header and
        /// loads the payload keyed by the stored MessageId. It encodes and wraps only when the load
        /// returns Success, and otherwise returns null for the caller to skip.
        /// </summary>
        OutgoingMsg FillSmsConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            SmsAddrConfig command = new SmsAddrConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetSmsAddrConfig(message.MessageId, command) == ReturnCode.Success)
            {
                // The encoder's return value is not used; the command object itself is what gets
                // wrapped and returned.
                Encoder.EncodeSmsAddrConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        /// <summary>
        /// This shape is shared by every query helper: header fields only, no database read, then
        /// encode and wrap.
        /// </summary>
        OutgoingMsg FillSmsConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeSmsAddrConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        /// <summary>
        /// Although it is a query, DataGpsQuery carries parameters loaded from the database, so it
        /// follows the set-command shape and can return null.
        /// </summary>
        OutgoingMsg FillDataGpsQuery(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            DataGpsQuery command = new DataGpsQuery();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetDataGpsQuery(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeDataGpsQuery(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillPhoneConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            PhoneNumberConfig command = new PhoneNumberConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetPhoneNumberConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodePhoneNumberConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillPhoneConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodePhoneNumberConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        OutgoingMsg FillEventConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            EventConfig command = new EventConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetEventConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeEventConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillEventConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeEventConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        OutgoingMsg FillUniqueConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            UniqueConfig command = new UniqueConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetUniqueConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeUniqueConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillUniqueConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeUniqueConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        OutgoingMsg FillIdConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            IdConfig command = new IdConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetIdConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeIdConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillIdConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeIdConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        /// <summary>
        /// The driver text is loaded by GetMessageToDriver keyed by the stored MessageId; if the
        /// load fails the caller skips the message.
        /// </summary>
        OutgoingMsg FillMessageToDriver(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            MessageToDriver command = new MessageToDriver();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetMessageToDriver(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeMessageToDriver(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        /// <summary>
        /// Builds the zone configuration command with the same load-then-encode rule, so a failed
        /// load yields null.
        /// </summary>
        OutgoingMsg FillZoneConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            ZoneConfig command = new ZoneConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetZoneConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeZoneConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillGprsBaseConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            GprsBaseConfig command = new GprsBaseConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetGprsBaseConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeGprsBaseConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillGprsBaseConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeGprsBaseConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        OutgoingMsg FillGprsEmailConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            GprsEmailConfig command = new GprsEmailConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetGprsEmailConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeGprsEmailConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillGprsEmailConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeGprsEmailConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        OutgoingMsg FillGprsProviderConfigSet(NewMessage message)
        {
            OutgoingMsg outMsg = null;
            GprsProviderConfig command = new GprsProviderConfig();
            FillBaseCommandInfo(command, message);

            if (dataManager.GetGprsProviderConfig(message.MessageId, command) == ReturnCode.Success)
            {
                Encoder.EncodeGprsProviderConfigSet(command);
                outMsg = CreateOutgoingMsg(message.MessageId, command);
            }

            return outMsg;
        }

        OutgoingMsg FillGprsProviderConfigQuery(NewMessage message)
        {
            SimpleQuery command = CreateSimpleQuery(message.MobitelID, message.MessageCounter, message.DevIdShort);
            Encoder.EncodeGprsProviderConfigQuery(command);

            return CreateOutgoingMsg(message.MessageId, command);
        }

        #endregion
    }
}
