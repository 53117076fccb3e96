namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Устанавливает сообщению флаг Error Settings; оно больше не предлагается как новое.
    /// </summary>
    internal class A1UpdateErrorCfgMessage : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isErrorCfg = 1, isNew = 0 WHERE Message_ID = ?MessageId";

        public A1UpdateErrorCfgMessage(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
