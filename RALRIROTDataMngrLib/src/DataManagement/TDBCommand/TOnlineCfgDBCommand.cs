/*
 * Prepares a text query that reads every ServiceInit row whose ServiceType_ID is 3.
 * InternalExecuteReader binds the command to the base class connection, opens it and returns the
 * reader over those rows.
 */
using System.Data;

using MySql.Data.MySqlClient;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    /// <summary>
    /// Класс обеспечивает выполнение sql-запроса, возвращающего настройки сервиса для контроллирующей программы.
    /// </summary>
    internal class TOnlineCfgDBCommand : TDbCommand
    {
        private const string QUERY = "SELECT * FROM ServiceInit WHERE ServiceType_ID = 3";

        public TOnlineCfgDBCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
        }

        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            return MyDbCommand.ExecuteReader();
        }
    }
}
