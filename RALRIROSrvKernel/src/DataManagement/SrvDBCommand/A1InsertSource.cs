/*
 * Inserts one row into Sources with the supplied text and a fixed SourceError of "No error". The
 * id the database generates is then exposed through NewSourceId. The intended order is Init, then
 * execution, then reading NewSourceId.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    using System;
    using System.Data;
    using RALRIRO.SrvKernel.SrvCommand.Sending;
    using MySql.Data.MySqlClient;
    /// <summary>
    /// Вставляет запись об источнике.
    /// </summary>
    internal class A1InsertSource : SrvDbCommand
    {
        private const string QUERY = "INSERT INTO Sources (SourceText, SourceError) VALUES (?SourceText, ?SourceError)";

        /// <summary>
        /// Holds 0 from Init until an execution succeeds. If execution throws, it stays 0.
        /// </summary>
        private int newSourceId;
        public int NewSourceId
        {
            get { return this.newSourceId; }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connectionString">Строка соединения</param>
        public A1InsertSource(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;

            // Описание параметров
            MyDbCommand.Parameters.Add(new MySqlParameter("?SourceText", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?SourceError", MySqlDbType.String));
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
                    string.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "Init", "A1InsertSource", "object[] initObjects"));
            }

            // The single element is the source text. The string cast accepts null, but any other
            // type throws InvalidCastException.
            if (initObjects.Length != 1)
            {
                throw new ArgumentException(
                    string.Format("Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.", "A1InsertSource", initObjects.Length, 1), "object[] initObjects");
            }
            // Resetting here keeps the id from a previous run from being read as the result of
            // this one.
            this.newSourceId = 0;
            MyDbCommand.Parameters["?SourceText"].Value = (string)initObjects[0];
            MyDbCommand.Parameters["?SourceError"].Value = "No error";
        }

        /// <summary>
        /// Выполнение команды
        /// </summary>
        /// <returns>Код выполнения команды</returns>
        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            this.Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            // MySqlCommand.LastInsertedId is a long holding the auto-increment value of this
            // insert. It is narrowed to int here.
            this.newSourceId = (int) this.MyDbCommand.LastInsertedId;
            return ExecutionStatus.OK;
        }
    }
}
