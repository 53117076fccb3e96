using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Вставляет в Messages запись о сообщении, пришедшем от телетрека (Direction = 0).
    /// </summary>
    internal class A1InsertMessages : A1DbCommand
    {
        private const string QUERY =
              "INSERT INTO Messages (Time, Command_ID, Source_ID, Address, Mobitel_ID, MessageCounter, isNew, Direction) "
            + "VALUES (?Time, ?CommandId, ?SourceId, ?Address, ?MobitelId, ?MessageCounter, 1, 0)";

        private int newMessageId;
        /// <summary>
        /// Id of the inserted Messages row; zero until a successful Execute.
        /// </summary>
        public int NewMessageId
        {
            get { return newMessageId; }
        }

        public A1InsertMessages(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.Int32, "?Time", "?CommandId", "?SourceId");
            AddParameters(MySqlDbType.String, "?Address");
            AddParameters(MySqlDbType.Int32, "?MobitelId", "?MessageCounter");
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Item[0] - unix time  Item[1] - CommandId  Item[2] - SourceId  Item[3] - address  Item[4] - MobitelId  Item[5] - MessageCounter</param>
        public override void Init(params object[] initObjects)
        {
            CheckInit(initObjects, 6);

            MyDbCommand.Parameters["?Time"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?CommandId"].Value = (int)initObjects[1];
            MyDbCommand.Parameters["?SourceId"].Value = (int)initObjects[2];
            MyDbCommand.Parameters["?Address"].Value = (string)initObjects[3];
            MyDbCommand.Parameters["?MobitelId"].Value = (int)initObjects[4];
            MyDbCommand.Parameters["?MessageCounter"].Value = (int)initObjects[5];
        }

        protected override ExecutionStatus InternalExecute()
        {
            ExecutionStatus status = base.InternalExecute();
            newMessageId = (int)MyDbCommand.LastInsertedId;
            return status;
        }
    }
}
