/*
 * Reads, for one message, the five phone numbers and three names of its ConfigTel row, looking up
 * each telephone reference in Telnumbers; the ?MessageId value is bound by the inherited
 * single-int Init.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка телефонных номеров, заданных для сообщения: ConfigTel со ссылками на Telnumbers (нет номера - пустая строка).
    /// </summary>
    internal class A1SelectConfigPhone : A1OneIntParamDbCommand
    {
        /// <summary>
        /// LEFT JOINs keep the ConfigTel row when a reference matches no Telnumbers row, and
        /// COALESCE then returns '': if telAccept2 points nowhere, NumberAccept2 and Name2 are both
        /// empty.
        /// </summary>
        private const string QUERY =
              "SELECT COALESCE(tSos.TelNumber, '') AS NumberSOS, "
            + "COALESCE(tDspt.TelNumber, '') AS NumberDspt, "
            + "COALESCE(t1.TelNumber, '') AS NumberAccept1, "
            + "COALESCE(t2.TelNumber, '') AS NumberAccept2, "
            + "COALESCE(t3.TelNumber, '') AS NumberAccept3, "
            + "COALESCE(t1.Name, '') AS Name1, "
            + "COALESCE(t2.Name, '') AS Name2, "
            + "COALESCE(t3.Name, '') AS Name3 "
            + "FROM ConfigTel c "
            + "LEFT JOIN Telnumbers tSos ON tSos.TelNumber_ID = c.telSOS "
            + "LEFT JOIN Telnumbers tDspt ON tDspt.TelNumber_ID = c.telDspt "
            + "LEFT JOIN Telnumbers t1 ON t1.TelNumber_ID = c.telAccept1 "
            + "LEFT JOIN Telnumbers t2 ON t2.TelNumber_ID = c.telAccept2 "
            + "LEFT JOIN Telnumbers t3 ON t3.TelNumber_ID = c.telAccept3 "
            + "WHERE c.Message_ID = ?MessageId LIMIT 1";

        public A1SelectConfigPhone(string connectionString)
            : base(connectionString, QUERY, "?MessageId")
        {
        }
    }
}
