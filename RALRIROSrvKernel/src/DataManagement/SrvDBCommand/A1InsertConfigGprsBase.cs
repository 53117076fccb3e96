using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет основные настройки GPRS, пришедшие от телетрека, в таблицу ConfigGprsBase
    /// </summary>
    internal class A1InsertConfigGprsBase : A1InsertConfigDbCommand
    {
        /// <summary>
        /// ID is taken from the teletrack's ConfigMain row. When the teletrack has none, COALESCE
        /// stores -1. LIMIT 1 keeps the subquery scalar if several rows match.
        /// </summary>
        private const string QUERY =
              "INSERT INTO ConfigGprsBase "
            + "(Name, Descr, Message_ID, Mode, Apnserv, Apnun, Apnpw, Dnsserv1, Dialn1, Ispun, Isppw, ID) "
            + "VALUES (?Name, ?Descr, ?Message_ID, ?Mode, ?Apnserv, ?Apnun, ?Apnpw, ?Dnsserv1, ?Dialn1, ?Ispun, ?Isppw, "
            + " COALESCE((SELECT ConfigGprsBase_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigGprsBase(string connectionString)
            : base(connectionString, QUERY)
        {
            // These names must match the placeholders in QUERY and the keys SetConfig looks up.
            AddParameters(MySqlDbType.UInt16, "?Mode");
            AddParameters(MySqlDbType.String, "?Apnserv", "?Apnun", "?Apnpw", "?Dnsserv1", "?Dialn1", "?Ispun", "?Isppw");
        }

        protected override void SetConfig(object configObject)
        {
            // Any other config type throws InvalidCastException.
            GprsBaseConfig config = (GprsBaseConfig)configObject;
            MyDbCommand.Parameters["?Mode"].Value = config.Mode;
            MyDbCommand.Parameters["?Apnserv"].Value = config.ApnServer;
            MyDbCommand.Parameters["?Apnun"].Value = config.ApnLogin;
            MyDbCommand.Parameters["?Apnpw"].Value = config.ApnPassword;
            MyDbCommand.Parameters["?Dnsserv1"].Value = config.DnsServer;
            MyDbCommand.Parameters["?Dialn1"].Value = config.DialNumber;
            MyDbCommand.Parameters["?Ispun"].Value = config.GprsLogin;
            MyDbCommand.Parameters["?Isppw"].Value = config.GprsPassword;
        }
    }
}
