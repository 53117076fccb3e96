namespace RALRIRO.TDataMngrLib.DataManagement
{
    /// <summary>
    /// Настройки телетрека из базы данных: короткий идентификатор, MobitelID и идентификатор
    /// последнего сохранённого пакета сервера.
    /// </summary>
    internal struct MobitelCfg
    {
        public string DevIdShort;
        public int MobitelID;
        public long LastPacketID;
    }
}
