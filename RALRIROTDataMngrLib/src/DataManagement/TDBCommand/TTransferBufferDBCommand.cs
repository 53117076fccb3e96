/*
 * Runs the stored procedure OnTransferBuffer without parameters on the connection supplied by the
 * base class.
 */
using System.Data;

using MySql.Data.MySqlClient;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    ///<summary>
    ///Класс обеспечивает выполнение хранимой процедуры переноса данных из онлайн-таблицы GPS в основную таблицу
    ///</summary>
    internal class TTransferBufferDBCommand : TDbCommand
    {
        private const string PROC_NAME = "OnTransferBuffer"; 

        public TTransferBufferDBCommand(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.StoredProcedure;
            MyDbCommand.CommandText = PROC_NAME;
        }
        /// <summary>
        /// Reports Successful once ExecuteNonQuery returns; an exception from Open or the procedure
        /// is not caught here and reaches the caller.
        /// </summary>
        protected override SrvKernel.SrvCommand.Sending.ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            return SrvKernel.SrvCommand.Sending.ExecutionStatus.Successful;
        }
    }
}
