using System;
using System.Text;

namespace RALRIRO.Protocol.A1
{
    /// <summary>
    /// Преобразования уровня LEVEL1 протокола A1: значения в символы линии и упаковка 8-битных
    /// байт LEVEL3 в 6-битные символы (3 байта - 4 символа, старшие биты первыми).
    /// Символ линии = значение + 0x30 (по модулю 256), так 6-битные значения дают символы '0'..'o'.
    /// </summary>
    public static class Level1Converter
    {
        /// <summary>
        /// Смещение символа линии относительно значения.
        /// </summary>
        private const byte SYMBOL_OFFSET = 0x30;

        /// <summary>
        /// Возвращает символ линии для значения.
        /// </summary>
        /// <param name="value">Значение.</param>
        /// <returns>Символ.</returns>
        public static byte ValueToSymbol(byte value)
        {
            return unchecked((byte)(value + SYMBOL_OFFSET));
        }

        /// <summary>
        /// Возвращает значение символа линии.
        /// </summary>
        /// <param name="symbol">Символ.</param>
        /// <returns>Значение.</returns>
        public static byte SymbolToValue(byte symbol)
        {
            return unchecked((byte)(symbol - SYMBOL_OFFSET));
        }

        /// <summary>
        /// Упаковывает байты в 6-битные символы линии (каждые 3 байта - 4 символа).
        /// </summary>
        /// <param name="data">Байты (длина кратна 3).</param>
        /// <returns>Символы линии.</returns>
        public static byte[] Encode8BitTo6(byte[] data)
        {
            byte[] result = new byte[data.Length / 3 * 4];
            for (int i = 0, j = 0; i + 2 < data.Length; i += 3, j += 4)
            {
                int group = (data[i] << 16) | (data[i + 1] << 8) | data[i + 2];
                for (int k = 0; k < 4; k++)
                {
                    result[j + k] = ValueToSymbol((byte)((group >> (18 - 6 * k)) & 0x3F));
                }
            }

            return result;
        }

        /// <summary>
        /// Распаковывает 6-битные символы линии в байты (каждые 4 символа - 3 байта).
        /// </summary>
        /// <param name="symbols">Символы линии (длина кратна 4).</param>
        /// <returns>Байты.</returns>
        public static byte[] Decode6BitTo8(byte[] symbols)
        {
            byte[] result = new byte[symbols.Length / 4 * 3];
            for (int i = 0, j = 0; i + 3 < symbols.Length; i += 4, j += 3)
            {
                int group = 0;
                for (int k = 0; k < 4; k++)
                {
                    group = (group << 6) | (SymbolToValue(symbols[i + k]) & 0x3F);
                }

                result[j] = (byte)(group >> 16);
                result[j + 1] = (byte)(group >> 8);
                result[j + 2] = (byte)group;
            }

            return result;
        }

        /// <summary>
        /// Возвращает строку из символов линии (каждый символ - код знака).
        /// </summary>
        /// <param name="symbols">Символы линии.</param>
        /// <returns>Строка.</returns>
        public static String BytesToString(byte[] symbols)
        {
            StringBuilder result = new StringBuilder(symbols.Length);
            foreach (byte symbol in symbols)
            {
                result.Append((char)SymbolToValue(symbol));
            }

            return result.ToString();
        }

        /// <summary>
        /// Возвращает байты пакета по его hex представлению (см. Util.GetStringFromByteArray).
        /// </summary>
        /// <param name="hex">Hex строка, два знака на байт.</param>
        /// <returns>Байты пакета.</returns>
        public static byte[] StringToByteArray(String hex)
        {
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return result;
        }
    }
}
