/*
 * Reads the settings file into a case-insensitive key map, then copies known keys (or their
 * defaults) into typed properties; the DataBase* properties only forward to the fields of
 * dbSettings. LoadSettings must run before the properties hold file values. Until it does,
 * GetValue returns every defaultValue because the map starts empty. Keys the typed properties do
 * not cover stay reachable through GetValue.
 */
namespace RALRIRO.SrvKernel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using RALRIRO.SrvKernel.ErrorHandling;

    /// <summary>
    /// Service settings: "key = value" lines ('#' starts a comment) of Settings.ini in the
    /// application's base folder; the database part is kept in DbConnectionSettings.
    /// </summary>
    public static class SrvSettings
    {
        private static DbConnectionSettings dbSettings;

        /// <summary>
        /// Keys match regardless of case, so "debugmode" in the file sets DebugMode; LoadSettings
        /// replaces the whole map rather than adding to it.
        /// </summary>
        private static Dictionary<string, string> values =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Path of the settings file read by LoadSettings.
        /// </summary>
        public static string SettingsFilePath { get; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");

        public static string DataBaseHost
        {
            get { return dbSettings.Host; }
            set { dbSettings.Host = value; }
        }

        public static string DataBasePort
        {
            get { return Convert.ToString(dbSettings.Port); }
            // Convert.ToInt32 throws FormatException for a non-numeric value such as "33o6", and
            // that exception escapes LoadSettings; a null value becomes 0.
            set { dbSettings.Port = Convert.ToInt32(value); }
        }

        public static string DataBaseName
        {
            get { return dbSettings.Database; }
            set { dbSettings.Database = value; }
        }

        public static string DataBaseUser
        {
            get { return dbSettings.User; }
            set { dbSettings.User = value; }
        }

        public static string DataBasePassword
        {
            get { return dbSettings.Password; }
            set { dbSettings.Password = value; }
        }

        public static string DataBaseAdditionalOptions
        {
            get { return dbSettings.AdditionalOptions; }
            set { dbSettings.AdditionalOptions = value; }
        }

        public static bool DebugMode { get; set; }

        public static string ServiceName { get; set; }

        /// <summary>
        /// Reads the settings file; a missing file throws Srv_30.
        /// </summary>
        public static void LoadSettings()
        {
            if (!File.Exists(SettingsFilePath))
            {
                throw new ApplicationException(String.Format(AppError.SETTINGS_FILE_NOT_FOUND, SettingsFilePath));
            }

            // Parsing into a new map and swapping it in only at the end leaves the previous values
            // in place if reading the file throws.
            Dictionary<string, string> read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(SettingsFilePath))
            {
                // Everything after the first '#' is dropped, even inside a value:
                // "DataBasePassword = a#b" gives "a".
                int comment = line.IndexOf('#');
                string text = comment < 0 ? line : line.Substring(0, comment);
                int eq = text.IndexOf('=');
                // Lines with no '=', or with '=' first (an empty key), are skipped; a repeated key
                // keeps its last value.
                if (eq > 0)
                {
                    read[text.Substring(0, eq).Trim()] = text.Substring(eq + 1).Trim();
                }
            }
            values = read;

            DataBaseHost = GetValue("DataBaseHost", "127.0.0.1");
            DataBasePort = GetValue("DataBasePort", "3306");
            DataBaseName = GetValue("DataBaseName", "");
            DataBaseUser = GetValue("DataBaseUser", "");
            DataBasePassword = GetValue("DataBasePassword", "");
            DataBaseAdditionalOptions = GetValue("DataBaseAdditionalOptions", "");
            // Convert.ToBoolean accepts only "true" or "false" in any case; any other text throws
            // FormatException.
            DebugMode = Convert.ToBoolean(GetValue("DebugMode", "false"));
            ServiceName = GetValue("ServiceName", "");
        }

        /// <summary>
        /// Value of a key from the settings file, or defaultValue when the key is absent.
        /// </summary>
        public static string GetValue(string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
