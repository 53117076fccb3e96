using System;
using System.Data;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Общая основа A1-команд: текст запроса, проверка initObjects и выполнение на открытом соединении
    /// (Execute - без выборки, ExecuteReader - выборка).
    /// </summary>
    internal abstract class A1DbCommand : SrvDbCommand
    {
        protected A1DbCommand(string connectionString, string query)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = query;
        }

        protected void AddParameters(MySqlDbType type, params string[] names)
        {
            foreach (string name in names)
                MyDbCommand.Parameters.Add(new MySqlParameter(name, type));
        }

        /// <summary>
        /// Srv_2, если initObjects не передан; Srv_48, если его длина не равна length.
        /// </summary>
        protected void CheckInit(object[] initObjects, int length)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects",
                    string.Format(AppError.ARGUMENT_NULL, "Init", GetType().Name, "object[] initObjects"));
            }
            if (initObjects.Length != length)
            {
                throw new ArgumentException(string.Format(AppError.DB_WRONG_INIT_PARAMS_LENGTH,
                    GetType().Name, initObjects.Length, length), "object[] initObjects");
            }
        }

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return ExecutionStatus.OK;
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
