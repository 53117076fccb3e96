namespace RALRIRO.TDataMngrLib.Communication.Inspection
{
    /// <summary>
    /// Watches the database and the server until both can be reached; the owner runs Observe on
    /// its own thread and reports the result of each server connection attempt.
    /// </summary>
    internal interface IConnectionsObserver
    {
        bool Active { get; }

        void Observe();

        void SetSrvConnectionResult(bool isOk);

        void StopObserve();
    }
}
