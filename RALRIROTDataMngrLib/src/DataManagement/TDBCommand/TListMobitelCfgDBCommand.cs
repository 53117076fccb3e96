/*
 * Runs the OnListMobitelConfig stored procedure and returns a reader over its result on the
 * inherited connection.
 */
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
//
using MySql.Data.MySqlClient;
//
using System.Data;

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    internal class TListMobitelCfgDBCommand : TDbCommand
    {
        private const string PROC_NAME = "OnListMobitelConfig";

        public TListMobitelCfgDBCommand(string connectionString)
            : base(connectionString)
        {  
            MyDbCommand.CommandType = CommandType.StoredProcedure;
            MyDbCommand.CommandText = PROC_NAME;
        }

        //+ 2022-12-05
        //+ OK 2013-12-11
        protected override MySqlDataReader InternalExecuteReader()
        {
            // Binds the inherited connection and opens it before executing. The connection is left
            // open so that the returned reader can still read from it.
            MyDbCommand.Connection = Connection;            
            Connection.Open();
            //
            return MyDbCommand.ExecuteReader();
        }
    }
}
