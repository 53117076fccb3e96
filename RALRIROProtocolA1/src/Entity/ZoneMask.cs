using System;
using RALRIRO.Protocol.A1.Error;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Класс используется при конфигурировании зон. Описывает маску (набор битов задающих правила обработки событий с зонами)
    /// в формате протокола A1 версии 1. 
    /// Подробное описание можно найти в документе RS_SP41.doc.
    /// </summary>
    /// <since>07.09.2011</since>    
    public class ZoneMask
    {
        /// <summary>
        /// Обновлять время входа при каждом входе в эту зону (если запись уже имеется), 0-да, 1-нет.
        /// </summary>
        public readonly byte EntryFlag;

        /// <summary>
        /// Обновлять время выхода при каждом выходе из этой зоны (если запись уже имеется), 0-да, 1-нет.
        /// </summary>
        public readonly byte ExitFlag;

        /// <summary>
        /// При входе в эту зону вывести сообщение для диспетчера, 0-да, 1-нет.
        /// </summary>
        public readonly byte InFlag;

        /// <summary>
        /// При выходе из этой зоны вывести сообщение для диспетчера, 0-да, 1-нет.
        /// </summary>
        public readonly byte OutFlag;

        /// <summary>
        /// Инициализирует экземпляр класса ZoneMask.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Выбрасывается если какой-либо из параметров <c>entryFlag</c>, <c>exitFlag</c>, <c>inFlag</c> или <c>outFlag</c> имеет значение 
        /// отличное от 0 или 1.</exception>
        /// <param name="entryFlag">Значение для <see cref="EntryFlag"/>.</param>
        /// <param name="exitFlag">Значение для <see cref="ExitFlag"/>.</param>
        /// <param name="inFlag">Значение для <see cref="InFlag"/>.</param>
        /// <param name="outFlag">Значение для <see cref="OutFlag"/>.</param>
        public ZoneMask(byte entryFlag, byte exitFlag, byte inFlag, byte outFlag)
        {
            // All four flags share the rule 0 or 1; a value of 2 or more is rejected before any
            // field is set, so a thrown constructor never leaves a half-filled mask.
            if (entryFlag > 1)
            {
                throw new ArgumentOutOfRangeException("entryFlag", String.Format("Параметр {0} может иметь значения только 0 или 1", "entryFlag"));
            }

            if (exitFlag > 1)
            {
                throw new ArgumentOutOfRangeException("exitFlag", String.Format("Параметр {0} может иметь значения только 0 или 1", "exitFlag"));
            }

            if (inFlag > 1)
            {
                throw new ArgumentOutOfRangeException("inFlag", String.Format("Параметр {0} может иметь значения только 0 или 1", "inFlag"));
            }

            if (outFlag > 1)
            {
                throw new ArgumentOutOfRangeException("outFlag", String.Format("Параметр {0} может иметь значения только 0 или 1", "outFlag"));
            }

            // Fields are readonly, so the mask cannot change after these assignments; building a
            // different mask means constructing a new instance.
            EntryFlag = entryFlag;
            ExitFlag = exitFlag;
            InFlag = inFlag;
            OutFlag = outFlag;
        }
    }
}
