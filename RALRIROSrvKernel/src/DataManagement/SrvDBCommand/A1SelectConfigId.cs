/*
 * Reads every column of the InternalMobitelConfig rows whose Message_ID equals a given message id,
 * and hands back an open data reader over them. Init sets the single id parameter, and
 * InternalExecuteReader opens the inherited connection and runs the query.
 */
using System;
using System.Data;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда получает содержание конфигурации для очередного мобитела
    /// </summary>
    internal class A1SelectConfigId : SrvDbCommand
    {
        /// <summary>
        /// The query may return zero, one or several rows; an id with no match yields an empty
        /// reader, not an error.
        /// </summary>
        private const string QUERY = 
            "SELECT * FROM InternalMobitelConfig WHERE Message_ID = ?MessageId";

        public A1SelectConfigId(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;            

            MyDbCommand.Parameters.Add(new MySqlParameter("?MessageId", MySqlDbType.Int24));            
        } 

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Parameters.Item[0] - MessageId</param>
        public override void Init(params Object[] initObjects)
        {
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects", String.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "Init", typeof(A1SelectConfigId).Name, "object[] initObjects"));
            }
            // Exactly one item is accepted: a null array throws ArgumentNullException, and any
            // other length throws ArgumentException.
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(String.Format("Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.", typeof(A1SelectConfigId).Name, initObjects.Length, 1), "object[] initObjects");
            }

            // The item must be a boxed Int32, or the unboxing cast throws.
            MyDbCommand.Parameters["?MessageId"].Value = (Int32) initObjects[0];            
        }

        /// <summary>
        /// Метод выполняет SELECT запрос.
        /// </summary>
        /// <returns>Результат выполнения SELECT запроса.</returns>
        protected override MySqlDataReader InternalExecuteReader()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();           
            // The reader is returned still open, and it needs the connection to stay open while
            // the caller reads from it.
            return MyDbCommand.ExecuteReader();
        }        
    }
}
