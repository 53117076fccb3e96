/*
 * Stores the GPRS Email settings a tracker reported as a new ConfigGprsEmail row: the constructor
 * registers six string parameters, and SetConfig copies the GprsEmailConfig fields into them
 * before the command runs.
 */
using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет настройки GPRS Email, пришедшие от телетрека, в таблицу ConfigGprsEmail
    /// </summary>
    internal class A1InsertConfigGprsEmail : A1InsertConfigDbCommand
    {
        /// <summary>
        /// ID gets the ConfigGprsEmail_ID of the tracker's ConfigMain row, and COALESCE gives -1
        /// when there is none; for example, Mobitel 7 with no ConfigMain row yields ID = -1.
        /// </summary>
        private const string QUERY =
              "INSERT INTO ConfigGprsEmail "
            + "(Name, Descr, Message_ID, Smtpserv, Smtpun, Smtppw, Pop3serv, Pop3un, Pop3pw, ID) "
            + "VALUES (?Name, ?Descr, ?Message_ID, ?Smtpserv, ?Smtpun, ?Smtppw, ?Pop3serv, ?Pop3un, ?Pop3pw, "
            + " COALESCE((SELECT ConfigGprsEmail_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigGprsEmail(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.String, "?Smtpserv", "?Smtpun", "?Smtppw", "?Pop3serv", "?Pop3un", "?Pop3pw");
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object other than a GprsEmailConfig, and
        /// the values are stored as given.
        /// </summary>
        protected override void SetConfig(object configObject)
        {
            GprsEmailConfig config = (GprsEmailConfig)configObject;
            MyDbCommand.Parameters["?Smtpserv"].Value = config.SmtpServer;
            MyDbCommand.Parameters["?Smtpun"].Value = config.SmtpLogin;
            MyDbCommand.Parameters["?Smtppw"].Value = config.SmtpPassword;
            MyDbCommand.Parameters["?Pop3serv"].Value = config.Pop3Server;
            MyDbCommand.Parameters["?Pop3un"].Value = config.Pop3Login;
            MyDbCommand.Parameters["?Pop3pw"].Value = config.Pop3Password;
        }
    }
}
