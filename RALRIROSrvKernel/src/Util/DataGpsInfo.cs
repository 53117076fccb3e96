namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Поля 32-байтового блока GPS телетрека в текстовом виде (строка буфера GPS).
    /// </summary>
    public class DataGpsInfo
    {
        public string MobitelID { get; set; }

        public string LogID { get; set; }

        public string UnixTime { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Speed { get; set; }

        public string Direction { get; set; }

        public string Valid { get; set; }

        public string Events { get; set; }
    }
}
