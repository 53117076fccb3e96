/*
 * Internal logging contract to write a message, clean old information and report the log path.
 */
namespace RALRIRO.SrvKernel.Logging
{
    internal interface ILogger
    {
        #region Public Methods (3) 

        void Write(string message);
        
        void CleanOldInformation();
        
        string GetLogPath();

        #endregion Public Methods 
    }
}
