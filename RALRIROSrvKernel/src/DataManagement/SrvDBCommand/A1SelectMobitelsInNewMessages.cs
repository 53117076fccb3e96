/*
 * Lists, once each, the trackers that have new outgoing messages and a current identification row
 * with a non-empty devIdShort; the query takes no parameters.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка телетреков, для которых в Messages есть новые исходящие сообщения (отбор как в A1SelectNewMessageCount).
    /// </summary>
    internal class A1SelectMobitelsInNewMessages : A1DbCommand
    {
        /// <summary>
        /// The correlated subquery keeps only the InternalMobitelConfig row with the highest
        /// InternalMobitelConfig_ID for the tracker's ID, so an older row with a devIdShort cannot
        /// qualify a tracker whose latest row has none.
        /// </summary>
        private const string QUERY =
              "SELECT DISTINCT m.Mobitel_ID AS MobitelId "
            + "FROM Messages msg "
            + "JOIN Mobitels m ON m.Mobitel_id = msg.Mobitel_id "
            + " JOIN internalmobitelconfig c ON (c.ID = m.InternalMobitelConfig_ID) "
            + "WHERE (msg.isNew = 1) AND (msg.Direction = 1) AND "
            + " (c.InternalMobitelConfig_ID = "
            + "(    SELECT intConf.InternalMobitelConfig_ID "
            + "   FROM internalmobitelconfig intConf "
            + "   WHERE (intConf.ID = c.ID) "
            + "    ORDER BY intConf.InternalMobitelConfig_ID DESC "
            + "   LIMIT 1)) AND "
            + " (c.devIdShort IS NOT NULL) AND (c.devIdShort <> _cp1251'')";

        public A1SelectMobitelsInNewMessages(string connectionString)
            : base(connectionString, QUERY)
        {
        }
    }
}
