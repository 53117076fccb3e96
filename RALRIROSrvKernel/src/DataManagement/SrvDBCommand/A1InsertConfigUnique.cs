/*
 * Records the password that was applied as one row in ConfigUnique. Name and Descr are always
 * written as empty strings, and ID is taken from ConfigMain for the given Mobitel_ID, or -1 when
 * no row matches. Init must run before each execution to fill the parameters. InternalExecute
 * binds the base connection, opens it and runs the insert once.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    using System;
    using System.Data;
    using RALRIRO.SrvKernel.SrvCommand.Sending;
    using RALRIRO.SrvKernel.SrvSystem.Messages;
    using System.Data.SqlClient;
    using MySql.Data.MySqlClient;
    /// <summary>
    /// Вставляет запись о пароле, который применили.
    /// </summary>
    internal class A1InsertConfigUnique : SrvDbCommand
    {
        //вставка нового состояания конфига - пароля
        private const string QUERY = "INSERT INTO ConfigUnique (Name, Descr, Message_ID, pswd, ID) VALUES (?Name, ?Descr, ?Message_ID, ?pswd, "+ 
		" (COALESCE((SELECT ConfigUnique_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))" +
		")";        
       
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connectionString">Строка соединения</param>
        public A1InsertConfigUnique(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            // If several ConfigMain rows share the Mobitel_ID, LIMIT 1 picks one of them. If none
            // match, the subquery yields NULL and COALESCE turns it into -1. For example, a
            // Mobitel_ID of 7 with no ConfigMain row stores ID = -1.
            MyDbCommand.CommandText = QUERY;

            // Описание параметров
            MyDbCommand.Parameters.Add(new MySqlParameter("?Name", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Descr", MySqlDbType.String));            
            MyDbCommand.Parameters.Add(new MySqlParameter("?Message_ID", MySqlDbType.Int32));
			// ?MobitelId is not written to any column; only the subquery for ID uses it.
			MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?pswd", MySqlDbType.String));
        }

        /// <summary>
        /// Инициализация входных параметров
        /// </summary>
        /// <param name="initObjects">Параметры задания</param>
        public override void Init(params object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException(
                    "object[] initObjects",
                    string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "Init", "A1InsertConfigUnique", "object[] initObjects"));
            }

            // The expected order is [0] message id (boxed int), [1] mobitel id (boxed int), [2]
            // password (string). A boxed value of any other type, including long, fails the
            // unboxing cast with InvalidCastException. The string cast lets null through.
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(
                    string.Format("Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.", "A1InsertConfigUnique", initObjects.Length, 3), "object[] initObjects");
            }
            MyDbCommand.Parameters["?Name"].Value = "";
            MyDbCommand.Parameters["?Descr"].Value = "";
            MyDbCommand.Parameters["?Message_ID"].Value = (int)initObjects[0];
			MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[1];
            MyDbCommand.Parameters["?pswd"].Value = (string)initObjects[2];
        }


        /// <summary>
        /// Выполнение команды
        /// </summary>
        /// <returns>Код выполнения команды</returns>
        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            this.Connection.Open();
            // The affected-row count is discarded, so OK is returned whenever Open and
            // ExecuteNonQuery do not throw. Any exception they raise goes to the caller.
            MyDbCommand.ExecuteNonQuery();            
            return ExecutionStatus.OK;
        }
    }
}
