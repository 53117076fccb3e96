/*
 * Contract for getting one command instance per command type and counting the cached instances.
 */
using RALRIRO.SrvKernel.DataManagement.SrvDBCommand;

namespace RALRIRO.SrvKernel.DataManagement.Cache
{
	public interface ICommandCache
	{
		ISrvDbCommand GetDbCommand<T>()
				where T : SrvDbCommand;
		int Size { get;}
	}
}
