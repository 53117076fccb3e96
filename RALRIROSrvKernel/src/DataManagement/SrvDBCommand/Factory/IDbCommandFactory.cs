/*
 * Abstraction that produces a command object of the requested command type.
 */
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand.Factory
{
    public interface IDbCommandFactory
    {
        ISrvDbCommand GetDbCommand<T>() where T : SrvDbCommand;
    }
}
