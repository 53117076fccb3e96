using RALRIRO.Protocol.A1.Error;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Подтверждение реконфигурирования зон.
    /// Подробное описание можно найти в документе RS_SP41.doc.
    /// </summary>
    /// <since>07.09.2011</since>    

    public class ZoneConfigConfirm: CommonDescription
    {
        /// <summary>
        /// Номер пакета ReconfigZones, к которому относится данное подтверждение.
        /// </summary>
        private int zoneMsgID;

        /// <summary>
        /// Результат попытки создания/модификации/удаления зоны - новое состояние текущей зоны.
        /// </summary>
        private byte zoneState;

        /// <summary>
        /// Статус выполнения.
        /// </summary>
        private byte result;

        /// <summary>
        /// Получить или установить номер пакета ReconfigZones, к которому относится данное подтверждение.
        /// </summary>
        /// <value>Номер пакета ReconfigZones, к которому относится данное подтверждение.</value>
        public int ZoneMsgID
        {
            get
            {
                // Holds the raw four-byte value read at offset 0 of the confirmation data; no
                // range check is applied here.
                return this.zoneMsgID;
            }
            set
            {
                this.zoneMsgID = value;
            }
        }

        /// <summary>
        /// Получить или установить результат попытки создания/модификации/удаления зоны - новое состояние текущей зоны.
        /// </summary>
        /// <value>Результат попытки создания/модификации/удаления зоны - новое состояние текущей зоны.</value>
        public byte ZoneState
        {
            get
            {
                // Copied as-is from byte 4 of the confirmation data; its meaning is not
                // interpreted by this class.
                return this.zoneState;
            }
            set
            {
                this.zoneState = value;
            }
        }

        /// <summary>
        /// Получить или установить результат выполнения.
        /// </summary>
        /// <value>Результат выполнения.</value>
        public byte Result
        {
            get
            {
                // Copied as-is from byte 5 of the confirmation data.
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }
    }
}
