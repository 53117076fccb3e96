namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Проверки значений 64-байтового пакета: координаты (в 1e-7 градуса) и высота вне
    /// допустимого диапазона заменяются нулём; достоверность точки.
    /// </summary>
    public static class ParserServices
    {
        private const int MAX_LATITUDE = 900000000;
        private const int MAX_LONGITUDE = 1800000000;
        private const short MIN_ALTITUDE = -1000;
        private const short MAX_ALTITUDE = 10000;

        public static int CheckForMinMaxValueLati64(int latitude)
        {
            return (latitude < -MAX_LATITUDE || latitude > MAX_LATITUDE) ? 0 : latitude;
        }

        public static int CheckForMinMaxValueLongi64(int longitude)
        {
            return (longitude < -MAX_LONGITUDE || longitude > MAX_LONGITUDE) ? 0 : longitude;
        }

        public static short CheckForMinMaxValueAlti64(short altitude)
        {
            return (altitude < MIN_ALTITUDE || altitude > MAX_ALTITUDE) ? (short)0 : altitude;
        }

        /// <summary>
        /// A point is valid when both coordinates (already checked) are nonzero and the speed is
        /// not negative.
        /// </summary>
        public static bool TestValidity64(int latitude, int longitude, short speed)
        {
            return latitude != 0 && longitude != 0 && speed >= 0;
        }
    }
}
