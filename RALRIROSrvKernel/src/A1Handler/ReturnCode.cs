using RALRIRO.SrvKernel.SrvCommand.Sending;

namespace RALRIRO.SrvKernel.A1Handler
{
    /// <summary>
    /// Result code that MsgHandler compares command results with.
    /// </summary>
    public static class ReturnCode
    {
        public const ExecutionStatus Success = ExecutionStatus.OK;
    }
}
