using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Основа команд, чей Init принимает ровно одно целое и связывает его с единственным параметром запроса.
    /// </summary>
    internal abstract class A1OneIntParamDbCommand : A1DbCommand
    {
        private readonly string paramName;

        protected A1OneIntParamDbCommand(string connectionString, string query, string paramName)
            : base(connectionString, query)
        {
            this.paramName = paramName;
            AddParameters(MySqlDbType.Int32, paramName);
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - значение параметра (MessageId, MobitelId или ZoneId)</param>
        public override void Init(params object[] initObjects)
        {
            CheckInit(initObjects, 1);
            MyDbCommand.Parameters[paramName].Value = (int)initObjects[0];
        }
    }
}
