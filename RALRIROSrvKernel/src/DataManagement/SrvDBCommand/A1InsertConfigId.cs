/*
 * Appends the identification data a tracker reported to InternalMobitelConfig: the constructor
 * registers eight string parameters and SetConfig fills them from an IdConfig. Each new row takes
 * the tracker's Mobitels.InternalMobitelConfig_ID as its ID, so several rows share one ID, and
 * A1SelectMobitelsInNewMessages treats the one with the highest InternalMobitelConfig_ID as
 * current.
 */
using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет идентификационные параметры, пришедшие от телетрека, в InternalMobitelConfig как новую (текущую) запись его конфигурации
    /// </summary>
    internal class A1InsertConfigId : A1InsertConfigDbCommand
    {
        /// <summary>
        /// ID comes from the tracker's Mobitels row; if no row matches, or its
        /// InternalMobitelConfig_ID is NULL, COALESCE stores -1 instead.
        /// </summary>
        private const string QUERY =
              "INSERT INTO InternalMobitelConfig "
            + "(Name, Descr, Message_ID, devIdShort, devIdLong, moduleIdGps, moduleIdGsm, moduleIdRf, moduleIdSs, verProtocolLong, verProtocolShort, ID) "
            + "VALUES (?Name, ?Descr, ?Message_ID, ?devIdShort, ?devIdLong, ?moduleIdGps, ?moduleIdGsm, ?moduleIdRf, ?moduleIdSs, ?verProtocolLong, ?verProtocolShort, "
            + " COALESCE((SELECT InternalMobitelConfig_ID FROM Mobitels WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1))";

        public A1InsertConfigId(string connectionString)
            : base(connectionString, QUERY)
        {
            AddParameters(MySqlDbType.String, "?devIdShort", "?devIdLong", "?moduleIdGps", "?moduleIdGsm", "?moduleIdRf", "?moduleIdSs", "?verProtocolLong", "?verProtocolShort");
        }

        /// <summary>
        /// Only the eight identification parameters are set here, and a configObject that is not an
        /// IdConfig throws InvalidCastException.
        /// </summary>
        protected override void SetConfig(object configObject)
        {
            IdConfig config = (IdConfig)configObject;
            MyDbCommand.Parameters["?devIdShort"].Value = config.DevIdShort;
            MyDbCommand.Parameters["?devIdLong"].Value = config.DevIdLong;
            MyDbCommand.Parameters["?moduleIdGps"].Value = config.ModuleIdGps;
            MyDbCommand.Parameters["?moduleIdGsm"].Value = config.ModuleIdGsm;
            MyDbCommand.Parameters["?moduleIdRf"].Value = config.ModuleIdRf;
            MyDbCommand.Parameters["?moduleIdSs"].Value = config.ModuleIdSs;
            MyDbCommand.Parameters["?verProtocolLong"].Value = config.VerProtocolLong;
            MyDbCommand.Parameters["?verProtocolShort"].Value = config.VerProtocolShort;
        }
    }
}
