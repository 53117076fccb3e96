/*
 * Base class for tasks implementing ITask, from which LostDataFinder derives; it declares the
 * OnTaskCompleted event and exposes its private busy flag read-only through IsBusy.
 */
using System;
using System.Data.SqlClient;

using RALRIRO.SrvKernel.DataManagement;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.Task
{
    /// <summary>
    /// Абстрактная задача. Содержит общую обязательную логику для всех задач.
    /// </summary>
    abstract class AbstractTask : ITask
    {
        private Boolean isBusy;

        
        #region ITask Members

        public event TaskComletedEventHandler OnTaskCompleted;
        
        public void Run()
        {
        }

        public Boolean IsBusy
        {
            get { return isBusy; }
        }

        public Boolean IsCritical()
        {
            throw new NotImplementedException("IsBusy not implemented yet");
        }

        #endregion
    }
}
