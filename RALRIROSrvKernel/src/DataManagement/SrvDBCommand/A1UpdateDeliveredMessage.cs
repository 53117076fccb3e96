/*
 * Sets isDelivered on the Messages row whose id is passed to the inherited single-int Init; unlike
 * A1UpdateSentMessage, it leaves isNew as it is.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Устанавливает флаг доставки сообщения телетреку.
    /// </summary>
    internal class A1UpdateDeliveredMessage : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "UPDATE Messages SET isDelivered = 1 WHERE Message_ID = ?MessageId";

        public A1UpdateDeliveredMessage(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
