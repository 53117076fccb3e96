/*
 * Sets isErrorDelivered on the Messages row chosen by the message id passed to the inherited
 * single-int Init; isNew is left unchanged.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Устанавливает сообщению флаг Teletrack reported about ERROR.
    /// </summary>
    internal class A1UpdateDeliveredErrorMessage : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isErrorDelivered = 1 WHERE Message_ID = ?MessageId";

        public A1UpdateDeliveredErrorMessage(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
