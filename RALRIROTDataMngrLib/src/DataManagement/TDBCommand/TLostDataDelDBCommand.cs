/*
 * Deletes the lost-range rows of one teletrack that start at the given server packet id. The two
 * parameters are created once in the constructor and Init only sets their values, so one instance
 * can be given new values before each execute.
 */
using System.Data;

using MySql.Data.MySqlClient;

using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    /// <summary>
    /// Удаляет из базы данных диапазон потерянных пакетов телетрека (по MobitelID и началу диапазона).
    /// </summary>
    internal class TLostDataDelDBCommand : TDbCommand
    {
        /// <summary>
        /// End_SrvPacketID plays no part, so every row of that Mobitel_ID with this begin id is
        /// removed.
        /// </summary>
        private const string QUERY = "DELETE FROM DataGpsLost WHERE Mobitel_ID = ?MobitelID AND Begin_SrvPacketID = ?BeginSrvPacketID";

        public TLostDataDelDBCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelID", MySqlDbType.Int32));
            MyDbCommand.Parameters.Add(new MySqlParameter("?BeginSrvPacketID", MySqlDbType.Int64));
        }

        /// <summary>
        /// initObjects: int mobitelID, long beginSrvPacketID.
        /// </summary>
        public override void Init(params object[] initObjects)
        {
            // The casts unbox, so the boxed types must match exactly: Init(7, 100) throws
            // InvalidCastException because 100 is a boxed int, not a long.
            MyDbCommand.Parameters["?MobitelID"].Value = (int)initObjects[0];
            MyDbCommand.Parameters["?BeginSrvPacketID"].Value = (long)initObjects[1];
        }

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return ExecutionStatus.OK;
        }
    }
}
