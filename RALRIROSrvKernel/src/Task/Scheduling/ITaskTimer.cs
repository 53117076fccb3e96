/*
 * Timer contract that adds the task type name, the TimerType and a NeedBreak check to Start and
 * Stop.
 */
namespace RALRIRO.SrvKernel.Task.Scheduling
{
    /// <summary>
    /// Таймер.
    /// </summary>
    internal interface ITaskTimer : IStarter
    {
        #region Public Methods (3) 

        string GetTaskTypeName();
        TimerType GetTimerType();

        bool NeedBreak(); // требуется прерывание 

        #endregion Public Methods
    }

}
