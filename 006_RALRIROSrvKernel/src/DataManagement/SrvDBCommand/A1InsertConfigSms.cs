using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет настройки SMS, пришедшие от телетрека, в таблицу ConfigSms
    /// </summary>
    internal class A1InsertConfigSms : SrvDbCommand
    {
        private const string QUERY =
              "INSERT INTO ConfigSms "
            + "(Name, Descr, Message_ID, DsptEmailSMS, DsptEmailGprs, SmsCentre, SmsDspt, SmsEmailGate, ID) "
            + "VALUES (?Name, ?Descr, ?Message_ID, ?DsptEmailSMS, ?DsptEmailGprs, ?SmsCentre, ?SmsDspt, ?SmsEmailGate, "
            + " COALESCE((SELECT ConfigSms_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigSms(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?Name", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Descr", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Message_ID", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?DsptEmailSMS", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?DsptEmailGprs", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?SmsCentre", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?SmsDspt", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?SmsEmailGate", MySqlDbType.String));
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MessageId  Item[1] - MobitelId  Item[2] - конфигурация</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", "A1InsertConfigSms", "object[] initObjects"));
            }
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1InsertConfigSms", initObjects.Length, 3), "object[] initObjects");
            }

            MyDbCommand.Parameters["?Name"].Value = String.Empty;
            MyDbCommand.Parameters["?Descr"].Value = String.Empty;
            MyDbCommand.Parameters["?Message_ID"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[1];

            SmsAddrConfig config = (SmsAddrConfig)initObjects[2];
            MyDbCommand.Parameters["?DsptEmailSMS"].Value = config.DsptEmailSMS;
            MyDbCommand.Parameters["?DsptEmailGprs"].Value = config.DsptEmailGprs;
            MyDbCommand.Parameters["?SmsCentre"].Value = config.SmsCentre;
            MyDbCommand.Parameters["?SmsDspt"].Value = config.SmsDspt;
            MyDbCommand.Parameters["?SmsEmailGate"].Value = config.SmsEmailGate;
        }

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return ExecutionStatus.OK;
        }
    }
}
