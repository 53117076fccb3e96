namespace RALRIRO.SrvKernel.Task
{
    /// <summary>
    /// Задача.
    /// </summary>
    internal interface ITask
    {
        #region Public Methods (2) 

        /// <summary>
        /// Запускает настроенную задачу.
        /// </summary>
        void Run();

        /// <summary>
        /// Является ли задача критической?
        /// </summary>
        bool IsCritical();

        #endregion Public Methods 

        #region Public Events (1) 

        /// <summary>
        /// Это событие наступает когда задача отработала, 
        /// можно выполнить различные действия, например 
        /// разбудить парсер пришедших команд
        /// </summary>
        event TaskComletedEventHandler OnTaskCompleted;

        #endregion Public Events

        #region Public Properties (1) 

        /// <summary>
        /// Задача выполняется в настоящее время?
        /// </summary>
        bool IsBusy { get; }

        #endregion

    }

    #region Task Delegates (1)

    /// <summary>
    /// Callback with no arguments, raised when a task finishes.
    /// </summary>
    internal delegate void TaskComletedEventHandler();

    #endregion

    /// <summary>
    /// Менеджер задач. Управляет общим списком задач.
    /// </summary>
    internal interface ITaskManager
    {
        #region Public Methods (2) 

        /// <summary>
        /// Есть ли задача в общем списке?
        /// </summary>
        /// <param name="taskName">Имя задачи</param>
        /// <returns>Да или нет</returns>
        bool TaskExist(string taskName);

        /// <summary>
        /// Запуск задачи в соответствии с её типом
        /// </summary>
        /// <param name="taskTypeName">Имя группы задач</param>
        void RunTask(string taskTypeName);

        #endregion Public Methods
    }
}
