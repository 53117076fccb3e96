/*
 * Caches database command objects by their type's simple name. Each one is created through the
 * injected factory on first request, and that same instance is returned on later requests. A
 * single lock guards both the lookup-or-create step and the Size count.
 */
using System.Collections.Generic;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand.Factory;
using RALRIRO.SrvKernel.Logging;

namespace RALRIRO.SrvKernel.DataManagement.Cache
{
    public class CommandCache
        : ICommandCache
    {
        #region Fields

        /// <summary>
        /// Keyed by typeof(T).Name without the namespace, so two command types with the same simple
        /// name share one entry.
        /// </summary>
        private readonly Dictionary<string, ISrvDbCommand> _cache;

        private readonly IDbCommandFactory _commandFactory;

        private readonly object _syncObject = new object();

        #endregion

        #region .ctor

        private CommandCache()
        {
        }

        public CommandCache(IDbCommandFactory commandFactory)
        {
            _commandFactory = commandFactory;

            _cache = new Dictionary<string, ISrvDbCommand>();
        }

        #endregion

        #region Implementation of ICommandCache

        public ISrvDbCommand GetDbCommand<T>() where T : SrvDbCommand
        {
            ISrvDbCommand result;

            var commandName = typeof (T).Name;

            // The check and the insert run under one lock, and the factory call happens inside it,
            // so concurrent first requests for a type create and store only one command.
            lock (_syncObject)
            {
                if (_cache.ContainsKey(commandName))
                {
                    // Throws InvalidCastException if the entry was stored for another type with
                    // the same simple name.
                    result = (T)_cache[commandName];
                }
                else
                {
                    result = _commandFactory.GetDbCommand<T>();
                    _cache.Add(commandName, result);
                }

            }

            return result;
        }

        public int Size
        {
            get
            {
                int result;

                lock (_syncObject)
                {
                    result = _cache.Count;
                }

                return result;
            }
        }

        #endregion
    }
}
