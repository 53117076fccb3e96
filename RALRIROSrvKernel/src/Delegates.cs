/*
 * Public delegate types for a parameterless notification, a handler taking one object parameter,
 * and an event taking a sender and EventArgsEx.
 */
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel
{
    #region Public Delegates (3) 

        public delegate void SimpleEventDelegate();

        public delegate void HandleCommandDelegate(object parameter);

        public delegate void CommonEventDelegate(object sender, EventArgsEx args);
        
    #endregion Public Delegates 
}
