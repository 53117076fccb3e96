using System;

namespace RALRIRO.SrvKernel.SrvCommand
{
    /// <summary>
    /// Структура для хранения статистики по телетреку
    /// </summary>
    struct Statistics
    {
        /// <summary>
        /// Start and finish times of one tracker's processing.
        /// </summary>
        public DateTime StartTime;
        public DateTime FinishTime;
    }
}
