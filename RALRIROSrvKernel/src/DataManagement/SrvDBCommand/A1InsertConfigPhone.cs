/*
 * Inserts one ConfigTel row holding a device's configured phone numbers. The constructor prepares
 * a parameterised MySQL text command once, Init fills its parameter values from a three-item
 * array, and InternalExecute runs the insert on the inherited connection. Phone numbers are not
 * stored as text; the query itself resolves each one to its Telnumbers id.
 */
using System;
using RALRIRO.Protocol.A1.Entity;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.ErrorHandling;

// Вставка номеров телефонов устройства в БД

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    internal class A1InsertConfigPhone : SrvDbCommand
    {
        #region Константы (1)

        /// <summary>
        /// Each phone number is looked up in Telnumbers and replaced by its TelNumber_ID. COALESCE
        /// turns a missing number into -1, so a number absent from Telnumbers is stored as -1 and
        /// the insert still succeeds. The ID column takes the ConfigTel_ID of the ConfigMain row
        /// for ?MobitelId, which is also -1 when no such row exists. LIMIT 1 keeps each subquery
        /// scalar when several rows match.
        /// </summary>
        private const string QUERY =
              "INSERT INTO "
            + "ConfigTel "
            + "(Name, "
            + "Descr, "
            + "Message_ID,  "
            + "telSOS, "
            + "telDspt, "
            + "telAccept1, "
            + "telAccept2, "
            + "telAccept3, "
            + "ID) "
            + "VALUES "
            + "(?Name, "
            + "?Descr, "
            + "?Message_ID,   "
            + "(COALESCE(("
            +       "SELECT TelNumber_ID FROM Telnumbers "
            +       "WHERE TelNumber = ?telSOS "
            +       "LIMIT 1), -1)),  "
            + "(COALESCE(("
            +       "SELECT TelNumber_ID FROM Telnumbers "
            +       "WHERE TelNumber = ?telDspt "
            +       "LIMIT 1), -1)),  "
            + "(COALESCE(("
            +       "SELECT TelNumber_ID FROM Telnumbers "
            +       "WHERE TelNumber = ?telAccept1 "
            +       "LIMIT 1), -1)),  "
            + "(COALESCE(("
            +       "SELECT TelNumber_ID FROM Telnumbers "
            +       "WHERE TelNumber = ?telAccept2 "
            +       "LIMIT 1), -1)),  "
            + "(COALESCE(("
            +       "SELECT TelNumber_ID FROM Telnumbers "
            +       "WHERE TelNumber = ?telAccept3 "
            +       "LIMIT 1), -1)),  "
            + "(COALESCE(("
            +       "SELECT ConfigTel_ID FROM ConfigMain "
            +       "WHERE Mobitel_ID = ?MobitelId "
            +       "LIMIT 1), -1))) ";

        #endregion Константы

        #region Конструкторы (1)

        /// <summary>
        /// Parameters are declared once here, and Init only changes their values, so one instance
        /// can be re-initialised and executed again. ?MobitelId is not a ConfigTel column; it feeds
        /// only the ConfigMain subquery.
        /// </summary>
        public A1InsertConfigPhone(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = System.Data.CommandType.Text;
            MyDbCommand.CommandText = QUERY;

            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?Name", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?Descr", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?Message_ID", MySql.Data.MySqlClient.MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?MobitelId", MySql.Data.MySqlClient.MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?telSOS", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?telDspt", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?telAccept1", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?telAccept2", MySql.Data.MySqlClient.MySqlDbType.String));
            MyDbCommand.Parameters.Add(
                new MySql.Data.MySqlClient.MySqlParameter(
                    "?telAccept3", MySql.Data.MySqlClient.MySqlDbType.String));
        }

        #endregion Конструкторы

        #region Методы (3)

        // Открытые методы (2) 

        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    String.Format(AppError.ARGUMENT_NULL, "Init", "A1InsertConfigPhoneDbCommand", "object[] initObjects"));
            }

            // initObjects must hold exactly three items in this order: the message id as a boxed
            // int, the Mobitel id as a boxed int, and a PhoneNumberConfig. A two-item array throws
            // here with a message reporting lengths 2 and 3.
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(String.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    "A1InsertConfigPhoneDbCommand", initObjects.Length, 3), "object[] initObjects");
            }

            // Name and Descr are not taken from initObjects, so every inserted row gets empty
            // strings for them.
            MyDbCommand.Parameters["?Name"].Value = "";
            MyDbCommand.Parameters["?Descr"].Value = "";
            // The (int) casts unbox, so a value boxed as any other type, such as long, throws
            // InvalidCastException instead of being converted.
            MyDbCommand.Parameters["?Message_ID"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[1];

            // A null third item ends in a NullReferenceException, either at the cast or at the
            // first property read.
            PhoneNumberConfig phoneNumbers = (PhoneNumberConfig)initObjects[2];
            MyDbCommand.Parameters["?telSOS"].Value = phoneNumbers.NumberSOS;
            MyDbCommand.Parameters["?telDspt"].Value = phoneNumbers.NumberDspt;
            MyDbCommand.Parameters["?telAccept1"].Value = phoneNumbers.NumberAccept1;
            MyDbCommand.Parameters["?telAccept2"].Value = phoneNumbers.NumberAccept2;
            MyDbCommand.Parameters["?telAccept3"].Value = phoneNumbers.NumberAccept3;
        }

        // Защищенные методы (1) 

        protected override SrvCommand.Sending.ExecutionStatus InternalExecute()
        {
            // The command is bound to the inherited connection and opened here. Opening a
            // connection that is already open throws, so the connection must be closed between
            // executions. OK is returned only after ExecuteNonQuery finishes; errors from Open or
            // from the insert leave the method as exceptions.
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return SrvCommand.Sending.ExecutionStatus.OK;
        }

        #endregion Методы
    }
}
