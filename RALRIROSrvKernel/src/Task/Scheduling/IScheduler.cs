namespace RALRIRO.SrvKernel.Task.Scheduling
{
    /// <summary>
    /// Диспетчер задач выполняет задачи в соответствии настройками.
    /// 
    /// Данные о таймерах загружаются из таблицы Settings в 
    /// базе данных, там есть строки следующего вида:
    /// 
    /// ttype  - тип задачи,         например BACKUP
    /// ttime  - дата или интевал (sec), например 22.05.2010 10:38 или 60
    /// tmatch - что делает задача,  например BACKUP
    /// 
    /// Диспетчер анализирует строки ttype =... , создает таймеры с 
    /// интервалом или определённой датой, координирует работу таймеров 
    /// между собой для того, чтобы задачи выполнялись вовремя, 
    /// а именно:
    /// 
    /// 1) задача с типом "CRITICAL" выполняется немедленно, резервное копирование должно 
    ///    выполняться вовремя.
    /// 
    /// 2) задача с типом "NONCRITICAL" ожидает наступления допустимого интервала
    ///    резервное копирование никому не должно мешать.
    /// 
    /// </summary>
    internal interface IScheduler : IStarter
    {
        #region Public Methods (1) 

        /// <summary>
        /// Gives the scheduler the task manager it uses to run tasks; called before Start.
        /// </summary>
        void Init(ITaskManager iTaskMngr);

        #endregion
    }

}
