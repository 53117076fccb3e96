using System;
using System.Text;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.Protocol.A1
{
    /// <summary>
    /// Вспомогательные функции протокола A1: поиск начала пакета, контрольные суммы, hex
    /// представление, заполнение полей команды, маски и время.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Ищет признак начала пакета "%%".
        /// </summary>
        /// <param name="message">Пакет LEVEL0.</param>
        /// <param name="index">Индекс первого '%' или -1.</param>
        /// <returns>True - если признак найден.</returns>
        public static bool FindMessageStart(byte[] message, out int index)
        {
            for (index = 0; index + 1 < message.Length; index++)
            {
                if (message[index] == 0x25 && message[index + 1] == 0x25)
                {
                    return true;
                }
            }

            index = -1;
            return false;
        }

        /// <summary>
        /// Считает CRC пакета LEVEL1: сумма символов заголовка (кроме слота CRC с индексом 7) и
        /// length символов данных после заголовка, по модулю 64.
        /// </summary>
        /// <param name="level1">Пакет LEVEL1 в символах линии.</param>
        /// <param name="offset">Начало пакета.</param>
        /// <param name="length">Количество символов данных.</param>
        /// <returns>CRC (0-63).</returns>
        public static byte CalculateLevel1CRC(byte[] level1, int offset, int length)
        {
            int sum = 0;
            for (int i = offset; i < offset + 8 + length; i++)
            {
                if (i != offset + 7)
                {
                    sum += level1[i];
                }
            }

            return (byte)(sum & 0x3F);
        }

        /// <summary>
        /// Возвращает hex представление байт (два знака в верхнем регистре на байт, без разделителей).
        /// </summary>
        /// <param name="data">Байты.</param>
        /// <returns>Hex строка.</returns>
        public static String GetStringFromByteArray(byte[] data)
        {
            StringBuilder result = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                result.Append(b.ToString("X2"));
            }

            return result.ToString();
        }

        /// <summary>
        /// Записывает значение в поле команды command[offset .. offset + length); не переданные
        /// байты поля остаются как были.
        /// </summary>
        /// <param name="value">Байты значения.</param>
        /// <param name="command">Команда LEVEL3.</param>
        /// <param name="offset">Начало поля.</param>
        /// <param name="length">Ширина поля.</param>
        public static void FillCommandAttribute(byte[] value, byte[] command, int offset, int length)
        {
            Array.Copy(value, 0, command, offset, Math.Min(value.Length, length));
        }

        /// <summary>
        /// Проверяет, установлен ли бит в маске.
        /// </summary>
        /// <param name="mask">Маска.</param>
        /// <param name="bit">Номер бита.</param>
        /// <returns>True - если бит установлен.</returns>
        public static bool IsBitSetInMask(ushort mask, int bit)
        {
            return ((mask >> bit) & 1) != 0;
        }

        /// <summary>
        /// Упаковывает флаги маски зоны в байт (биты 0-3 в порядке параметров).
        /// </summary>
        /// <returns>Байт маски.</returns>
        public static byte GetMaskForZone(byte entryFlag, byte exitFlag, byte inFlag, byte outFlag)
        {
            return (byte)(entryFlag | (exitFlag << 1) | (inFlag << 2) | (outFlag << 3));
        }

        /// <summary>
        /// Считает CRC данных точек зон: сумма передаваемых значений (долгота / 10, широта / 10)
        /// всех точек всех зон.
        /// </summary>
        /// <param name="zoneConfig">Конфигурация зон.</param>
        /// <returns>CRC.</returns>
        public static int CalculateZoneConfigCRC(ZoneConfig zoneConfig)
        {
            int sum = 0;
            foreach (Zone zone in zoneConfig.ZoneList)
            {
                foreach (ZonePoint point in zone.Points)
                {
                    sum = unchecked(sum + point.Longitude / 10 + point.Latitude / 10);
                }
            }

            return sum;
        }

        /// <summary>
        /// Возвращает время в секундах с 01.01.1970 UTC.
        /// </summary>
        /// <param name="time">Время.</param>
        /// <returns>Секунды с 1970 года.</returns>
        public static int ToUnixTime(DateTime time)
        {
            return (int)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
