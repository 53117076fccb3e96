/*
 * Builds a new command instance on every call by reflection, passing the stored connection string
 * as the single constructor argument.
 */
using System;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand.Factory
{
	public class DbCommandFactory
			: IDbCommandFactory
	{
		#region Fields

		private readonly string _connectionString;

		#endregion

		#region .ctor

		private DbCommandFactory()
		{
		}

		public DbCommandFactory(string connectionString)
		{
			_connectionString = connectionString;
		}

		#endregion

		#region Implementation of IDbCommandFactory

		public ISrvDbCommand GetDbCommand<T>() where T : SrvDbCommand
		{
			// T needs a public constructor that accepts one string; otherwise Activator throws
			// MissingMethodException.
			return (SrvDbCommand)Activator.CreateInstance(typeof(T), new object[1] { _connectionString });
		}

		#endregion
	}
}
