/*
 * Internal contract with an Inspect operation and a Stop operation.
 */
namespace RALRIRO.SrvKernel.SrvSystem.Hp
{
    internal interface IHLFinder
    {
        void Inspect();

        void Stop();
    }
}
