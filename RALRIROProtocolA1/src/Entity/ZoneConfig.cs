using System;
using System.Collections.Generic;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Конфигурация контрольных зон (команда 15). Кодируется в 25 пакетов, поэтому хранит
    /// списки пакетов и их hex представлений.
    /// </summary>
    public class ZoneConfig : CommonDescription
    {
        /// <summary>Список зон.</summary>
        public List<Zone> ZoneList { get; } = new List<Zone>();

        /// <summary>Количество зон.</summary>
        public int ZoneCount
        {
            get { return ZoneList.Count; }
        }

        /// <summary>Идентификатор пакета ReconfigZones, который телетрек вернет в подтверждении.</summary>
        public int ZoneMsgID { get; set; }

        /// <summary>Пакеты уровня LEVEL0 по порядку.</summary>
        public new List<byte[]> Source { get; } = new List<byte[]>();

        /// <summary>Hex представления пакетов по порядку.</summary>
        public new List<String> Message { get; } = new List<String>();

        /// <summary>
        /// Добавляет зону.
        /// </summary>
        /// <param name="zone">Зона.</param>
        public void AddZone(Zone zone)
        {
            ZoneList.Add(zone);
        }

        /// <summary>
        /// Добавляет пакет уровня LEVEL0.
        /// </summary>
        /// <param name="source">Пакет.</param>
        public void AddSource(byte[] source)
        {
            Source.Add(source);
        }

        /// <summary>
        /// Добавляет hex представление пакета.
        /// </summary>
        /// <param name="message">Hex строка.</param>
        public void AddMessage(String message)
        {
            Message.Add(message);
        }

        /// <summary>
        /// Проверяет количество зон (не больше 64) и общее количество точек (не больше 256).
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            errorMessage = String.Empty;
            if (ZoneCount > 64)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "ZoneCount(Количество зон)", "ZoneConfig(Конфигурация контрольных зон)", 0, 64);
                return false;
            }

            int points = 0;
            foreach (Zone zone in ZoneList)
            {
                points += zone.Points.Length;
            }

            if (points > 256)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "Points(Точки зон)", "ZoneConfig(Конфигурация контрольных зон)", 256);
                return false;
            }

            return true;
        }
    }
}
