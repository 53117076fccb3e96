using System;

namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Структура для хранения информации об IP адресах.
    /// </summary>
    struct DnsInfo
    {
        /// <summary>
        /// Resolved address, with the time it was resolved so its age can be checked.
        /// </summary>
        public string IpAddress;
        public DateTime ResolvingTime;
    }
}
