using RALRIRO.SrvKernel;
using RALRIRO.SrvKernel.SrvSystem.Messages;

namespace RALRIRO.TDataMngrLib.Communication
{
    /// <summary>
    /// The data manager's main controller: takes messages and loads the server connection settings
    /// from the database for the connections observer.
    /// </summary>
    public interface ITMainController : IMainController, IMsgDispatcher
    {
        void LoadSrvConnectionSettings();
    }
}
