// Stand-in for the outside library RW_Log (not available): only the member the project calls.
using System;
using System.IO;

namespace RW_Log
{
    /// <summary>
    /// Writes diagnostic lines of a log category to RW_Log.log in the application's base folder.
    /// Called inside catch/finally blocks, so it never throws.
    /// </summary>
    public static class ExecuteLogging
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Appends one line "time [category] message" to the log file; failures are swallowed.
        /// </summary>
        public static void Log(string category, string message)
        {
            try
            {
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RW_Log.log"),
                        String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, category, message, Environment.NewLine));
                }
            }
            catch
            {
            }
        }
    }
}
