using System.ServiceProcess;

namespace TDataMngr
{
    /// <summary>
    /// Entry point: hands the service to the service manager (mono-service here).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ServiceBase.Run(new TDataMngrService());
        }
    }
}
