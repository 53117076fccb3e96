using System;

using RALRIRO.Proxy;
using RALRIRO.SrvKernel;

namespace RALRIRO.TDataMngrLib
{
    /// <summary>
    /// Settings of the connection to the telematics server: server, login and password come from
    /// the database (ServiceInit, loaded by the controller), the answer timeout and the proxy from
    /// the service's settings file.
    /// </summary>
    public static class TSettings
    {
        public static string ServerHost { get; set; }

        public static int ServerPort { get; set; }

        public static string User { get; set; }

        public static string Password { get; set; }

        /// <summary>
        /// Время ожидания ответа сервера, мс.
        /// </summary>
        public static int SrvAnswerTimeout { get; set; }

        public static bool ProxyEnabled { get; set; }

        public static ProxyType ProxyProtocolType { get; set; }

        public static string ProxyHost { get; set; }

        public static int ProxyPort { get; set; }

        public static string ProxyLogin { get; set; }

        public static string ProxyPassword { get; set; }

        /// <summary>
        /// Время ожидания ответа прокси, с.
        /// </summary>
        public static int ProxyAnswerTimeout { get; set; }

        /// <summary>
        /// Reads the answer timeout and the proxy keys of the settings file (SrvSettings).
        /// </summary>
        public static void LoadSettings()
        {
            SrvAnswerTimeout = Convert.ToInt32(SrvSettings.GetValue("SrvAnswerTimeout", "30000"));
            ProxyEnabled = Convert.ToBoolean(SrvSettings.GetValue("ProxyEnabled", "false"));
            ProxyProtocolType = (ProxyType)Enum.Parse(typeof(ProxyType), SrvSettings.GetValue("ProxyType", "Http"), true);
            ProxyHost = SrvSettings.GetValue("ProxyHost", "");
            ProxyPort = Convert.ToInt32(SrvSettings.GetValue("ProxyPort", "3128"));
            ProxyLogin = SrvSettings.GetValue("ProxyLogin", "");
            ProxyPassword = SrvSettings.GetValue("ProxyPassword", "");
            ProxyAnswerTimeout = Convert.ToInt32(SrvSettings.GetValue("ProxyAnswerTimeout", "30"));
        }
    }
}
