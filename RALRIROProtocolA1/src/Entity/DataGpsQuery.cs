namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Запрос данных GPS из памяти телетрека (команда 36): маски, ограничения и границы выборки.
    /// </summary>
    public class DataGpsQuery : CommonDescription
    {
        /// <summary>Маска проверяемых условий.</summary>
        public uint CheckMask { get; set; }

        /// <summary>Маска событий.</summary>
        public uint Events { get; set; }

        /// <summary>Количество последних записей.</summary>
        public uint LastRecords { get; set; }

        /// <summary>Последние секунды.</summary>
        public uint LastTimes { get; set; }

        /// <summary>Последние метры.</summary>
        public uint LastMeters { get; set; }

        /// <summary>Максимальное количество SMS.</summary>
        public uint MaxSmsNumber { get; set; }

        /// <summary>Маска передаваемых полей.</summary>
        public uint WhatSend { get; set; }

        /// <summary>Начальное время.</summary>
        public int StartTime { get; set; }

        /// <summary>Начальная скорость.</summary>
        public byte StartSpeed { get; set; }

        /// <summary>Начальная широта (* 10-7).</summary>
        public int StartLatitude { get; set; }

        /// <summary>Начальная долгота (* 10-7).</summary>
        public int StartLongitude { get; set; }

        /// <summary>Начальная высота.</summary>
        public byte StartAltitude { get; set; }

        /// <summary>Начальное направление.</summary>
        public byte StartDirection { get; set; }

        /// <summary>Начальный номер записи.</summary>
        public int StartLogId { get; set; }

        /// <summary>Начальные флаги.</summary>
        public byte StartFlags { get; set; }

        /// <summary>Конечное время.</summary>
        public int EndTime { get; set; }

        /// <summary>Конечная скорость.</summary>
        public byte EndSpeed { get; set; }

        /// <summary>Конечная широта (* 10-7).</summary>
        public int EndLatitude { get; set; }

        /// <summary>Конечная долгота (* 10-7).</summary>
        public int EndLongitude { get; set; }

        /// <summary>Конечная высота.</summary>
        public byte EndAltitude { get; set; }

        /// <summary>Конечное направление.</summary>
        public byte EndDirection { get; set; }

        /// <summary>Конечный номер записи.</summary>
        public int EndLogId { get; set; }

        /// <summary>Конечные флаги.</summary>
        public byte EndFlags { get; set; }

        /// <summary>Номер записи №1.</summary>
        public int LogId1 { get; set; }

        /// <summary>Номер записи №2.</summary>
        public int LogId2 { get; set; }

        /// <summary>Номер записи №3.</summary>
        public int LogId3 { get; set; }

        /// <summary>Номер записи №4.</summary>
        public int LogId4 { get; set; }

        /// <summary>Номер записи №5.</summary>
        public int LogId5 { get; set; }
    }
}
