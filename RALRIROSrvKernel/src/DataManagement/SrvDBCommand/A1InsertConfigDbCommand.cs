using System;
using MySql.Data.MySqlClient;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Основа команд, добавляющих пришедшую от телетрека конфигурацию: Name, Descr, Message_ID и MobitelId общие,
    /// поля самой конфигурации задаёт наследник.
    /// </summary>
    internal abstract class A1InsertConfigDbCommand : A1DbCommand
    {
        protected A1InsertConfigDbCommand(string connectionString, string query)
            : base(connectionString, query)
        {
            AddParameters(MySqlDbType.String, "?Name", "?Descr");
            AddParameters(MySqlDbType.Int32, "?Message_ID", "?MobitelId");
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - MessageId  Item[1] - MobitelId  Item[2] - конфигурация</param>
        public override void Init(params object[] initObjects)
        {
            CheckInit(initObjects, 3);

            MyDbCommand.Parameters["?Name"].Value = String.Empty;
            MyDbCommand.Parameters["?Descr"].Value = String.Empty;
            MyDbCommand.Parameters["?Message_ID"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[1];

            SetConfig(initObjects[2]);
        }

        /// <summary>
        /// Задаёт параметры запроса из конфигурации (Item[2] из Init).
        /// </summary>
        protected abstract void SetConfig(object configObject);
    }
}
