using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.SrvSystem;
using RALRIRO.TDataMngrLib;

namespace TDataMngr
{
    /// <summary>
    /// The data manager service: loads the service and server-connection settings and, once the
    /// hardware key is found, runs the data manager's main controller.
    /// </summary>
    public class TDataMngrService : SrvService
    {
        // Program number of the key's feature that licenses the service (not given by the code).
        private const int HL_FEATURE = 1;

        public TDataMngrService()
        {
            ServiceName = "TDataMngr";
        }

        protected override int GetLogLevel()
        {
            return HL_FEATURE;
        }

        protected override void LoadSettings()
        {
            base.LoadSettings();
            TSettings.LoadSettings();
        }

        protected override IMainController CreateMainController()
        {
            return new TMainController(this);
        }
    }
}
