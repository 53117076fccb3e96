/*
 * Round-trip tests of the A1 frame codec, built on two hand-made helpers: Level3 checks a hex
 * frame's level-0/1 wrapping and returns its 102 level-3 bytes, and Frame does the reverse,
 * wrapping level-3 bytes into a 160-byte frame. Send-side tests build each command entity with
 * EncodeNew and inspect the Encoder's output through Level3. Receive-side tests build answer
 * payloads with AnswerLevel3, or reuse a set command's payload, wrap them with Frame and pass them
 * to Decoder.DecodeMessage. Error tests corrupt one part of a Frame result and expect the matching
 * A1 error code at the start of the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RALRIRO.Protocol.A1;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.Protocol.A1.Error;
using Xunit;

namespace A1.Tests
{
    public class A1ProtocolTests
    {
        /// <summary>
        /// Four characters, because Level3 reads the short id from level-1 bytes 3 to 6 and Frame
        /// writes one symbol per character there.
        /// </summary>
        const string ShortId = "A7z0";
        /// <summary>
        /// Carried in level-3 bytes 1 and 2 of every frame; Level3 callers and AnswerLevel3 read
        /// and write it there.
        /// </summary>
        const ushort MsgId = 0x1234;

        // A filled entity for each database command code that MsgHandler encodes (10-17, 3x, 5x, 7x).
        static CommonDescription Entity(int code)
        {
            switch (code)
            {
                case 10: return new MessageToDriver { Text = "Привет, водитель_1" };
                case 11: return new SmsAddrConfig { DsptEmailGprs = "disp@example.org", DsptEmailSMS = "sms@ex.org", SmsCentre = "+7901000001", SmsDspt = "89010002", SmsEmailGate = "1234" };
                case 12: return new PhoneNumberConfig { NumberAccept1 = "+7901000011", NumberAccept2 = "222", NumberAccept3 = "", NumberDspt = "89010004", Name1 = "Иван", Name2 = "Petr_2", Name3 = "N3", NumberSOS = "112" };
                case 13: return new EventConfig { SpeedChange = -5, CourseBend = 45, Distance1 = 100, Distance2 = 65535, EventMask = Enumerable.Range(1, 32).Select(i => (ushort)(i * 1000)).ToArray(), MinSpeed = 250, Timer1 = 1, Timer2 = 300 };
                case 14: return new UniqueConfig { DispatcherID = "D001", Password = "pass1234", TmpPassword = "tmp" };
                case 15:
                    var zones = new ZoneConfig();
                    zones.AddZone(new Zone(new ZoneMask(1, 0, 1, 1), Enumerable.Range(1, 4).Select(i => new ZonePoint(550000000 + i * 10, -370000000 - i * 10)).ToArray()));
                    zones.AddZone(new Zone(new ZoneMask(0, 1, 0, 0), Enumerable.Range(1, 3).Select(i => new ZonePoint(i * 100, i * 200)).ToArray()));
                    return zones;
                case 17: return new IdConfig { DevIdShort = "A7z0", DevIdLong = "LONGID0123456789", ModuleIdGps = "GPS1", ModuleIdGsm = "GSM2", ModuleIdRf = "RF3", ModuleIdSs = "SS4", VerProtocolLong = "A1 v1.0", VerProtocolShort = "V1" };
                case 36: return new DataGpsQuery { CheckMask = 0xFFFFFFFF, WhatSend = 0x3FF, StartTime = 1300000000, StartLatitude = -550000001, EndLogId = 77, LogId5 = 5 };
                case 50: return new GprsBaseConfig { Mode = 0xABCD, ApnServer = "internet.example.net", ApnLogin = "gdata", ApnPassword = "gdata", DnsServer = "192.168.100.200", DialNumber = "*99***1#", GprsLogin = "user", GprsPassword = "pw" };
                case 51: return new GprsEmailConfig { SmtpServer = "smtp.example.org", SmtpLogin = "s", SmtpPassword = "sp", Pop3Server = "pop3.example.org", Pop3Login = "p", Pop3Password = "pp" };
                case 52: return new GprsSocketConfig { Server = "tracker.example.org", Port = 20100 };
                case 53: return new GprsFtpConfig { Server = "ftp.example.org", Login = "l", Password = "p", ConfigPath = "/cfg", PutPath = "/put/data" };
                case 54: return new GprsProviderConfig { InitString = "AT+CGDCONT=1,\"IP\",\"internet\"", Domain = "example.org" };
                // Query commands and any other code fall back to an empty SimpleQuery, which is
                // all their encoders take.
                default: return new SimpleQuery();
            }
        }

        /// <summary>
        /// Returns one hex frame per packet; only code 15 (zone set) yields several, so each case
        /// except 15 wraps its single frame in an array.
        /// </summary>
        static string[] Encode(CommonDescription e, int code)
        {
            switch (code)
            {
                case 10: return new[] { Encoder.EncodeMessageToDriver((MessageToDriver)e) };
                case 11: return new[] { Encoder.EncodeSmsAddrConfigSet((SmsAddrConfig)e) };
                case 12: return new[] { Encoder.EncodePhoneNumberConfigSet((PhoneNumberConfig)e) };
                case 13: return new[] { Encoder.EncodeEventConfigSet((EventConfig)e) };
                case 14: return new[] { Encoder.EncodeUniqueConfigSet((UniqueConfig)e) };
                case 15: return Encoder.EncodeZoneConfigSet((ZoneConfig)e);
                case 17: return new[] { Encoder.EncodeIdConfigSet((IdConfig)e) };
                case 31: return new[] { Encoder.EncodeSmsAddrConfigQuery((SimpleQuery)e) };
                case 32: return new[] { Encoder.EncodePhoneNumberConfigQuery((SimpleQuery)e) };
                case 33: return new[] { Encoder.EncodeEventConfigQuery((SimpleQuery)e) };
                case 34: return new[] { Encoder.EncodeUniqueConfigQuery((SimpleQuery)e) };
                case 36: return new[] { Encoder.EncodeDataGpsQuery((DataGpsQuery)e) };
                case 37: return new[] { Encoder.EncodeIdConfigQuery((SimpleQuery)e) };
                case 50: return new[] { Encoder.EncodeGprsBaseConfigSet((GprsBaseConfig)e) };
                case 51: return new[] { Encoder.EncodeGprsEmailConfigSet((GprsEmailConfig)e) };
                case 52: return new[] { Encoder.EncodeGprsSocketConfigSet((GprsSocketConfig)e) };
                case 53: return new[] { Encoder.EncodeGprsFtpConfigSet((GprsFtpConfig)e) };
                case 54: return new[] { Encoder.EncodeGprsProviderConfigSet((GprsProviderConfig)e) };
                case 70: return new[] { Encoder.EncodeGprsBaseConfigQuery((SimpleQuery)e) };
                case 71: return new[] { Encoder.EncodeGprsEmailConfigQuery((SimpleQuery)e) };
                case 74: return new[] { Encoder.EncodeGprsProviderConfigQuery((SimpleQuery)e) };
                default: throw new ArgumentException("code");
            }
        }

        /// <summary>
        /// ShortID and MessageID are set before encoding because the frames carry them and the
        /// tests assert them after decoding.
        /// </summary>
        static string[] EncodeNew(int code, out CommonDescription e)
        {
            e = Entity(code);
            e.ShortID = ShortId;
            e.MessageID = MsgId;
            return Encode(e, code);
        }

        // Checks a hex frame at level 0/1 (length, start marker, length symbol, CRC, short id) and returns its level-3 bytes.
        static byte[] Level3(string hex)
        {
            byte[] l0 = Level1Converter.StringToByteArray(hex);
            // A frame is 14 spaces, two 0x25 marker bytes and 144 level-1 symbols: 14 + 2 + 144 =
            // 160.
            Assert.Equal(160, l0.Length);
            int start;
            Assert.True(Util.FindMessageStart(l0, out start));
            Assert.Equal(14, start);
            // Skipping 16 bytes drops the spaces and both marker bytes, so l1 starts at the first
            // level-1 symbol.
            byte[] l1 = l0.Skip(16).ToArray();
            // The length symbol counts payload symbols in fours: value 0x22 = 34, and 34 << 2 =
            // 136.
            Assert.Equal(136, Level1Converter.SymbolToValue(l1[2]) << 2);
            Assert.Equal(Util.CalculateLevel1CRC(l1, 0, 136), Level1Converter.SymbolToValue(l1[7]));
            Assert.Equal(ShortId, Level1Converter.BytesToString(l1.Skip(3).Take(4).ToArray()));
            // Symbols from index 8 onward are the 6-bit payload: 136 symbols × 6 bits = 816 bits =
            // 102 bytes.
            byte[] l3 = Level1Converter.Decode6BitTo8(l1.Skip(8).ToArray());
            Assert.Equal(102, l3.Length);
            return l3;
        }

        // Wraps level-3 bytes into a 160-byte level-0 frame the way the Encoder does.
        static byte[] Frame(byte[] l3)
        {
            // 144 = 8 header symbols plus the 136 payload symbols that Encode8BitTo6 makes from
            // 102 bytes.
            byte[] l1 = new byte[144];
            l1[0] = l1[1] = Level1Converter.ValueToSymbol(0);
            l1[2] = Level1Converter.ValueToSymbol(0x22);
            for (int i = 0; i < 4; i++) l1[3 + i] = Level1Converter.ValueToSymbol((byte)ShortId[i]);
            Array.Copy(Level1Converter.Encode8BitTo6(l3), 0, l1, 8, 136);
            // The CRC symbol is written last, once the header and payload are in place, and is
            // computed over the same range that Level3 checks.
            l1[7] = Level1Converter.ValueToSymbol(Util.CalculateLevel1CRC(l1, 0, 136));
            return Enumerable.Repeat((byte)' ', 14).Concat(new byte[] { 0x25, 0x25 }).Concat(l1).ToArray();
        }

        static byte[] AnswerLevel3(byte code, params byte[][] fields)
        {
            // Unused bytes hold the filler 0x5F, the same filler the zone packet shows for unused
            // slots.
            byte[] l3 = Enumerable.Repeat((byte)0x5F, 102).ToArray();
            l3[0] = code;
            Array.Copy(Level4Converter.UShortToBytes(MsgId), 0, l3, 1, 2);
            // Fields are packed one after another from byte 3; their total must fit in the 99
            // bytes left after the code and the message id.
            Array.Copy(fields.SelectMany(f => f).ToArray(), 0, l3, 3, fields.Sum(f => f.Length));
            return l3;
        }

        [Theory]
        [InlineData(10)] [InlineData(11)] [InlineData(12)] [InlineData(13)] [InlineData(14)] [InlineData(15)] [InlineData(17)]
        [InlineData(31)] [InlineData(32)] [InlineData(33)] [InlineData(34)] [InlineData(36)] [InlineData(37)]
        [InlineData(50)] [InlineData(51)] [InlineData(54)] [InlineData(70)] [InlineData(71)] [InlineData(74)]
        public void EncoderFrameOfEachSentCommandDecodesAtLevel1(int code)
        {
            CommonDescription e;
            string[] frames = EncodeNew(code, out e);
            // Zone set is the only command that needs several packets, here 25; every other code
            // gives exactly one.
            Assert.Equal(code == 15 ? 25 : 1, frames.Length);
            Assert.Equal(code, (int)e.CommandID);
            foreach (string frame in frames)
            {
                byte[] l3 = Level3(frame);
                Assert.Equal(code, l3[0]);
                Assert.Equal(MsgId, Level4Converter.BytesToUShort(l3, 1));
            }
            // For single-frame commands the Encoder also stores its frame on the entity, both as
            // Message and as the Source bytes.
            if (code != 15)
            {
                Assert.Equal(frames[0], e.Message);
                Assert.Equal(frames[0], Util.GetStringFromByteArray(e.Source));
            }
        }

        [Fact]
        public void ZoneConfigSetSpreadsZonesOverItsPackets()
        {
            CommonDescription e;
            byte[][] l3 = EncodeNew(15, out e).Select(Level3).ToArray();
            ZoneConfig zones = (ZoneConfig)e;
            // Packet 0: set id, option, zone count, index of each zone's last point in the flat list, filler for unused zones.
            Assert.Equal(new byte[] { 1, 0, 2, 3, 6, 0x5F }, l3[0].Skip(3).Take(6).ToArray());
            // Packets 1-23: type 3, number, then (longitude/10, latitude/10) per point; the list is padded with (0, 0).
            Assert.Equal(Enumerable.Range(1, 23), l3.Skip(1).Take(23).Select(p => (int)p[4]));
            Assert.Equal(3, l3[1][3]);
            // The first point of zone 1 (i = 1) is (550000010, -370000010); divided by 10, its
            // longitude -37000001 comes first at byte 5 and its latitude 55000001 follows at byte
            // 9.
            Assert.Equal(-37000001, Level4Converter.BytesToInt(l3[1], 5));
            Assert.Equal(55000001, Level4Converter.BytesToInt(l3[1], 9));
            // Points take 8 bytes from byte 5, so point 6, the third of zone 2 (300, 600), has its
            // longitude 600 / 10 = 60 at 6 × 8 + 5 = 53; point 7 is (0, 0) padding.
            Assert.Equal(60, Level4Converter.BytesToInt(l3[1], 6 * 8 + 5));
            Assert.Equal(0, Level4Converter.BytesToInt(l3[1], 7 * 8 + 5));
            // Packet 24: type 4, 3 points, 64 masks, ZoneMsgID and the zone CRC.
            Assert.Equal(4, l3[24][3]);
            // The mask list starts at byte 29: one mask per zone, then 0 for the first unused
            // slot.
            Assert.Equal(new byte[] { Util.GetMaskForZone(1, 0, 1, 1), Util.GetMaskForZone(0, 1, 0, 0), 0 }, l3[24].Skip(29).Take(3).ToArray());
            Assert.Equal(Util.CalculateZoneConfigCRC(zones), Level4Converter.BytesToInt(l3[24], 97));
        }

        [Theory]
        // One code of each pair that shares a Decoder branch (21/41, ..., 64/84).
        [InlineData(21)] [InlineData(22)] [InlineData(23)] [InlineData(24)] [InlineData(27)]
        [InlineData(60)] [InlineData(61)] [InlineData(62)] [InlineData(63)] [InlineData(64)]
        public void ConfigAnswerDecodesToItsEntityWithTheFieldsPutIn(int answer)
        {
            // The answer carries the same data layout as its set command, so the set frame's level 3 is re-sent under the answer code.
            CommonDescription sent;
            // The set code comes from the answer code; for example 21 % 20 + 10 = 11 (SMS
            // addresses), 27 gives 17, and 64 % 20 + 50 = 54. The paired code 41 maps to 11 as
            // well.
            byte[] l3 = Level3(EncodeNew(answer % 20 + (answer < 60 ? 10 : 50), out sent)[0]);
            l3[0] = (byte)answer;
            // This test uses the byte-array overload of DecodeMessage;
            // ZoneConfirmAndGpsAnswersDecode also feeds the string form.
            CommonDescription got = Decoder.DecodeMessage(Frame(l3));
            Assert.IsType(sent.GetType(), got);
            Assert.Equal(answer, (int)got.CommandID);
            Assert.Equal(MsgId, got.MessageID);
            Assert.Equal(ShortId, got.ShortID);
            Assert.Equal(Util.GetStringFromByteArray(got.Source), got.Message);
            // DeclaredOnly limits the loop to the entity's own fields; the inherited CommandID,
            // MessageID and ShortID are asserted just above.
            foreach (PropertyInfo p in sent.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Ordinal comparison: xunit's object comparison treats strings differing only in '\0' padding as equal.
                object a = p.GetValue(sent), b = p.GetValue(got);
                // EventMask is a ushort array, which Equals would compare by reference, so arrays
                // are compared element by element.
                Assert.True(a is ushort[] ? ((ushort[])a).SequenceEqual((ushort[])b) : Equals(a, b), p.Name + ": " + a + " / " + b);
            }
        }

        // DataGpsAnswer has no read accessor (nothing in the program reads the records), so the test reads its private list.
        static List<DataGps> Items(DataGpsAnswer answer)
        {
            return (List<DataGps>)typeof(DataGpsAnswer).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(answer);
        }

        [Fact]
        public void ZoneConfirmAndGpsAnswersDecode()
        {
            // Answer 25 carries ZoneMsgID as a 4-byte int, followed by the zone state and the
            // result byte.
            var confirm = (ZoneConfigConfirm)Decoder.DecodeMessage(Util.GetStringFromByteArray(Frame(AnswerLevel3(25, Level4Converter.IntToBytes(-123456), new byte[] { 7, 1 }))));
            Assert.Equal(CommandDescriptor.SetZonesStateAnswer, confirm.CommandID);
            Assert.Equal(new object[] { -123456, (byte)7, (byte)1 }, new object[] { confirm.ZoneMsgID, confirm.ZoneState, confirm.Result });

            // All 11 field groups (40 bytes per record), two records: a valid one and one outside the coordinate range.
            Func<int, byte, byte[]> record = (lat, flags) => new[] {
                Level4Converter.IntToBytes(1300000000), Level4Converter.IntToBytes(lat), Level4Converter.IntToBytes(-3700000),
                new byte[] { 10, 20, 30 }, Level4Converter.IntToBytes(99), new[] { flags }, Level4Converter.UIntToBytes(0x80000001),
                new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, Level4Converter.UShortToBytes(1), Level4Converter.UShortToBytes(2),
                Level4Converter.UShortToBytes(3), Level4Converter.UShortToBytes(65535) }.SelectMany(b => b).ToArray();
            // Codes 46 and 49 go through the same GPS-answer path, so the same payload is checked
            // under both.
            foreach (byte code in new byte[] { 46, 49 })
            {
                // WhatWrite 0x07FF sets 11 bits, one per field group, so each record is the full
                // 40 bytes: 4+4+4 for time and coordinates, 3 for altitude, direction and speed, 4
                // log id, 1 flags, 4 events, 8 sensors and 4 × 2 counters. The byte 2 that follows
                // is the record count.
                var answer = (DataGpsAnswer)Decoder.DecodeMessage(Frame(AnswerLevel3(code, Level4Converter.UShortToBytes(0x07FF), new byte[] { 2 }, record(5000000, 8), record(5500000, 8))));
                Assert.Equal(code, (byte)answer.CommandID);
                Assert.Equal(0x07FF, answer.WhatWrite);
                var items = Items(answer);
                Assert.Equal(2, items.Count);
                DataGps d = items[0];
                // Coordinates come back multiplied by 10: latitude 5000000 becomes 50000000 and
                // longitude -3700000 becomes -37000000; flags 8 marks the record valid.
                Assert.Equal(new object[] { 1300000000, 50000000, -37000000, (byte)10, (byte)20, (byte)30, 99, (byte)8, 0x80000001u, (byte)1, (byte)8, (ushort)1, (ushort)65535, true },
                    new object[] { d.Time, d.Latitude, d.Longitude, d.Altitude, d.Direction, d.Speed, d.LogID, d.Flags, d.Events, d.Sensor1, d.Sensor8, d.Counter1, d.Counter4, d.Valid });
                // The second record's latitude 5500000 × 10 = 55000000 lies outside the accepted
                // range, so the record is decoded but marked invalid.
                Assert.False(items[1].Valid);
            }

            // Only Time and Flags sent: records are 5 bytes long; no GPS-correct flag means invalid.
            var small = (DataGpsAnswer)Decoder.DecodeMessage(Frame(AnswerLevel3(46, Level4Converter.UShortToBytes(0x81), new byte[] { 2, 1, 0, 0, 0, 8, 2, 0, 0, 0, 0 })));
            var smallItems = Items(small);
            Assert.Equal(new[] { 1, 2 }, smallItems.Select(i => i.Time));
            Assert.Equal(new[] { true, false }, smallItems.Select(i => i.Valid));
        }

        [Theory]
        [InlineData("crc", "A1_4")]
        [InlineData("short", "A1_1")]
        [InlineData("command", "A1_5")]
        [InlineData("nomarker", "A1_2")]
        [InlineData("marker", "A1_3")]
        [InlineData("l1length", "A1_6")]
        public void BadFrameGivesItsA1Error(string fault, string error)
        {
            // A valid answer (code 24 with a 4-byte id) that each case damages in exactly one
            // place, so only one check can fail.
            byte[] l3 = AnswerLevel3(24, Level4Converter.StringToBytes("D001", 4));
            // 31 is a command sent to the device, not an answer, so the decoder has no branch for
            // it.
            if (fault == "command") l3[0] = 31;
            byte[] frame = Frame(l3);
            switch (fault)
            {
                // Byte 23 is level-1 symbol 7, the CRC; adding 1 and masking with 0x3F keeps a
                // valid 6-bit symbol that no longer matches.
                case "crc": frame[16 + 7] = Level1Converter.ValueToSymbol((byte)((Level1Converter.SymbolToValue(frame[23]) + 1) & 0x3F)); break;
                case "short": frame = frame.Take(159).ToArray(); break;
                case "nomarker": frame[15] = (byte)' '; break;
                // The marker pair moves from bytes 14 and 15 to bytes 5 and 6, so the start is
                // still found, but at the wrong position.
                case "marker": frame[14] = (byte)' '; frame[5] = frame[6] = 0x25; break;
                // A length symbol of 0x21 declares 33 × 4 = 132 payload symbols instead of 136.
                case "l1length": frame[16 + 2] = Level1Converter.ValueToSymbol(0x21); break;
            }
            A1Exception ex = Assert.Throws<A1Exception>(() => Decoder.DecodeMessage(frame));
            // The error code is followed by a period, so "A1_1" cannot match a message that starts
            // with "A1_10".
            Assert.StartsWith(error + ".", ex.Message);
        }

        [Fact]
        public void EncoderRejectsEntitiesThatFailValidation()
        {
            var tooMany = new ZoneConfig { ShortID = ShortId };
            // 200 + 57 = 257 points in total, more than the zone packets can carry.
            tooMany.AddZone(new Zone(new ZoneMask(0, 0, 0, 0), new ZonePoint[200]));
            tooMany.AddZone(new Zone(new ZoneMask(0, 0, 0, 0), new ZonePoint[57]));
            Action[] encodes = {
                () => Encoder.EncodeMessageToDriver(new MessageToDriver { ShortID = ShortId, Text = new string('x', 80) }),
                () => Encoder.EncodeZoneConfigSet(tooMany),
            };
            foreach (Action encode in encodes)
            {
                Assert.StartsWith("A1_7.", Assert.Throws<A1Exception>(encode).Message);
            }
        }
    }
}
