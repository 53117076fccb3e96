namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Контрольная зона: маска обработки событий и точки полигона.
    /// </summary>
    public class Zone
    {
        /// <summary>
        /// Инициализирует зону.
        /// </summary>
        /// <param name="mask">Маска зоны.</param>
        /// <param name="points">Точки полигона.</param>
        public Zone(ZoneMask mask, ZonePoint[] points)
        {
            Mask = mask;
            Points = points;
        }

        /// <summary>Маска зоны.</summary>
        public ZoneMask Mask { get; private set; }

        /// <summary>Точки полигона.</summary>
        public ZonePoint[] Points { get; private set; }
    }
}
