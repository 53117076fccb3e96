/*
 * Reads the dispatcher e-mail, SMS centre and gateway settings stored in ConfigSms for one
 * message; the message id goes in through the inherited single-int Init.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка настроек SMS, заданных для сообщения (таблица ConfigSms).
    /// </summary>
    internal class A1SelectConfigSms : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT DsptEmailSMS, DsptEmailGprs, SmsCentre, SmsDspt, SmsEmailGate "
            + "FROM ConfigSms WHERE Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigSms(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
