/*
 * Base type for this library's database commands; it passes a connection string through to
 * SrvDbCommand and gives subclasses a parameterless constructor.
 */
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
//
using MySql.Data.MySqlClient;
//

namespace RALRIRO.TDataMngrLib.DataManagement.TDBCommand
{
    //+ 2022-12-05
    internal class TDbCommand : SrvDbCommand
    {
        protected TDbCommand() { }
        //+
        public TDbCommand(string connectionString) : base(connectionString)
        {            
        }
    }
}
