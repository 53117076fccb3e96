/*
 * Internal delegate signatures: one that produces a SendingInfo, two that consume one, a stop
 * handler with sender and EventArgs, and an exception callback.
 */
using System; 
using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel
{
    internal delegate SendingInfo ExecuteDelegate();
    internal delegate void SendDelegate(SendingInfo response);
    internal delegate void ResponseCallbackDelegate(SendingInfo response);
    internal delegate void StopEventDelegate(object sender, EventArgs e);
    internal delegate void ExceptionCallbackDelegate(Exception ex);
}
