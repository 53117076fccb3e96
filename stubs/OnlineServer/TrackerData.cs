// Plain stand-in for the telematics (Online) server, which can't be had here. Built on the
// project's own ServerSocket (001) and the Online packet classes (003), which assemble and parse
// every packet. This file: the tracker data it serves, read from the data folder (format in
// Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using RALRIRO.Protocol.A1;

namespace OnlineServer
{
    /// <summary>
    /// One tracker's data from its file in the data folder: the records the server holds (by
    /// server packet id), the ids of those pushed online after login, and its answers to commands.
    /// </summary>
    internal class TrackerData
    {
        private const int RECORD_LENGTH = 64;

        public string Id;
        public SortedDictionary<long, byte[]> Records = new SortedDictionary<long, byte[]>();
        public List<long> Online = new List<long>();
        /// <summary>
        /// Answer frames in the order the tracker gives them; null stands for a failed command.
        /// </summary>
        private Queue<byte[]> answers = new Queue<byte[]>();

        /// <summary>
        /// Takes the tracker's next answer to a command: its A1 frame (empty when none is left) and
        /// the answer code (1: the command failed).
        /// </summary>
        public byte[] NextAnswer(out byte answerCode)
        {
            lock (answers)
            {
                byte[] frame = answers.Count > 0 ? answers.Dequeue() : new byte[0];
                answerCode = (byte)(frame == null ? 1 : 0);
                return frame ?? new byte[0];
            }
        }

        /// <summary>
        /// Reads every *.txt file of the folder, one tracker per file, keyed by the tracker id.
        /// </summary>
        public static Dictionary<string, TrackerData> Load(string dir)
        {
            Dictionary<string, TrackerData> trackers = new Dictionary<string, TrackerData>();
            foreach (string file in Directory.GetFiles(dir, "*.txt"))
            {
                TrackerData t = new TrackerData();
                t.Id = Path.GetFileNameWithoutExtension(file);
                if (t.Id.Length != 4)
                    throw new FormatException(string.Format("{0}: the tracker id (file name) must have 4 characters.", file));
                string[] lines = File.ReadAllLines(file);
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (line.IndexOf('#') >= 0) line = line.Substring(0, line.IndexOf('#'));
                    string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length == 0) continue;
                    if ((f[0] == "record" || f[0] == "online") && f.Length == 3)
                    {
                        long id = long.Parse(f[1]);
                        byte[] record = FromHex(f[2]);
                        if (record.Length != RECORD_LENGTH)
                            throw new FormatException(string.Format("{0}:{1}: a record has {2} bytes.", file, i + 1, RECORD_LENGTH));
                        t.Records[id] = record;
                        if (f[0] == "online") t.Online.Add(id);
                    }
                    else if (f[0] == "answer" && f.Length == 2)
                        t.answers.Enqueue(f[1] == "error" ? null : FromHex(f[1]));
                    else
                        throw new FormatException(string.Format("{0}:{1}: unknown line \"{2}\".", file, i + 1, lines[i]));
                }
                trackers.Add(t.Id, t);
            }
            return trackers;
        }

        private static byte[] FromHex(string hex)
        {
            if (hex.Length % 2 != 0) throw new FormatException("odd number of hex digits: " + hex);
            return Level1Converter.StringToByteArray(hex);
        }
    }
}
