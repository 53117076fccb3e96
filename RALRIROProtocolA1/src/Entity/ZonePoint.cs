namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Точка полигона контрольной зоны (координаты * 10-7).
    /// </summary>
    public class ZonePoint
    {
        /// <summary>
        /// Инициализирует точку зоны.
        /// </summary>
        /// <param name="latitude">Широта.</param>
        /// <param name="longitude">Долгота.</param>
        public ZonePoint(int latitude, int longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Широта.</summary>
        public int Latitude { get; private set; }

        /// <summary>Долгота.</summary>
        public int Longitude { get; private set; }
    }
}
