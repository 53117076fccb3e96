/*
 * Contract for a pool of database commands: Init receives a connection string, GetDbCommand
 * returns a command chosen by its SrvDbCommand subtype T, and PoolSize reports how large the pool
 * is.
 */
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using System.Collections.Concurrent;

namespace RALRIRO.SrvKernel.DataManagement.Cache
{
    public interface ICommandPool
    {
        #region Public Methods (2) 

        //|
        //|  Инициализация
        //|
        void Init(string connectionString);        

        //|
        //|  Запрос команды
        //|
        ISrvDbCommand GetDbCommand<T>() where T : SrvDbCommand;         
        
        #endregion Public Methods 

        #region Public Properties (1) 

        int PoolSize { get; }
        
        #endregion Public Properties 
    }
}
