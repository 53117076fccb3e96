using System.Collections.Generic;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Ответ телетрека с данными GPS (команды 46, 49): маска переданных полей и записи.
    /// </summary>
    public class DataGpsAnswer : CommonDescription
    {
        /// <summary>
        /// Записи GPS в порядке пакета.
        /// </summary>
        private readonly List<DataGps> items = new List<DataGps>();

        /// <summary>
        /// Получить или задать маску полей, переданных в каждой записи.
        /// </summary>
        public ushort WhatWrite { get; set; }

        /// <summary>
        /// Добавляет запись GPS.
        /// </summary>
        /// <param name="item">Запись GPS.</param>
        public void Add(DataGps item)
        {
            items.Add(item);
        }
    }
}
