namespace RALRIRO.SrvKernel.SrvCommand
{
    /// <summary>
    /// Process-wide mutable state shared by every caller without any locking.
    /// </summary>
    public static class LogIdUtil
    {
        /// <summary>
        /// для клиентов GoProtocol сохраняет LogID сл. сохраненной записи
        /// </summary>
        public static uint logIdPreviouse = 0;

        public static bool flagFirstLogIdSave = false;//если true - то первое сохранение LogIdPrevious для клиентов протокола GoProtocol
    }
}
