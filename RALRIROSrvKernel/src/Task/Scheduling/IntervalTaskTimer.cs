/*
 * Timer for tasks that run at an interval. The constructor passes the task type name, the untyped
 * interval value and the elapsed handler unchanged to the TaskTimer base, and the class overrides
 * two protected hooks of that base.
 */
using System;
using System.Timers;

//|
//|  Таймер с интервалом выполнения задачи.
//|
namespace RALRIRO.SrvKernel.Task.Scheduling
{
    internal class IntervalTaskTimer : TaskTimer
    {
        #region Конструкторы (1)

         internal IntervalTaskTimer(
            string taskTypeName, object intervalValue, ElapsedEventHandler elapsedDelegate)
            : base(taskTypeName, intervalValue, elapsedDelegate)
        {
        }

        #endregion Конструкторы

        #region Методы (2)

        // Защищенные методы (2) 

        protected override void TimerElapsed() // перекрывает TaskTimer
        {
        }
        protected override int CalculatePeriod(object intervalValue)
        {
            throw new Exception("CalculatePeriod not implemented yet");
        }

        #endregion Методы
    }
}
