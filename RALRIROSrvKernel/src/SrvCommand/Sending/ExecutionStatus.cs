namespace RALRIRO.SrvKernel.SrvCommand.Sending
{
    /// <summary>
    /// Статус выполнения команды
    /// </summary>
    public enum ExecutionStatus
    {
        /// <summary>
        /// OK is the first member and so the default value.
        /// </summary>
        OK, ERROR_DB, ERROR_DATA,
        Successful = OK, Error = ERROR_DB, NoData = ERROR_DATA
    }
}
