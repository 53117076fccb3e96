/*
 * Contract for a component that can be started, stopped and asked to send a SendingInfo response.
 */
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.Communication
{
    public interface ICommunicator
    {     
        #region Public Methods (3) 

        void Send(SendingInfo response);
        
        void Start();
        
        void Stop();

        #endregion Public Methods 
    }
}
