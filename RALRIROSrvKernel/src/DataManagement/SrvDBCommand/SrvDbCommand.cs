using System;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Base of every database command: holds the MySQL command and its connection, runs the
    /// subclass's query, turns a failure into a logged Srv_49 and ERROR_DB, and closes the
    /// connection.
    /// </summary>
    public class SrvDbCommand : ISrvDbCommand
    {
        protected MySqlCommand MyDbCommand = new MySqlCommand();
        protected MySqlConnection Connection;
        private volatile bool isBusy;

        protected SrvDbCommand()
        {
        }

        public SrvDbCommand(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString", AppError.DB_NULL_DATAMANAGER_CTOR);

            Connection = new MySqlConnection(connectionString);
        }

        /// <summary>
        /// True from the moment the pool hands the command out until Execute or CloseConnection.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            internal set { isBusy = value; }
        }

        public virtual void Init(params object[] initObjects)
        {
        }

        /// <summary>
        /// Runs InternalExecute; an exception is logged (Srv_49 and the details) and gives
        /// ERROR_DB. The connection is closed in every case.
        /// </summary>
        public ExecutionStatus Execute()
        {
            isBusy = true;
            try
            {
                return InternalExecute();
            }
            catch (Exception ex)
            {
                WriteError(ex);
                return ExecutionStatus.ERROR_DB;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Runs InternalExecuteReader; the connection stays open for the reader until the caller
        /// calls CloseConnection. On an exception it is closed here and null is returned.
        /// </summary>
        public MySqlDataReader ExecuteReader(out ExecutionStatus status)
        {
            isBusy = true;
            try
            {
                MySqlDataReader reader = InternalExecuteReader();
                status = ExecutionStatus.OK;
                return reader;
            }
            catch (Exception ex)
            {
                WriteError(ex);
                CloseConnection();
                status = ExecutionStatus.ERROR_DB;
                return null;
            }
        }

        public void CloseConnection()
        {
            if (Connection != null && Connection.State != System.Data.ConnectionState.Closed)
                Connection.Close();
            isBusy = false;
        }

        protected virtual ExecutionStatus InternalExecute()
        {
            throw new NotImplementedException(string.Format(AppError.NOT_IMPLEMENTED, "InternalExecute", GetType().Name));
        }

        protected virtual MySqlDataReader InternalExecuteReader()
        {
            throw new NotImplementedException(string.Format(AppError.NOT_IMPLEMENTED, "InternalExecuteReader", GetType().Name));
        }

        private void WriteError(Exception ex)
        {
            var builder = new MySqlConnectionStringBuilder(Connection.ConnectionString);
            if (!string.IsNullOrEmpty(builder.Password))
                builder.Password = "*****";
            Logger.Write(string.Format(AppError.DB_COMMAND_EXECUTING_FAILED, GetType().Name, builder, ex.Message));
            ErrorHandler.Handle(ex);
        }
    }
}
