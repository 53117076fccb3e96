namespace RALRIRO.SrvKernel.Logging
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Пишет сообщения с отметкой времени в файл лога за текущие сутки (папка Log рядом с
    /// программой) и удаляет старые файлы лога.
    /// </summary>
    internal class FileLogger : ILogger
    {
        /// <summary>
        /// Log files older than this many days are deleted by CleanOldInformation.
        /// </summary>
        private const int KEEP_DAYS = 30;

        private static readonly object sync = new object();

        public void Write(string message)
        {
            DateTime now = DateTime.Now;
            string line = String.Format("{0:dd.MM.yyyy HH:mm:ss.fff} {1}{2}", now, message, Environment.NewLine);
            lock (sync)
            {
                Directory.CreateDirectory(GetLogPath());
                // Shared for reading and writing: under Mono a reader of the log that stays open would
                // otherwise keep the previous write's FileShare.Read and refuse the next write.
                using (var stream = new FileStream(Path.Combine(GetLogPath(), now.ToString("yyyy-MM-dd") + ".log"),
                    FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    writer.Write(line);
                }
            }
        }

        public void CleanOldInformation()
        {
            if (!Directory.Exists(GetLogPath()))
            {
                return;
            }
            lock (sync)
            {
                foreach (string file in Directory.GetFiles(GetLogPath(), "*.log"))
                {
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-KEEP_DAYS))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        public string GetLogPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
        }
    }
}
