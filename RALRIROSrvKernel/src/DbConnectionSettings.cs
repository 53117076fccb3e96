/*
 * Plain value type holding the host, port, database, user, password, additional options and
 * command timeout used to reach the database.
 */
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel
{
    public struct DbConnectionSettings
    {
        #region Public Fields (7) 

        public string Host;
        public int Port;
        public string Database;
        public string User;
        public string Password;
        public string AdditionalOptions;
        public int CommandTimeout;

        #endregion Public Fields 
    }
}
