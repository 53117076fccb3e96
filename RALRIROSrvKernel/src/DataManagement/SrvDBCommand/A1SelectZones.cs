namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка контрольных зон, заданных для сообщения, с флагами входа и выхода.
    /// </summary>
    internal class A1SelectZones : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Zone_ID, In_flag, Out_flag, In_flag2, Out_flag2 "
            + "FROM Zones WHERE Message_ID = ?MessageId ORDER BY Zone_ID";

        public A1SelectZones(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
