/*
 * Decodes a 160-byte A1 packet into a typed description object, working through nested layers.
 * DecodeMessage checks the outer length and the start marker, then cuts out the 144-byte level-1
 * frame. It checks that frame's length symbol and CRC and passes its 136 command symbols,
 * converted by Level1Converter, to DecodeLevel3Message. That method reads the command and message
 * IDs and picks a per-command parser, and each parser reads fixed or mask-driven offsets from the
 * same 99-byte payload through Level4Converter. DecodeMessage then stamps the device ID, the raw
 * bytes and their string form onto the returned object; protocol check failures throw A1Exception,
 * and a null or empty input throws ArgumentNullException.
 */
using System;
using System.Text;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.Protocol.A1.Error;

namespace RALRIRO.Protocol.A1
{
    /// <summary>
    /// Класс позволяет раскодировать массив байтов, кодированных в соответствии с протоколом A1.
    /// </summary>
    ///<since>05.10.2011</since>
    public class Decoder
    {
        /// <summary>
        /// Раскодирует сообщение и возвращает объекты описывающие сообщение.
        /// </summary>
        /// <param name="message">Сообщения закодированные в соответствии с протоколом A1.</param>
        /// <returns>Объекты описывающие сообщение.</returns>
        public static CommonDescription DecodeMessage(String message)
        {
            // The string form is first turned into bytes by Level1Converter, so both overloads go
            // through the same length, marker and CRC checks.
            return DecodeMessage(Level1Converter.StringToByteArray(message));
        }

        /// <summary>
        /// Раскодирует сообщение и возвращает объекты описывающие сообщение.
        /// </summary>
        /// <param name="message">Сообщения закодированные в соответствии с протоколом A1.</param>
        /// <returns>Объекты описывающие сообщение.</returns>
        public static CommonDescription DecodeMessage(byte[] message)
        {
            // An empty array is reported with ArgumentNullException just like null, so a caller
            // catching only A1Exception sees neither case.
            if ((message == null) || (message.Length == 0))
            {
                throw new ArgumentNullException("message", "Не передан массив байт message");
            }

            // The outer packet has a fixed size: the level-1 frame copied from offset 16 fills
            // exactly the last 144 bytes (16 + 144 = 160).
            if (message.Length != 160)
            {
                throw new A1Exception(String.Format("A1_1. Длина пакета на уровне {0} не соответствует требованиям протокола. Ожидалось {1} байт, принято - {2}.", "LEVEL0", 160, message.Length));
            }

            int messageStartIndex;

            // Whether a marker exists and where it sits are checked separately, so the two
            // failures carry different codes, A1_2 and A1_3.
            if (!Util.FindMessageStart(message, out messageStartIndex))
            {
                throw new A1Exception("A1_2. Не найден признак начала пакета");
            }

            if (messageStartIndex != 14)
            {
                throw new A1Exception(String.Format("A1_3. Признак начала пакета расположен не на своем месте в позиции {0}, ожидалось в позиции 14.", messageStartIndex));
            }

            Byte[] messageLevel1 = new Byte[144];

            Array.Copy(message, 16, messageLevel1, 0, 144);

            // Byte 2 of the level-1 frame is a length symbol whose value is multiplied by 4
            // through the shift. Because the value is a byte widened to int, only 34 passes (34 <<
            // 2 = 136).
            int length = Level1Converter.SymbolToValue(messageLevel1[2]) << 2;

            if (length != 136)
            {
                throw new A1Exception(String.Format("A1_6. Указанная длина {0} в пакете уровня LEVEL1 не соответствует ожиданиям - {1}.", length, 136));
            }

            Byte[] crcByteArray = new Byte[2];

            Array.Copy(messageLevel1, 0, crcByteArray, 0, 2);
            Level1Converter.BytesToString(crcByteArray);

            // The expected CRC is the symbol at frame byte 7, which lies between the device ID
            // (bytes 3 to 6) and the command (from byte 8). The computed CRC starts at offset 0
            // and uses the 136 taken from the length field.
            Byte expectedCrc = Level1Converter.SymbolToValue(messageLevel1[7]);
            Byte crc = Util.CalculateLevel1CRC(messageLevel1, 0, length);

            if (expectedCrc != crc)
            {
                throw new A1Exception(String.Format("A1_4. CRC не совпадает. Значение указанное в пакете {0}, расчитанное - {1}.", expectedCrc, crc));
            }

            Byte[] deviceIdBytes = new Byte[4];

            // Frame bytes 3 to 6 hold the device ID. They are kept as symbols here and converted
            // to a string only after the payload decodes.
            Array.Copy(messageLevel1, 3, deviceIdBytes, 0, 4);

            Byte[] command = new Byte[136];

            // The command occupies frame bytes 8 to 143, exactly the 136 symbols the length field
            // declares, so 8 + 136 = 144 ends at the frame boundary.
            Array.Copy(messageLevel1, 8, command, 0, 136);

            // Level-3 decoding can throw for a bad length or an unknown command before any of the
            // fields below are set, so no partly filled result is returned.
            CommonDescription result = DecodeLevel3Message(Level1Converter.Decode6BitTo8(command));

            result.ShortID = Level1Converter.BytesToString(deviceIdBytes);
            // Source keeps the whole 160-byte input, including the bytes before the marker, not
            // just the decoded payload.
            result.Source = message;
            result.Message = Util.GetStringFromByteArray(message);

            return result;
        }

        /// <summary>
        /// Раскодирует массив байт кодированный в соответствии с протоколом A1 LEVEL3.
        /// </summary>
        /// <param name="command">Массив байт для раскодирования.</param>
        /// <returns>Объект описывающий результат декодирования.</returns>
        private static CommonDescription DecodeLevel3Message(Byte[] command)
        {
            // The level-3 block must be 102 bytes, which is the bit count of 136 six-bit symbols
            // (816) divided by 8. The A1_1 code is reused here with LEVEL3 in place of LEVEL0.
            if (command.Length != 102)
            {
                throw new A1Exception(String.Format("A1_1. Длина пакета на уровне {0} не соответствует требованиям протокола. Ожидалось {1} байт, принято - {2}.", "LEVEL3", 102, command.Length));
            }

            // Byte 0 is the command ID and bytes 1 and 2 are the message ID read as one UInt16.
            // Bytes 3 to 101 form the 99-byte payload that every parser receives.
            Byte commandId = command[0];
            UInt16 messageId = Level4Converter.BytesToUShort(command, 1);
            CommonDescription result;

            Byte[] xData = new Byte[99];

            Array.Copy(command, 3, xData, 0, 99);

            // Each answer ID and its error ID are read by the same parser. The zone confirmation
            // has a single ID, and the GPS parser also serves DataAnswer.
            switch (commandId)
            {
                case (byte)CommandDescriptor.SetSmsNumbersAnswer:
                case (byte)CommandDescriptor.SetSmsNumbersAnswerError:
                    result = GetSmsAddrConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetCallingNumbersAnswer:
                case (byte)CommandDescriptor.SetCallingNumbersAnswerError:
                    result = GetPhoneNumberConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetEventsNumbersAnswer:
                case (byte)CommandDescriptor.SetEventsNumbersAnswerError:
                    result = GetEventConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetUniquesAnswer:
                case (byte)CommandDescriptor.SetUniquesAnswerError:
                    result = GetUniqueConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetPredefinedIdsAnswer:
                case (byte)CommandDescriptor.SetPredefinedIdsAnswerError:
                    result = GetIdConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetZonesStateAnswer:
                    result = GetZoneConfigConfirm(xData);
                    break;
                case (byte)CommandDescriptor.DataGpsAnswer:
                case (byte)CommandDescriptor.DataAnswer:
                    result = GetDataGps(xData);
                    break;
                case (byte)CommandDescriptor.SetGprsBaseAnswer:
                case (byte)CommandDescriptor.SetGprsBaseAnswerError:
                    result = GetGprsBaseConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetGprsEmailAnswer:
                case (byte)CommandDescriptor.SetGprsEmailAnswerError:
                    result = GetGprsEmailConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetGprsFtpAnswer:
                case (byte)CommandDescriptor.SetGprsFtpAnswerError:
                    result = GetGprsFtpConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetGprsSocketAnswer:
                case (byte)CommandDescriptor.SetGprsSocketAnswerError:
                    result = GetGprsSocketConfig(xData);
                    break;
                case (byte)CommandDescriptor.SetGprsProvidersAnswer:
                case (byte)CommandDescriptor.SetGprsProvidersAnswerError:
                    result = GetGprsProviderConfig(xData);
                    break;
                default:
                    // Any ID outside these cases aborts decoding with A1_5, with the numeric ID in
                    // the message.
                    throw new A1Exception(String.Format("A1_5. От телетрека получена неизвестная команда с идентификатором: {0}.", commandId));
            }

            // CommandID and MessageID are set after the switch, so no parser needs the header to
            // build its object.
            result.CommandID = (CommandDescriptor)commandId;
            result.MessageID = messageId;
            
            return result;
        }

        /// <summary>
        /// Получает объект конфигурации SMS адресов.
        /// :задаем настройки SMS-адресов
        /// 21 (15h)      
        /// :ответ
        /// 41 (29h)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации SMS адресов.</returns>
        private static SmsAddrConfig GetSmsAddrConfig(byte[] command)
        {
            SmsAddrConfig result = new SmsAddrConfig();

            // Fields are packed back to back from payload offset 0: 30 and 14 characters of text,
            // then three 11-byte phone numbers ending at offset 76. The last 22 bytes are not
            // read.
            result.DsptEmailGprs = Level4Converter.BytesToString(command, 0, 30);
            result.DsptEmailSMS = Level4Converter.BytesToString(command, 30, 14);
            result.SmsCentre = Level4Converter.BytesToTelNumber(command, 44, 11);
            result.SmsDspt = Level4Converter.BytesToTelNumber(command, 55, 11);
            result.SmsEmailGate = Level4Converter.BytesToTelNumber(command, 66, 11);

            return result;
        }

        /// <summary>
        /// Получает объект конфигурационных данных по телефонам.
        /// :задаем телефонные номера
        /// 22 (16h)      
        /// :ответ
        /// 42 (2Ah)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурационных данных по телефонам.</returns>
        private static PhoneNumberConfig GetPhoneNumberConfig(byte[] command)
        {
            PhoneNumberConfig result = new PhoneNumberConfig();

            // The four numbers take offsets 0 to 43 and byte 44 is skipped. The three 8-byte names
            // start at 45, followed by the SOS number at 69 to 79.
            result.NumberAccept1 = Level4Converter.BytesToTelNumber(command, 0, 11);
            result.NumberAccept2 = Level4Converter.BytesToTelNumber(command, 11, 11);
            result.NumberAccept3 = Level4Converter.BytesToTelNumber(command, 22, 11);
            result.NumberDspt = Level4Converter.BytesToTelNumber(command, 33, 11);
            result.Name1 = Level4Converter.BytesToString(command, 45, 8);
            result.Name2 = Level4Converter.BytesToString(command, 53, 8);
            result.Name3 = Level4Converter.BytesToString(command, 61, 8);
            result.NumberSOS = Level4Converter.BytesToTelNumber(command, 69, 11);

            return result;
        }

        /// <summary>
        /// Получает объект конфигурационных данных по обработке событий.
        /// :задаем настройки событий
        /// 23 (17h)      
        /// :ответ
        /// 43 (2Bh)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурационных данных по обработке событий.</returns>
        private static EventConfig GetEventConfig(byte[] command)
        {
            EventConfig result = new EventConfig();

            // The byte carries a signed value: 128 and above are negative.
            result.SpeedChange = unchecked((sbyte)command[0]);
            // CourseBend, Distance1 and Distance2 are two-byte values at offsets 1, 3 and 5, right
            // after the one-byte SpeedChange.
            result.CourseBend = Level4Converter.BytesToUShort(command, 1);
            result.Distance1 = Level4Converter.BytesToUShort(command, 3);
            result.Distance2 = Level4Converter.BytesToUShort(command, 5);

            // The 32 mask entries take two bytes each from offset 7, so entry i sits at 7 + 2i
            // (entry 31 at 69 and 70). EventMask is the 32-element array the EventConfig
            // constructor allocates, so it is filled in place here.
            for (int i = 0; i < 32; i++ )
            {
                result.EventMask[i] = Level4Converter.BytesToUShort(command, i * 2 + 7);
            }
            
            // MinSpeed, Timer1 and Timer2 follow at 71, 73 and 75. GprsEmail is not read and keeps
            // its default.
            result.MinSpeed = Level4Converter.BytesToUShort(command, 71);
            result.Timer1 = Level4Converter.BytesToUShort(command, 73);
            result.Timer2 = Level4Converter.BytesToUShort(command, 75);

            return result;
        }

        /// <summary>
        /// Получает объект конфигурационных данных пользователя.
        /// :измеяем настройки пользователя
        /// 24 (18h)      
        /// :ответ 
        /// 44 (2ch)     
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурационных данных пользователя.</returns>
        private static UniqueConfig GetUniqueConfig(byte[] command)
        {
            UniqueConfig result = new UniqueConfig();

            // Three text fields of 4, 8 and 8 characters fill offsets 0 to 19.
            result.DispatcherID = Level4Converter.BytesToString(command, 0, 4);
            result.Password = Level4Converter.BytesToString(command, 4, 8);
            result.TmpPassword = Level4Converter.BytesToString(command, 12, 8);

            return result;
        }

        /// <summary>
        /// Получает объект конфигурации модема.
        /// :задаем конфигурацию модема
        /// 27 (1Bh)      
        /// :ответ
        /// 47 (2Fh)      
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации модема.</returns>
        private static IdConfig GetIdConfig(byte[] command)
        {
            IdConfig result = new IdConfig();

            result.DevIdShort = Level4Converter.BytesToString(command, 0, 4);
            result.DevIdLong = Level4Converter.BytesToString(command, 4, 16);
            result.ModuleIdGps = Level4Converter.BytesToString(command, 20, 4);
            result.ModuleIdGsm = Level4Converter.BytesToString(command, 24, 4);
            // Bytes 28 to 31 are skipped between the GSM and RF module IDs. The two protocol
            // version strings end at offset 57.
            result.ModuleIdRf = Level4Converter.BytesToString(command, 32, 4);
            result.ModuleIdSs = Level4Converter.BytesToString(command, 36, 4);
            result.VerProtocolLong = Level4Converter.BytesToString(command, 40, 16);
            result.VerProtocolShort = Level4Converter.BytesToString(command, 56, 2);

            return result;
        }

        /// <summary>
        /// Получает объект получения подтверждения reconfig_zones.
        /// :получение подтверждения reconfig_zones от маяка
        /// 25 (19h)   
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект получения подтверждения reconfig_zones.</returns>
        private static ZoneConfigConfirm GetZoneConfigConfirm(byte[] command)
        {
            ZoneConfigConfirm result = new ZoneConfigConfirm();

            // ZoneMsgID takes bytes 0 to 3, followed by one byte each for ZoneState and Result.
            result.ZoneMsgID = Level4Converter.BytesToInt(command, 0);
            result.ZoneState = command[4];
            result.Result = command[5];

            return result;
        }
 
        /// <summary>
        /// Получает объект чтения сообщений GPS.
        /// :читаем табличку Гпс
        /// 49 (31h)      
        /// :ответ
        /// 46 (2Eh)     
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект чтения сообщений GPS.</returns>
        private static DataGpsAnswer GetDataGps(byte[] command)
        {
            DataGpsAnswer result = new DataGpsAnswer();

            // position is the single read cursor for every field. Each block below advances it
            // only when its bit is read, so the blocks must stay in bit order 0 to 10.
            Int16 position = 0;
            
            // WhatWrite, from the first two bytes, is one mask applied to every record. Byte 2
            // gives the record count, so records start at offset 3.
            result.WhatWrite = Level4Converter.BytesToUShort(command, position);
            position += 2;

            byte itemsCount = command[position];
            position++;

            // Each record holds only the fields whose bits are set. For example, bits 0, 1, 2 and
            // 5 give 4 + 4 + 4 + 1 = 13 bytes per record, so three records occupy offsets 3 to 41.
            // With bits 0 to 10 all set a record takes 40 bytes, and two such records fill offsets
            // 3 to 82 of the 99.
            for (int i = 0; i < itemsCount; i++)
            {
                DataGps data = new DataGps();
                
                // A field whose bit is clear keeps the DataGps default of zero, and the validity
                // test below sees that zero.
                if (Util.IsBitSetInMask(result.WhatWrite, 0))
                {
                    data.Time = Level4Converter.BytesToInt(command, position);
                    position += 4;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 1))
                {
                    // The stored coordinate is the received value times 10, so a raw 5,500,000
                    // becomes 55,000,000.
                    data.Latitude = Level4Converter.BytesToInt(command, position) * 10;
                    position += 4;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 2))
                {
                    data.Longitude = Level4Converter.BytesToInt(command, position) * 10;
                    position += 4;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 3))
                {
                    data.Altitude = command[position];
                    position++;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 4))
                {
                    data.Direction = command[position];
                    position++;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 5))
                {
                    data.Speed = command[position];
                    position++;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 6))
                {
                    data.LogID = Level4Converter.BytesToInt(command, position);
                    position += 4;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 7))
                {
                    data.Flags = command[position];
                    position++;
                }

                if (Util.IsBitSetInMask(result.WhatWrite, 8))
                {
                    data.Events = Level4Converter.BytesToUInt(command, position);
                    position += 4;
                }

                // Bit 9 brings eight sensor bytes in fixed order, Sensor1 first.
                if (Util.IsBitSetInMask(result.WhatWrite, 9))
                {
                    data.Sensor1 = command[position];
                    position++;
                    data.Sensor2 = command[position];
                    position++;
                    data.Sensor3 = command[position];
                    position++;
                    data.Sensor4 = command[position];
                    position++;
                    data.Sensor5 = command[position];
                    position++;
                    data.Sensor6 = command[position];
                    position++;
                    data.Sensor7 = command[position];
                    position++;     
                    data.Sensor8 = command[position];
                    position++;
                }

                // Bit 10 brings four two-byte counters, eight bytes in all.
                if (Util.IsBitSetInMask(result.WhatWrite, 10))
                {
                    data.Counter1 = Level4Converter.BytesToUShort(command, position);
                    position += 2;

                    data.Counter2 = Level4Converter.BytesToUShort(command, position);
                    position += 2;

                    data.Counter3 = Level4Converter.BytesToUShort(command, position);
                    position += 2;

                    data.Counter4 = Level4Converter.BytesToUShort(command, position);
                    position += 2;
                }

                // Coordinates beyond these limits mark the record invalid whatever the flags say;
                // for example, a latitude of 55,000,000 exceeds 54,000,000. Otherwise validity is
                // bit 3 of Flags (mask 8), so a record read without bit 7 in WhatWrite has Flags 0
                // and is never valid.
                if ((Math.Abs(data.Longitude) > 108000000) || 
                    (Math.Abs(data.Latitude) > 54000000))
                {
                    data.Valid = false;
                }
                else
                {
                    data.Valid = ((data.Flags & 8) != 0);
                }

                // Records are collected in the order they appear in the payload.
                result.Add(data);
            }

            return result;
        }
 
        /// <summary>
        /// Получает объект базовой конфигурации GPRS.
        /// :задаем базовую конфигурацию GPRS
        /// 60 (3Ch)
        /// :ответ
        /// 80 (50h)      
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект базовой конфигурации GPRS.</returns>
        private static GprsBaseConfig GetGprsBaseConfig(byte[] command)
        {
            GprsBaseConfig result = new GprsBaseConfig();

            // Mode is a two-byte value at offset 0. The seven strings that follow run contiguously
            // from offset 2 to 93.
            result.Mode = Level4Converter.BytesToUShort(command, 0);
            result.ApnServer = Level4Converter.BytesToString(command, 2, 25);
            result.ApnLogin = Level4Converter.BytesToString(command, 27, 10);
            result.ApnPassword = Level4Converter.BytesToString(command, 37, 10);
            result.DnsServer = Level4Converter.BytesToString(command, 47, 16);
            result.DialNumber = Level4Converter.BytesToString(command, 63, 11);
            result.GprsLogin = Level4Converter.BytesToString(command, 74, 10);
            result.GprsPassword = Level4Converter.BytesToString(command, 84, 10);

            return result;
        }
 
        /// <summary>
        /// Получает объект конфигурации сервера Email.
        /// :задаем конфигурацию сервера Email
        /// 61 (3Dh)
        /// :ответ
        /// 81 (51h)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации сервера Email.</returns>
        private static GprsEmailConfig GetGprsEmailConfig(byte[] command)
        {
            GprsEmailConfig result = new GprsEmailConfig();

            // Two server, login and password triples of 25, 10 and 10 characters, starting at 0
            // and 45, cover offsets 0 to 89.
            result.SmtpServer = Level4Converter.BytesToString(command, 0, 25);
            result.SmtpLogin = Level4Converter.BytesToString(command, 25, 10);
            result.SmtpPassword = Level4Converter.BytesToString(command, 35, 10);
            result.Pop3Server = Level4Converter.BytesToString(command, 45, 25);
            result.Pop3Login = Level4Converter.BytesToString(command, 70, 10);
            result.Pop3Password = Level4Converter.BytesToString(command, 80, 10);

            return result;
        }
 
        /// <summary>
        /// Получает объект конфигурации сервера FTP.
        /// :задаем настройки ftp сервера
        /// 63 (3Fh)
        /// :ответ
        /// 83 (53h)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации сервера FTP.</returns>
        private static GprsFtpConfig GetGprsFtpConfig(byte[] command)
        {
            GprsFtpConfig result = new GprsFtpConfig();

            // Server, login and password take offsets 0 to 44. The two 20-character paths follow
            // at 45 and 65, ending at 84.
            result.Server = Level4Converter.BytesToString(command, 0, 25);
            result.Login = Level4Converter.BytesToString(command, 25, 10);
            result.Password = Level4Converter.BytesToString(command, 35, 10);
            result.ConfigPath = Level4Converter.BytesToString(command, 45, 20);
            result.PutPath = Level4Converter.BytesToString(command, 65, 20);
            
            return result;
        }

        /// <summary>
        /// Получает объект конфигурации сервера Socket.
        /// :задаем настройки сервера Socket
        /// 62 (3Eh)
        /// :ответ
        /// 82 (52h)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации сервера Socket.</returns>
        private static GprsSocketConfig GetGprsSocketConfig(byte[] command)
        {
            GprsSocketConfig result = new GprsSocketConfig();

            // The 20-character server name at 0 to 19 is followed by the port, a UInt16 at 20 and
            // 21.
            result.Server = Level4Converter.BytesToString(command, 0, 20);
            result.Port = Level4Converter.BytesToUShort(command, 20);

            return result;
        }
        
        /// <summary>
        /// Получает объект конфигурации GPRS провайдера.
        /// :задаем конфигурацию GPRS провайдера
        /// 64  (40h)
        /// :ответ
        /// 84 (54h)
        /// </summary>
        /// <param name="command">Массив байт для парсинга.</param>
        /// <returns>Объект конфигурации GPRS провайдера.</returns>
        private static GprsProviderConfig GetGprsProviderConfig(byte[] command)
        {
            GprsProviderConfig result = new GprsProviderConfig();

            // The 50-character init string and the 25-character domain take offsets 0 to 74 of the
            // payload.
            result.InitString = Level4Converter.BytesToString(command, 0, 50);
            result.Domain = Level4Converter.BytesToString(command, 50, 25);

            return result;
        }
    }
    
}
