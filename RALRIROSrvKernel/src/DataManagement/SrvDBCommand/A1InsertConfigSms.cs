/*
 * Stores the SMS settings a tracker reported as a new ConfigSms row; the constructor registers
 * five string parameters that SetConfig fills from an SmsAddrConfig.
 */
using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет настройки SMS, пришедшие от телетрека, в таблицу ConfigSms
    /// </summary>
    internal class A1InsertConfigSms : A1InsertConfigDbCommand
    {
        /// <summary>
        /// ID is the ConfigSms_ID of the tracker's ConfigMain row, or -1 through COALESCE when no
        /// row matches; LIMIT 1 keeps the subquery to one value if several ConfigMain rows share
        /// the Mobitel_ID.
        /// </summary>
        private const string QUERY =
              "INSERT INTO ConfigSms "
            + "(Name, Descr, Message_ID, DsptEmailSMS, DsptEmailGprs, SmsCentre, SmsDspt, SmsEmailGate, ID) "
            + "VALUES (?Name, ?Descr, ?Message_ID, ?DsptEmailSMS, ?DsptEmailGprs, ?SmsCentre, ?SmsDspt, ?SmsEmailGate, "
            + " COALESCE((SELECT ConfigSms_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigSms(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.String, "?DsptEmailSMS", "?DsptEmailGprs", "?SmsCentre", "?SmsDspt", "?SmsEmailGate");
        }

        /// <summary>
        /// Throws InvalidCastException for any configObject that is not an SmsAddrConfig.
        /// </summary>
        protected override void SetConfig(object configObject)
        {
            SmsAddrConfig config = (SmsAddrConfig)configObject;
            MyDbCommand.Parameters["?DsptEmailSMS"].Value = config.DsptEmailSMS;
            MyDbCommand.Parameters["?DsptEmailGprs"].Value = config.DsptEmailGprs;
            MyDbCommand.Parameters["?SmsCentre"].Value = config.SmsCentre;
            MyDbCommand.Parameters["?SmsDspt"].Value = config.SmsDspt;
            MyDbCommand.Parameters["?SmsEmailGate"].Value = config.SmsEmailGate;
        }
    }
}
