namespace RALRIRO.TDataMngrLib.DataManagement
{
    /// <summary>
    /// Диапазон потерянных пакетов телетрека: идентификаторы пакетов сервера, между которыми
    /// данные нужно запросить повторно.
    /// </summary>
    internal struct LostDataRange
    {
        public int MobitelID;
        public long BeginSrvPacketID;
        public long EndSrvPacketID;
    }
}
