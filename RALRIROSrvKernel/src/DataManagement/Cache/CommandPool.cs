/*
 * Keeps one shared pool per process, keyed by the full name of each command type. Init must run
 * first, since it creates the factory that GetDbCommand uses to build new commands. GetDbCommand
 * reuses the first command whose IsBusy is false and marks it busy. A command becomes free again
 * when its CloseConnection clears IsBusy, which Execute always does on finishing. All access goes
 * through one lock.
 */
using System.Collections.Generic;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand.Factory;
using RALRIRO.SrvKernel.ErrorHandling;

namespace RALRIRO.SrvKernel.DataManagement.Cache
{
    /// <summary>
    /// Process-wide pool of database commands: keeps the instances of each command type and hands
    /// out one that is not busy, creating a new one through the factory when all are in use.
    /// </summary>
    public class CommandPool : ICommandPool
    {
        private static readonly CommandPool instance = new CommandPool();

        private readonly Dictionary<string, List<SrvDbCommand>> pool = new Dictionary<string, List<SrvDbCommand>>();
        private readonly object syncObject = new object();
        private IDbCommandFactory factory;
        private string connectionString;

        public static CommandPool Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A different connection string drops the commands made with the old one.
        /// </summary>
        public void Init(string connectionString)
        {
            lock (syncObject)
            {
                // Calling Init again with the same string returns early, so the factory and all
                // pooled commands are kept.
                if (this.connectionString == connectionString)
                    return;

                this.connectionString = connectionString;
                factory = new DbCommandFactory(connectionString);
                pool.Clear();
            }
        }

        public ISrvDbCommand GetDbCommand<T>() where T : SrvDbCommand
        {
            lock (syncObject)
            {
                // Before any Init the factory is null, so every request fails here.
                if (factory == null)
                    throw new System.ApplicationException(AppError.DB_COMMAND_POOL);

                List<SrvDbCommand> commands;
                if (!pool.TryGetValue(typeof(T).FullName, out commands))
                {
                    commands = new List<SrvDbCommand>();
                    pool.Add(typeof(T).FullName, commands);
                }

                // Example: two pooled commands of one type are both busy, so a third is built and
                // the pool grows to three.
                SrvDbCommand result = commands.Find(c => !c.IsBusy);
                if (result == null)
                {
                    result = (SrvDbCommand)factory.GetDbCommand<T>();
                    commands.Add(result);
                }

                // Marking the command busy inside the lock stops two threads from getting the same
                // instance.
                result.IsBusy = true;
                return result;
            }
        }

        public int PoolSize
        {
            get
            {
                lock (syncObject)
                {
                    // Counts busy and idle commands alike.
                    int size = 0;
                    foreach (List<SrvDbCommand> commands in pool.Values)
                        size += commands.Count;
                    return size;
                }
            }
        }
    }
}
