/*
 * Contract for a server command. It exposes an ID, a description, whether a response is needed,
 * the connection context and an insert check, and Execute returns the SendingInfo to send back.
 */
using RALRIRO.SrvKernel.SrvCommand.Sending;
using TransitServisLib;
using RALRIRO.Sockets.Connection;

namespace RALRIRO.SrvKernel.SrvCommand
{
    #region Public Interfaces (1) 

    public interface ISrvCommand
    {
        #region Public Methods (2) 

        bool IsInsertFunc();
        
        SendingInfo Execute();

        #endregion Public Methods 
        #region Public Properties (4) 

        int CommandID { get; }
        
        string CommandDescr { get; }
        
        bool NeedResponse { get; }
        
        // информация о телетреке и приемопередатчике, который передал сообщение
        ConnectionInfo ConnectionContext { get; }

        #endregion Public Properties 
    }

    #endregion Public Interfaces 
}
