using System.Data.SqlClient;
using System.Security;

namespace RALRIRO.SrvKernel.Task
{
    /// <summary>
    /// Задача обнаружения данных, потерянных при обработке в системе RALRIRO
    /// </summary>
    class LostDataFinder : AbstractTask
    {
        /// <summary>
        /// Adds no behaviour; it runs only the base task logic.
        /// </summary>
        public LostDataFinder()
        {
        }
    }
}
