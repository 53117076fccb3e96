namespace RALRIRO.SrvKernel.Task.Scheduling
{
    /// <summary>
    /// Типы таймера.
    /// </summary>
    internal enum TimerType
    {
        /// <summary>
        /// Таймер с интервалом выполнения задачи.
        /// </summary>
        Interval,

        /// <summary>
        /// Таймер в определенное дату.
        /// </summary>
        Date
    }
}
