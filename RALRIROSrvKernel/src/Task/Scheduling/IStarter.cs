/*
 * Start and Stop contract inherited by both IScheduler and ITaskTimer, so schedulers and timers
 * share one lifecycle.
 */
namespace RALRIRO.SrvKernel.Task.Scheduling
{
    /// <summary>
    /// Стартер-останавливатель
    /// </summary>
    internal interface IStarter
    {
        #region Public Methods (2) 

        void Start();
        void Stop();

        #endregion
    }

}
