namespace RALRIRO.SrvKernel
{
    using System;
    /// <summary>
    /// Класс предназначен для передачи параметров событий
    /// </summary>
    public class EventArgsEx : EventArgs
    {        
        /// <summary>
        /// Сообщение
        /// </summary> 
        public string Message = "";
    }
}
