// Stand-in for the outside library TransitServisLib (not available): only the members the project calls.
using System;

namespace TransitServisLib
{
    /// <summary>
    /// Payload of a socket error: error code, text with stack trace, peer IP and time.
    /// </summary>
    public class MessageErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public string IPaddress { get; set; }
        public DateTime DTime { get; set; }
    }
}
