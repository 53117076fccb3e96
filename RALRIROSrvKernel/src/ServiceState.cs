/*
 * Lifecycle states reported by IMainController.State; Undefined is 0 and therefore the default
 * value.
 */
namespace RALRIRO.SrvKernel
{
    public enum ServiceState
    {
        Undefined,
        Start,
        Stop,
        Operate,
        ConnectionWaiting
    }
}
