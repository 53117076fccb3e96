using System;

using RALRIRO.Protocol.A1.Entity;
using RALRIRO.Protocol.A1.Error;

namespace RALRIRO.Protocol.A1
{
  /// <summary>
  /// Класс шифровки исходящих сообщений между сервисом и контроллером по протоколу A1.
  /// </summary>
  public static class Encoder
  {
    /// <summary>
    /// Байт типа LEVEL4 предопределенного заполнения пакета.
    /// </summary>
    private const byte CLEAR_MESSAGE_SYMBOL = 0x5F;

    /// <summary>
    /// Возвращает базовый шаблон команды протокола A1 на уровне LEVEL3.
    /// </summary>
    /// <param name="commandId">Идентификатор команды из перечня CommandDescriptor.</param>
    /// <param name="messageId">Идентификатор сообщения в рамках команды commandId.</param>
    /// <returns>Массив байт команды commandId без данных.</returns>
    private static byte[] GetCommandLevel3Template(byte commandId, ushort messageId)
    {
      // The LEVEL3 frame is always 102 bytes: 1 byte of command id, 2 bytes of message id, then 99
      // payload bytes. GetMessageLevel1 rejects any other length.
      byte[] result = new byte[102];
      result[0] = commandId;
      // The two message id bytes are written in the order UShortToBytes returns them, the same
      // order every other ushort field in the payload uses.
      byte[] messageIdBytes = Level4Converter.UShortToBytes(messageId);
      result[1] = messageIdBytes[0];
      result[2] = messageIdBytes[1];
      // Заполнение остатка сообщения LEVEL-3 предопределенным символом.
      for (int i = 3; i < 102; i++) result[i] = CLEAR_MESSAGE_SYMBOL;
      return result;
    }

    /// <summary>
    /// Возвращает сообщение командных пакетов протокола A1 на уровне LEVEL1.
    /// </summary>
    /// <param name="level3Command">Массив байт команды на уровне LEVEL3.</param>
    /// <param name="devShortId">Короткий уникальный идентификатор абонента.</param>
    /// <returns>Массив байт пакета на уровне LEVEL1.</returns>
    private static byte[] GetMessageLevel1(byte[] level3Command, string devShortId)
    {
      if (level3Command == null) throw new ArgumentNullException("level3Command", "Не передан массив байт level3Command");
      if (level3Command.Length != 102) throw new A1Exception(String.Format("A1_1. Длина пакета на уровне {0} не соответствует требованиям протокола. Ожидалось {1} байт, принято - {2}.", "LEVEL3", 102, level3Command.Length));
      // Only null and empty are rejected here, yet the id must have at least four characters. A
      // shorter id throws IndexOutOfRangeException on the reads below, and a character above 255
      // makes Convert.ToByte throw OverflowException.
      if (String.IsNullOrEmpty(devShortId)) throw new ArgumentNullException("devShortId", "Не передан параметр devShortId");
      // LEVEL1 is an 8-byte header plus 136 encoded bytes. The 102 LEVEL3 bytes hold 816 bits,
      // which make 136 six-bit symbols, so 8 + 136 = 144.
      byte[] result = new byte[144];
      result[0] = Level1Converter.ValueToSymbol(0);   // RSV - зарезервировано- 0.
      result[1] = Level1Converter.ValueToSymbol(0);   // SYN - применяется в заголовке- 0.
      result[2] = Level1Converter.ValueToSymbol(0x22);// L1T - тип пакета - 0x22.
      result[3] = Level1Converter.ValueToSymbol(Convert.ToByte(devShortId[0]));
      result[4] = Level1Converter.ValueToSymbol(Convert.ToByte(devShortId[1]));
      result[5] = Level1Converter.ValueToSymbol(Convert.ToByte(devShortId[2]));
      result[6] = Level1Converter.ValueToSymbol(Convert.ToByte(devShortId[3]));
      // The payload starts at index 8, right after the seven header symbols and the CRC slot at
      // index 7.
      Array.Copy(Level1Converter.Encode8BitTo6(level3Command), 0, result, 8, 136);
      // The CRC is computed after the payload is copied and before slot 7 is set, so slot 7 is 0
      // during the calculation. Swapping this line with the copy above changes the checksum.
      result[7] = Level1Converter.ValueToSymbol(Util.CalculateLevel1CRC(result, 0, 136));
      return result;
    }

    /// <summary>
    /// Возвращает сообщение командных пакетов протокола A1 на уровне LEVEL0.
    /// </summary>
    /// <param name="level1Message">Массив байт пакета на уровне LEVEL1.</param>
    /// <param name="email">EMail адрес.</param>
    /// <returns>Массив байт пакета на уровне LEVEL0.</returns>
    private static byte[] GetMessageLevel0(byte[] level1Message, string email)
    {
      if (level1Message == null) throw new ArgumentNullException("level1Message", "Не передан массив байт level1Message");
      if (level1Message.Length != 144) throw new A1Exception(String.Format("A1_1. Длина пакета на уровне {0} не соответствует требованиям протокола. Ожидалось {1} байт, принято - {2}.", "LEVEL3", 144, level1Message.Length));
      if (email == null) throw new ArgumentNullException("email", "Не передан параметр email");
      // Thirteen is the limit because index 13 is always overwritten with a space below, so the
      // address field holds at most 13 real characters.
      if (email.Length > 13) throw new A1Exception(String.Format("A1_8. Длина Email не может быть больше {0} символов.", 13));
      // LEVEL0 is 16 header bytes, made of the address field and two '%' markers, followed by the
      // 144-byte LEVEL1 packet. 16 + 144 = 160.
      byte[] result = new byte[160];
      // The loop covers indexes 0..13 and pads past the end of the address with spaces. An empty
      // address gives 14 spaces. Every caller in this class passes String.Empty.
      for (int i = 0; i <= 13; i++)
      {
        if (i < email.Length)
        {
          byte symbol = Convert.ToByte(email[i]);
          // Bytes 0 and 255 are replaced with spaces, so neither value ever appears in the address
          // field. A character above 255 makes Convert.ToByte throw before this check.
          if (symbol == 0 || symbol == 255) result[i] = Convert.ToByte(' '); else result[i] = symbol;
        }
        else result[i] = Convert.ToByte(' ');
      }
      // Index 13 is forced to a space even when the loop wrote a character there, which keeps one
      // separator before the '%' markers.
      result[13] = Convert.ToByte(' ');
      result[14] = 0x25; // '%'
      result[15] = 0x25; // '%'
      Array.Copy(level1Message, 0, result, 16, 144);
      return result;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды SMS Config Set.
    /// </summary>
    /// <param name="smsAddrConfig">Инициализированная сущность соответствующей команды SMSAddrConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeSmsAddrConfigSet(SmsAddrConfig smsAddrConfig)
    {
      if (smsAddrConfig == null) throw new ArgumentNullException("smsAddrConfig", "Не передана конфигурация SMS адресов smsAddrConfig");
      string msg;
      if (!smsAddrConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", smsAddrConfig.GetType().Name, msg));
      // CommandID is written onto the caller's entity before encoding, so the entity keeps the
      // set-command id even if a later step throws.
      smsAddrConfig.CommandID = CommandDescriptor.SMSConfigSet;
      byte[] command = GetCommandLevel3Template((byte)smsAddrConfig.CommandID, smsAddrConfig.MessageID);
      // Payload layout from offset 3: 30 + 14 + 11 + 11 + 11, ending at byte 80. The rest stays
      // filler.
      int offset = 3;
      // Email диспетчера для GPRS.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(smsAddrConfig.DsptEmailGprs, 30), command, offset, 30);
      offset += 30;
      // Email диспетчера для SMS.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(smsAddrConfig.DsptEmailSMS, 14), command, offset, 14);
      offset += 14;
      // Телефон SMS центра.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(smsAddrConfig.SmsCentre, 11), command, offset, 11);
      offset += 11;
      // Телефон Диспетчерского пункта.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(smsAddrConfig.SmsDspt, 11), command, offset, 11);
      offset += 11;
      // Телефон Email шлюза SMS.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(smsAddrConfig.SmsEmailGate, 11), command, offset, 11);
      // Source and Message are stored on the entity as well as returned, so the caller can read
      // both the raw bytes and the hex text.
      smsAddrConfig.Source = GetMessageLevel0(GetMessageLevel1(command, smsAddrConfig.ShortID), String.Empty);
      smsAddrConfig.Message = Util.GetStringFromByteArray(smsAddrConfig.Source);
      return smsAddrConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды SMS Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeSmsAddrConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации SMS адресов");
      // A query has no fields and no Validate call. The payload after the id bytes is all filler.
      query.CommandID = CommandDescriptor.SMSConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Phone Config Set.
    /// </summary>
    /// <param name="phoneNumberConfig">Инициализированная сущность соответствующей команды PhoneNumberConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodePhoneNumberConfigSet(PhoneNumberConfig phoneNumberConfig)
    {
      if (phoneNumberConfig == null) throw new ArgumentNullException("phoneNumberConfig", "Не передана конфигурация телефонных номеров phoneNumberConfig");
      string msg;
      if (!phoneNumberConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", phoneNumberConfig.GetType().Name, msg));
      phoneNumberConfig.CommandID = CommandDescriptor.PhoneConfigSet;
      byte[] command = GetCommandLevel3Template((byte)phoneNumberConfig.CommandID, phoneNumberConfig.MessageID);
      // Layout from offset 3: three 11-byte accepted numbers, the dispatcher number, one extension
      // byte, three 8-byte names, and the SOS number, ending at byte 83.
      int offset = 3;
      // Список разрешенных номеров.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(phoneNumberConfig.NumberAccept1, 11), command, offset, 11);
      offset += 11;
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(phoneNumberConfig.NumberAccept2, 11), command, offset, 11);
      offset += 11;
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(phoneNumberConfig.NumberAccept3, 11), command, offset, 11);
      offset += 11;
      // Номер диспетчера.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(phoneNumberConfig.NumberDspt, 11), command, offset, 11);
      offset += 11;
      // Расширение.
      Util.FillCommandAttribute(new byte[1], command, offset, 1);
      offset++;
      // Список Имен.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(phoneNumberConfig.Name1, 8), command, offset, 8);
      offset += 8;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(phoneNumberConfig.Name2, 8), command, offset, 8);
      offset += 8;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(phoneNumberConfig.Name3, 8), command, offset, 8);
      offset += 8;
      // SOS номер.
      Util.FillCommandAttribute(Level4Converter.TelNumberToBytes(phoneNumberConfig.NumberSOS, 11), command, offset, 11);
      phoneNumberConfig.Source = GetMessageLevel0(GetMessageLevel1(command, phoneNumberConfig.ShortID), String.Empty);
      phoneNumberConfig.Message = Util.GetStringFromByteArray(phoneNumberConfig.Source);
      return phoneNumberConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Phone Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodePhoneNumberConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации телефонных номеров");
      query.CommandID = CommandDescriptor.PhoneConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Event Config Set.
    /// </summary>
    /// <param name="eventConfig">Инициализированная сущность соответствующей команды EventConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeEventConfigSet(EventConfig eventConfig)
    {
      if (eventConfig == null) throw new ArgumentNullException("eventConfig", "Не передана конфигурация событий eventConfig");
      string msg;
      if (!eventConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", eventConfig.GetType().Name, msg));
      eventConfig.CommandID = CommandDescriptor.EventConfigSet;
      byte[] command = GetCommandLevel3Template((byte)eventConfig.CommandID, eventConfig.MessageID);
      // Layout from offset 3: 1 + 2 + 2 + 2, then 32 masks of 2 bytes (64 in all), then 2 + 2 + 2
      // + 2, ending at byte 82.
      int offset = 3;
      // Изменение скорости.
      Util.FillCommandAttribute(new byte[] { unchecked((byte)eventConfig.SpeedChange) }, command, offset, 1);
      offset++;
      // Изменение курса.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.CourseBend), command, offset, 2);
      offset += 2;
      // 1-е расстояние.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.Distance1), command, offset, 2);
      offset += 2;
      // 2-е расстояние.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.Distance2), command, offset, 2);
      offset += 2;
      // События.
      for (int i = 0; i < 32; i++)
      {
        Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.EventMask[i]), command, offset, 2);
        offset += 2;
      }
      // Минимальная скорость.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.MinSpeed), command, offset, 2);
      offset += 2;
      // 1-й таймер.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.Timer1), command, offset, 2);
      offset += 2;
      // 2-й таймер.
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(eventConfig.Timer2), command, offset, 2);
      offset += 2;
      // Расширение.
      Util.FillCommandAttribute(new byte[] { 0, 0 }, command, offset, 2);
      eventConfig.Source = GetMessageLevel0(GetMessageLevel1(command, eventConfig.ShortID), String.Empty);
      eventConfig.Message = Util.GetStringFromByteArray(eventConfig.Source);
      return eventConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Event Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeEventConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации телефонных номеров");
      query.CommandID = CommandDescriptor.EventConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Unique Config Set.
    /// </summary>
    /// <param name="uniqueConfig">Инициализированная сущность соответствующей команды UniqueConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeUniqueConfigSet(UniqueConfig uniqueConfig)
    {
      if (uniqueConfig == null) throw new ArgumentNullException("uniqueConfig", "Не передана конфигурация уникальных параметров uniqueConfig");
      string msg;
      if (!uniqueConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", uniqueConfig.GetType().Name, msg));
      uniqueConfig.CommandID = CommandDescriptor.UniqueConfigSet;
      byte[] command = GetCommandLevel3Template((byte)uniqueConfig.CommandID, uniqueConfig.MessageID);
      // Layout from offset 3: 4 + 8 + 8, ending at byte 23.
      int offset = 3;
      // ID диспетчера.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(uniqueConfig.DispatcherID, 4), command, offset, 4);
      offset += 4;
      // Пароль.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(uniqueConfig.Password, 8), command, offset, 8);
      offset += 8;      
      // Временный пароль.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(uniqueConfig.TmpPassword, 8), command, offset, 8);
      uniqueConfig.Source = GetMessageLevel0(GetMessageLevel1(command, uniqueConfig.ShortID), String.Empty);
      uniqueConfig.Message = Util.GetStringFromByteArray(uniqueConfig.Source);
      return uniqueConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Unique Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeUniqueConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации уникальных параметров");
      query.CommandID = CommandDescriptor.UniqueConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды ID Config Set.
    /// </summary>
    /// <param name="idConfig">Инициализированная сущность соответствующей команды IdConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeIdConfigSet(IdConfig idConfig)
    {
      if (idConfig == null) throw new ArgumentNullException("idConfig", "Не передана конфигурация идентификационных параметров idConfig");
      string msg;
      if (!idConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", idConfig.GetType().Name, msg));
      idConfig.CommandID = CommandDescriptor.IdConfigSet;
      byte[] command = GetCommandLevel3Template((byte)idConfig.CommandID, idConfig.MessageID);
      // Layout from offset 3: 4 + 16 + five 4-byte module ids + 16 + 4, ending at byte 63.
      int offset = 3;
      // Короткий идентификатор.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.DevIdShort, 4), command, offset, 4);
      offset += 4;
      // Длинный идентификатор.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.DevIdLong, 16), command, offset, 16);
      offset += 16;
      // Идентификатор модуля GPS.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.ModuleIdGps, 4), command, offset, 4);
      offset += 4;
      // Идентификатор модуля GSM/GPRS.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.ModuleIdGsm, 4), command, offset, 4);
      offset += 4;
      // Идентификатор модуля MM.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.ModuleIdMm, 4), command, offset, 4);
      offset += 4;      
      // Идентификатор модуля RF.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.ModuleIdRf, 4), command, offset, 4);
      offset += 4;
      // Идентификатор модуля SS.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.ModuleIdSs, 4), command, offset, 4);
      offset += 4;
      // Версия протокола.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.VerProtocolLong, 16), command, offset, 16);
      offset += 16;
      // Краткая версия протокола.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(idConfig.VerProtocolShort, 4), command, offset, 4);
      idConfig.Source = GetMessageLevel0(GetMessageLevel1(command, idConfig.ShortID), String.Empty);
      idConfig.Message = Util.GetStringFromByteArray(idConfig.Source);
      return idConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды ID Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeIdConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации идентификационных параметров");
      query.CommandID = CommandDescriptor.IdConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Zone Config Set.
    /// </summary>
    /// <param name="zoneConfig">Инициализированная сущность соответствующей команды ZoneConfig.</param>
    /// <returns>Массив строк c hex представлением пакетов команды.</returns>
    public static string[] EncodeZoneConfigSet(ZoneConfig zoneConfig)
    {
      if (zoneConfig == null) throw new ArgumentNullException("zoneConfig", "Не передана конфигурация контрольных зон zoneConfig");
      string msg;
      if (!zoneConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", zoneConfig.GetType().Name, msg));
      // Points from all zones are gathered into one flat list. Each zone is identified by where
      // its points end in that list.
      System.Collections.Generic.List<ZonePoint> tmpZonePoint = new System.Collections.Generic.List<ZonePoint>();
      System.Collections.Generic.List<byte> tmpZoneMask = new System.Collections.Generic.List<byte>();
      zoneConfig.CommandID = CommandDescriptor.ZoneConfigSet;
      byte[] command = GetCommandLevel3Template((byte)zoneConfig.CommandID, zoneConfig.MessageID);
      int offset = 3;
      // ID набора зон. Всегда = 0x01.
      command[offset] = 0x01;
      offset++;
      // Доп. опция - игнорируется. Всегда = 0x00.
      command[offset] = 0x00;
      offset++;
      // Количество зон в наборе.
      command[offset] = (byte)zoneConfig.ZoneCount;
      offset++;
      // Формирование данных вспомогательных блоков.
      for (byte i = 0; i < 64; i++)
      {
        if (zoneConfig.ZoneCount > i)
        {
          foreach (var point in zoneConfig.ZoneList[i].Points)
          {
            tmpZonePoint.Add(point);
          }
          tmpZoneMask.Add(Util.GetMaskForZone(zoneConfig.ZoneList[i].Mask.EntryFlag, zoneConfig.ZoneList[i].Mask.ExitFlag,
                                              zoneConfig.ZoneList[i].Mask.InFlag, zoneConfig.ZoneList[i].Mask.OutFlag));
          // If no points have been collected yet, the entry stays at the 0x5F filler rather than a
          // negative index.
          if (tmpZonePoint.Count > 0)
          {
            // This stores the running total of points minus one, which is the index of the zone's
            // last point in the flat list. Example: zones with 4 and 3 points give entries 3 and
            // 6.
            command[offset] = (byte)(tmpZonePoint.Count - 1);
          }
        }
        else tmpZoneMask.Add(0);
        offset++;
      }
      // Packet 0 is wrapped now. The loop below reuses the command variable for a new template on
      // each packet.
      zoneConfig.AddSource(GetMessageLevel0(GetMessageLevel1(command, zoneConfig.ShortID), String.Empty));
      zoneConfig.AddMessage(Util.GetStringFromByteArray(zoneConfig.Source[0]));
      // Формирование данных точек зон.
      int tCount = tmpZonePoint.Count;
      // The list is padded to exactly 256 points with (0,0). Points past 256 are never sent,
      // because the packets below read only indexes 0..255.
      for (int i = tCount; i < 256; i++)
      {
        tmpZonePoint.Add(new ZonePoint(0, 0));
      }
      for (byte i = 1; i <= 23; i++)
      {
        // Each data packet starts from a fresh template with the same command and message id, so
        // all 25 packets share one MessageID.
        command = GetCommandLevel3Template((byte)zoneConfig.CommandID, zoneConfig.MessageID);
        offset = 3;
        // Тип команды: 3 - данные о точках зон без расширения. Всегда = 0x03.
        command[offset] = 0x03;
        offset++;
        // Номер пакета: 1-23.
        command[offset] = i;
        offset++;
        // Данные полигонов.
        for (byte j = 0; j < 11; j++)
        {
          // The highest index reached here is 252, so the byte cast never wraps.
          byte k = (byte)(((i - 1) * 11) + j);
          // Coordinates are divided by 10 with integer truncation, so the last digit is dropped.
          // Example: 375123456 becomes 37512345.
          Util.FillCommandAttribute(Level4Converter.IntToBytes(tmpZonePoint[k].Longitude/10), command, offset, 4);
          offset += 4;
          Util.FillCommandAttribute(Level4Converter.IntToBytes(tmpZonePoint[k].Latitude/10), command, offset, 4);
          offset += 4;
        }
        zoneConfig.AddSource(GetMessageLevel0(GetMessageLevel1(command, zoneConfig.ShortID), String.Empty));
        zoneConfig.AddMessage(Util.GetStringFromByteArray(zoneConfig.Source[i]));
      }
      // Формирование данных последнего пакета.
      // Данные Полигонов.
      command = GetCommandLevel3Template((byte)zoneConfig.CommandID, zoneConfig.MessageID);
      offset = 3;
      // Тип команды: 4. Всегда = 0x04.
      command[offset] = 0x04;
      offset++;
      // Всегда 0 = 0x00.
      command[offset] = 0x00;
      offset++;
      // Points 253, 254 and 255 complete the 256 slots: 253 in the data packets plus 3 here.
      for (byte i = 0; i < 3; i++)
      {
        byte k = (byte)(253+i);
        Util.FillCommandAttribute(Level4Converter.IntToBytes(tmpZonePoint[k].Longitude / 10), command, offset, 4);
        offset += 4;
        Util.FillCommandAttribute(Level4Converter.IntToBytes(tmpZonePoint[k].Latitude / 10), command, offset, 4);
        offset += 4;
      }
      // Маска зоны.
      for (byte i = 0; i < 64; i++)
      {
        Util.FillCommandAttribute(new byte[] { tmpZoneMask[i] }, command, offset, 1);
        offset++;
      }
      // Идентификатор сообщения и CRC данных точек зон.
      Util.FillCommandAttribute(Level4Converter.IntToBytes(zoneConfig.ZoneMsgID), command, offset, 4);
      offset += 4;
      // The CRC is computed from the entity by Util, not from the padded point list built here.
      Util.FillCommandAttribute(Level4Converter.IntToBytes(Util.CalculateZoneConfigCRC(zoneConfig)), command, offset, 4);
      zoneConfig.AddSource(GetMessageLevel0(GetMessageLevel1(command, zoneConfig.ShortID), String.Empty));
      zoneConfig.AddMessage(Util.GetStringFromByteArray(zoneConfig.Source[24]));
      return zoneConfig.Message.ToArray();
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Data GPS Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды DataGpsQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeDataGpsQuery(DataGpsQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос GPS данных query");
      string msg;
      if (!query.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", query.GetType().Name, msg));
      query.CommandID = CommandDescriptor.DataGpsQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      // Layout from offset 3: seven 4-byte fields (28 bytes), then a start block and an end block
      // of 20 bytes each, then five 4-byte log ids, ending at byte 91.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.CheckMask), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.Events), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.LastRecords), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.LastTimes), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.LastMeters), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.MaxSmsNumber), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.UIntToBytes(query.WhatSend), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.StartTime), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.StartSpeed }, command, offset, 1);
      offset++;
      // Latitude and longitude are divided by 10 with truncation, the same scaling used for zone
      // points. Note that the start and end blocks send latitude before longitude, while the zone
      // packets send longitude first.
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.StartLatitude/10), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.StartLongitude/10), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.StartAltitude }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(new byte[] { query.StartDirection }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.StartLogId), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.StartFlags }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.EndTime), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.EndSpeed }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.EndLatitude/10), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.EndLongitude/10), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.EndAltitude }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(new byte[] { query.EndDirection }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.EndLogId), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(new byte[] { query.EndFlags }, command, offset, 1);
      offset++;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.LogId1), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.LogId2), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.LogId3), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.LogId4), command, offset, 4);
      offset += 4;
      Util.FillCommandAttribute(Level4Converter.IntToBytes(query.LogId5), command, offset, 4);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды Message To Driver.
    /// </summary>
    /// <param name="messageToDriver">Инициализированная сущность соответствующей команды MessageToDriver.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeMessageToDriver(MessageToDriver messageToDriver)
    {
      if (messageToDriver == null) throw new ArgumentNullException("messageToDriver", "Не передано сообщение водителю messageToDriver");
      string msg;
      if (!messageToDriver.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", messageToDriver.GetType().Name, msg));
      messageToDriver.CommandID = CommandDescriptor.MessageToDriver;
      byte[] command = GetCommandLevel3Template((byte)messageToDriver.CommandID, messageToDriver.MessageID);
      int offset = 3;
      // The slot is 80 bytes wide but the text is converted with a limit of 79, so the text never
      // fills the whole slot.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(messageToDriver.Text, 79), command, offset, 80);      
      messageToDriver.Source = GetMessageLevel0(GetMessageLevel1(command, messageToDriver.ShortID), String.Empty);
      messageToDriver.Message = Util.GetStringFromByteArray(messageToDriver.Source);
      return messageToDriver.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Base Config Set.
    /// </summary>
    /// <param name="gprsBaseConfig">Инициализированная сущность соответствующей команды GprsBaseConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsBaseConfigSet(GprsBaseConfig gprsBaseConfig)
    {
      if (gprsBaseConfig == null) throw new ArgumentNullException("gprsBaseConfig", "Не переданы основные настройки GPRS gprsBaseConfig");
      string msg;
      if (!gprsBaseConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", gprsBaseConfig.GetType().Name, msg));
      gprsBaseConfig.CommandID = CommandDescriptor.GprsBaseConfigSet;
      byte[] command = GetCommandLevel3Template((byte)gprsBaseConfig.CommandID, gprsBaseConfig.MessageID);
      // Layout from offset 3: 2 + 25 + 10 + 10 + 16 + 11 + 10 + 10, ending at byte 97.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(gprsBaseConfig.Mode), command, offset, 2);
      offset += 2;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.ApnServer, 25), command, offset, 25);
      offset += 25;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.ApnLogin, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.ApnPassword, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.DnsServer, 16), command, offset, 16);
      offset += 16;
      // The dial number is written with StringToBytes, not TelNumberToBytes as the phone fields of
      // the SMS and phone commands use.
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.DialNumber, 11), command, offset, 11);
      offset += 11;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.GprsLogin, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsBaseConfig.GprsPassword, 10), command, offset, 10);
      gprsBaseConfig.Source = GetMessageLevel0(GetMessageLevel1(command, gprsBaseConfig.ShortID), String.Empty);
      gprsBaseConfig.Message = Util.GetStringFromByteArray(gprsBaseConfig.Source);
      return gprsBaseConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Base Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsBaseConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации базовых настроек GPRS");
      query.CommandID = CommandDescriptor.GprsBaseConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Email Config Set.
    /// </summary>
    /// <param name="gprsEmailConfig">Инициализированная сущность соответствующей команды GprsEmailConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsEmailConfigSet(GprsEmailConfig gprsEmailConfig)
    {
      if (gprsEmailConfig == null) throw new ArgumentNullException("gprsEmailConfig", "Не переданы настройки Email GPRS gprsEmailConfig");
      string msg;
      if (!gprsEmailConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", gprsEmailConfig.GetType().Name, msg));
      gprsEmailConfig.CommandID = CommandDescriptor.GprsEmailConfigSet;
      byte[] command = GetCommandLevel3Template((byte)gprsEmailConfig.CommandID, gprsEmailConfig.MessageID);
      // Layout from offset 3: 25 + 10 + 10 for SMTP, then 25 + 10 + 10 for POP3, ending at byte
      // 93.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.SmtpServer, 25), command, offset, 25);
      offset += 25;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.SmtpLogin, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.SmtpPassword, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.Pop3Server, 25), command, offset, 25);
      offset += 25;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.Pop3Login, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsEmailConfig.Pop3Password, 10), command, offset, 10);
      gprsEmailConfig.Source = GetMessageLevel0(GetMessageLevel1(command, gprsEmailConfig.ShortID), String.Empty);
      gprsEmailConfig.Message = Util.GetStringFromByteArray(gprsEmailConfig.Source);
      return gprsEmailConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Email Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsEmailConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации настроек Email GPRS");
      query.CommandID = CommandDescriptor.GprsEmailConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS FTP Config Set.
    /// </summary>
    /// <param name="gprsFtpConfig">Инициализированная сущность соответствующей команды GprsFtpConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsFtpConfigSet(GprsFtpConfig gprsFtpConfig)
    {
      if (gprsFtpConfig == null) throw new ArgumentNullException("gprsFtpConfig", "Не переданы настройки FTP GPRS gprsFtpConfig");
      string msg;
      if (!gprsFtpConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", gprsFtpConfig.GetType().Name, msg));
      gprsFtpConfig.CommandID = CommandDescriptor.GprsFtpConfigSet;
      byte[] command = GetCommandLevel3Template((byte)gprsFtpConfig.CommandID, gprsFtpConfig.MessageID);
      // Layout from offset 3: 25 + 10 + 10 + 20 + 20, ending at byte 88.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsFtpConfig.Server, 25), command, offset, 25);
      offset += 25;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsFtpConfig.Login, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsFtpConfig.Password, 10), command, offset, 10);
      offset += 10;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsFtpConfig.ConfigPath, 20), command, offset, 20);
      offset += 20;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsFtpConfig.PutPath, 20), command, offset, 20);
      gprsFtpConfig.Source = GetMessageLevel0(GetMessageLevel1(command, gprsFtpConfig.ShortID), String.Empty);
      gprsFtpConfig.Message = Util.GetStringFromByteArray(gprsFtpConfig.Source);
      return gprsFtpConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS FTP Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsFtpConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации настроек FTP GPRS");
      query.CommandID = CommandDescriptor.GprsFtpConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Socket Config Set.
    /// </summary>
    /// <param name="gprsSocketConfig">Инициализированная сущность соответствующей команды GprsSocketConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsSocketConfigSet(GprsSocketConfig gprsSocketConfig)
    {
      if (gprsSocketConfig == null) throw new ArgumentNullException("gprsSocketConfig", "Не переданы настройки Socket GPRS gprsSocketConfig");
      string msg;
      if (!gprsSocketConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", gprsSocketConfig.GetType().Name, msg));
      gprsSocketConfig.CommandID = CommandDescriptor.GprsSocketConfigSet;
      byte[] command = GetCommandLevel3Template((byte)gprsSocketConfig.CommandID, gprsSocketConfig.MessageID);
      // Layout from offset 3: a 20-byte server field and a 2-byte port, ending at byte 25.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsSocketConfig.Server, 20), command, offset, 20);
      offset += 20;
      Util.FillCommandAttribute(Level4Converter.UShortToBytes(gprsSocketConfig.Port), command, offset, 2);
      gprsSocketConfig.Source = GetMessageLevel0(GetMessageLevel1(command, gprsSocketConfig.ShortID), String.Empty);
      gprsSocketConfig.Message = Util.GetStringFromByteArray(gprsSocketConfig.Source);
      return gprsSocketConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Socket Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsSocketConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос кофигурации настроек Socket GPRS");
      query.CommandID = CommandDescriptor.GprsSocketConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Provider Config Set.
    /// </summary>
    /// <param name="gprsProviderConfig">Инициализированная сущность соответствующей команды GprsProviderConfig.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsProviderConfigSet(GprsProviderConfig gprsProviderConfig)
    {
      if (gprsProviderConfig == null) throw new ArgumentNullException("gprsProviderConfig", "Не переданы настройки подключения к провайдеру GPRS gprsProviderConfig");
      string msg;
      if (!gprsProviderConfig.Validate(out msg)) throw new A1Exception(String.Format("A1_7. Не пройдена проверка правильности заполнения атрубутов сущности {0}: {1}.", gprsProviderConfig.GetType().Name, msg));
      gprsProviderConfig.CommandID = CommandDescriptor.GprsProviderConfigSet;
      byte[] command = GetCommandLevel3Template((byte)gprsProviderConfig.CommandID, gprsProviderConfig.MessageID);
      // Layout from offset 3: 50 + 25, ending at byte 78.
      int offset = 3;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsProviderConfig.InitString, 50), command, offset, 50);
      offset += 50;
      Util.FillCommandAttribute(Level4Converter.StringToBytes(gprsProviderConfig.Domain, 25), command, offset, 25);
      gprsProviderConfig.Source = GetMessageLevel0(GetMessageLevel1(command, gprsProviderConfig.ShortID), String.Empty);
      gprsProviderConfig.Message = Util.GetStringFromByteArray(gprsProviderConfig.Source);
      return gprsProviderConfig.Message;
    }

    /// <summary>
    /// Возвращает шифрованные пакеты протокола для команды GPRS Provider Config Query.
    /// </summary>
    /// <param name="query">Инициализированная сущность соответствующей команды SimpleQuery.</param>
    /// <returns>Строка c hex представлением пакетов команды.</returns>
    public static string EncodeGprsProviderConfigQuery(SimpleQuery query)
    {
      if (query == null) throw new ArgumentNullException("query", "Не передан запрос настроек подключения к провайдеру GPRS");
      query.CommandID = CommandDescriptor.GprsProviderConfigQuery;
      byte[] command = GetCommandLevel3Template((byte)query.CommandID, query.MessageID);
      query.Source = GetMessageLevel0(GetMessageLevel1(command, query.ShortID), String.Empty);
      query.Message = Util.GetStringFromByteArray(query.Source);
      return query.Message;
    }
  }
}
