/*
 * Inserts one GPRS provider configuration into ConfigGprsInit. The constructor declares the query
 * and its parameters once, Init fills them from a message id, a mobitel id and a
 * GprsProviderConfig, and InternalExecute runs the statement on the inherited connection. Init
 * must run first, since it is the only place the parameters receive values.
 */
using System;
using System.Data;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет конфигурацию GPRS провайдера в таблицу внутренней базы данных ConfigGprsInit
    /// </summary>
    internal class A1InsertConfigGprsProvider : SrvDbCommand
    {
        /// <summary>
        /// ID comes from a subquery rather than a parameter. It takes ConfigGprsInit_ID from the
        /// first ConfigMain row for the mobitel, or -1 when that mobitel has no ConfigMain row.
        /// </summary>
        private const string QUERY =
            "INSERT INTO " +
            "ConfigGprsInit " +
                "(Name, " +
                "Descr, " +
                "Message_ID, " +
                "Domain, " +
                "InitString, " +
                "ID) " +
            "VALUES " +
                "(?Name," +
                "?Descr, " +
                "?Message_ID," +
                "?Domain, " +
                "?InitString," +                
                " COALESCE((SELECT ConfigGprsInit_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigGprsProvider(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;            
            
            MyDbCommand.Parameters.Add(new MySqlParameter("?Name", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Descr", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Message_ID", MySqlDbType.Int24));
            // ?MobitelId appears only inside the subquery. Named parameters are matched by name,
            // so the order in which they are added does not matter.
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Domain", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?InitString", MySqlDbType.String));                                      
       } 

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Parameters.Item[0] - MessageId  Parameters.Item[1] - MobitelId  Parameters.Item[2] - конфигурация</param>
        public override void Init(params Object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects", String.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "Init", typeof(A1InsertConfigGprsProvider).Name, "object[] initObjects"));
            }
            // A null array throws ArgumentNullException, and any length other than 3 throws
            // ArgumentException. Both checks happen before any parameter is changed.
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(String.Format("Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.", typeof(A1InsertConfigGprsProvider).Name, initObjects.Length, 3), "object[] initObjects");
            }

                       
            // Name and Descr are always stored as empty strings.
            MyDbCommand.Parameters["?Name"].Value=String.Empty;
            MyDbCommand.Parameters["?Descr"].Value = String.Empty;
            // Unboxing casts: each id must be a boxed Int32. Another numeric type throws
            // InvalidCastException, and null throws NullReferenceException.
            MyDbCommand.Parameters["?Message_ID"].Value = (Int32) initObjects[0];
            MyDbCommand.Parameters["?MobitelId"].Value = (Int32)initObjects[1];

            // A wrong type in the third item throws InvalidCastException. A null item passes the
            // cast and then throws NullReferenceException when Domain is read.
            GprsProviderConfig config = ((GprsProviderConfig)(initObjects[2]));
            MyDbCommand.Parameters["?Domain"].Value = config.Domain;
            MyDbCommand.Parameters["?InitString"].Value = config.InitString;      
        }

        /// <summary>
        /// Метод выполняет INSERT запрос.
        /// </summary>
        /// <returns>Статус выполнения запроса.</returns>
        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            // OK is returned whenever the statement completes. Database errors surface as
            // exceptions rather than as a status value.
            return ExecutionStatus.OK;
        }
    }
}
