using System;
using System.Linq;
using RALRIRO.Protocol.A1;

namespace RALRIRO.Tests
{
    /// <summary>
    /// Data the tests build: a tracker's 64-byte GPS record and a tracker's answer to an A1 frame.
    /// </summary>
    public static class TestData
    {
        /// <summary>A 64-byte tracker record: valid fix, 5 satellites, log id = logId.</summary>
        public static byte[] Record(int logId)
        {
            byte[] p = new byte[64];
            BitConverter.GetBytes(logId).CopyTo(p, 0);
            BitConverter.GetBytes(1600000000 + logId).CopyTo(p, 4);
            BitConverter.GetBytes(556000000).CopyTo(p, 8);
            BitConverter.GetBytes(376000000).CopyTo(p, 12);
            BitConverter.GetBytes((short)40).CopyTo(p, 16);
            p[20] = 0x85;
            p[62] = 1;
            return p;
        }

        /// <summary>The frame as the tracker answers it: same payload, answer code, new CRC.</summary>
        public static byte[] AsAnswer(byte[] frame, byte code)
        {
            byte[] answer = (byte[])frame.Clone();
            byte[] level1 = new byte[144];
            Array.Copy(answer, 16, level1, 0, 144);
            byte[] level3 = Level1Converter.Decode6BitTo8(level1.Skip(8).ToArray());
            level3[0] = code;
            Array.Copy(Level1Converter.Encode8BitTo6(level3), 0, level1, 8, 136);
            level1[7] = Level1Converter.ValueToSymbol(RALRIRO.Protocol.A1.Util.CalculateLevel1CRC(level1, 0, 136));
            Array.Copy(level1, 0, answer, 16, 144);
            return answer;
        }
    }
}
