/*
 * Common contract of the database commands: Init sets parameter values, Execute or ExecuteReader
 * runs the command and reports an ExecutionStatus, CloseConnection closes the connection, and
 * IsBusy reports whether the command is in use.
 */
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    public interface ISrvDbCommand
    {
        #region Public Methods (4) 

        void CloseConnection();
        
        ExecutionStatus Execute();
        
        MySqlDataReader ExecuteReader(out ExecutionStatus status);
        
        void Init(params object[] initObjects);

        #endregion Public Methods 
        #region Public Properties (1) 

        bool IsBusy { get; }
        
        #endregion Public Properties 
    }
}
