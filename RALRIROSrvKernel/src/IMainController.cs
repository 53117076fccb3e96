/*
 * Contract through which server parts hand exceptions to a central controller and read its current
 * ServiceState.
 */
using System;

namespace RALRIRO.SrvKernel
{
    public interface IMainController
    {
        #region Public Methods (1) 

        void HandleException(Exception ex);

        #endregion Public Methods 
        #region Public Properties (1) 

        ServiceState State { get; }

        #endregion Public Properties 
    }
}
