using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Настройки порогов для определения различных событий.
    /// Подробное описание можно найти в документе RS_SP41.doc.
    /// </summary>
    /// <since>07.09.2011</since>    

    public class EventConfig: CommonDescription
    {
        /// <summary>
        /// Бит выбора порогового значения для скорости.
        /// 0 – разница по скорости в км/ч между текущей точкой и прошлой;
        /// 1 – текущая скорость в км/ч.
        /// </summary>
        private sbyte speedChange;

        /// <summary>
        /// 1-100, Изменение курса больше чем (град/с) (кроме нуля).
        /// </summary>
        private ushort courseBend;

        /// <summary>
        /// 100-65535, Дистанция №1 (м) (кроме нуля).
        /// </summary>
        private ushort distance1;

        /// <summary>
        /// 100-65535, Дистанция №2 (м) (кроме нуля).
        /// </summary>
        private ushort distance2;

        /// <summary>
        /// 32 беззнаковых двухбайтовых элемента массива.
        /// </summary>
        private ushort[] eventMask;

        /// <summary>
        /// 0-250, Минимальное значение скорости (км/ч) для генерации таких событий, 
        /// как EVENT_COURSE_BEND и EVENT_SPEED_CHANGE.
        /// </summary>
        private ushort minSpeed;

        /// <summary>
        /// 1-65535, Таймер №1 (с) (кроме нуля).
        /// </summary>
        private ushort timer1;

        /// <summary>
        /// 1-65535, Таймер №2 (с) (кроме нуля).
        /// </summary>
        private ushort timer2;

        /// <summary>
        /// Резервированное значение.
        /// </summary>
        private ushort gprsEmail;

        /// <summary>
        /// Получить или задать Бит выбора порогового значения для скорости.
        /// 0 – разница по скорости в км/ч между текущей точкой и прошлой;
        /// 1 – текущая скорость в км/ч.
        /// </summary>
        public sbyte SpeedChange
        {
            get
            {
                return this.speedChange;
            }
            set
            {
                this.speedChange = value;
            }
        }

        /// <summary>
        /// Получить или задать 1-100, Изменение курса больше чем (град/с) (кроме нуля).
        /// </summary>
        public ushort CourseBend
        {
            get
            {
                return this.courseBend;
            }
            set
            {
                this.courseBend = value;
            }
        }

        /// <summary>
        /// Получить или задать 100-65535, Дистанция №1 (м) (кроме нуля).
        /// </summary>
        public ushort Distance1
        {
            get
            {
                return this.distance1;
            }
            set
            {
                this.distance1 = value;
            }
        }

        /// <summary>
        /// Получить или задать 100-65535, Дистанция №2 (м) (кроме нуля).
        /// </summary>
        public ushort Distance2
        {
            get
            {
                return this.distance2;
            }
            set
            {
                this.distance2 = value;
            }
        }

        /// <summary>
        /// Получить или задать 32 беззнаковых двухбайтовых элемента массива.
        /// </summary>
        public ushort[] EventMask
        {
            get
            {
                return this.eventMask;
            }
            set
            {
                this.eventMask = value;
            }
        }

        /// <summary>
        /// Получить или задать 0-250, Минимальное значение скорости (км/ч) для генерации таких событий, 
        /// как EVENT_COURSE_BEND и EVENT_SPEED_CHANGE.
        /// </summary>
        public ushort MinSpeed
        {
            get
            {
                return this.minSpeed;
            }
            set
            {
                this.minSpeed = value;
            }
        }

        /// <summary>
        /// Получить или задать 1-65535, Таймер №1 (с) (кроме нуля).
        /// </summary>
        public ushort Timer1
        {
            get
            {
                return this.timer1;
            }
            set
            {
                this.timer1 = value;
            }
        }

        /// <summary>
        /// Получить или задать 1-65535, Таймер №2 (с) (кроме нуля).
        /// </summary>
        public ushort Timer2
        {
            get
            {
                return this.timer2;
            }
            set
            {
                this.timer2 = value;
            }
        }

        /// <summary>
        /// Получить или задать 0, резервированное беззнаковое 2-ух байтовое целое число.
        /// </summary>
        /// <value>Резервированное значение.</value>
        public ushort GprsEmail
        {
            get
            {
                return this.gprsEmail;
            }
            set
            {
                this.gprsEmail = value;
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса EventConfig.
        /// </summary>
        public EventConfig()
        {
            // Defaults sit at the lower edge of each validated range (CourseBend 1, distances 100,
            // timers nonzero), so a freshly built object passes Validate.
            this.courseBend = 1;
            this.distance1 = 100;
            this.distance2 = 100;
            // The decoder writes 32 elements into this array by index, so replacing it with a
            // shorter array through the setter makes decoding throw.
            this.eventMask = new ushort[32];
            this.timer1 = 60;
            this.timer2 = 600;
        }

        /// <summary>
        /// Проверяет корректность заполнения полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            errorMessage = String.Empty;

            // Checks run in field order and stop at the first failure, so errorMessage only ever
            // reports one field.
            if ((this.CourseBend < 1) || (this.CourseBend > 100))
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "CourseBend(Отклонение от курса)", "EventConfig(Конфигурация событий)", 1, 100);
                return false;
            }

            // Only the lower bound needs testing; ushort already caps the value at 65535.
            if (this.Distance1 < 100)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "Distance1(Дистанция №1)", "EventConfig(Конфигурация событий)", 100, UInt16.MaxValue);
                return false;
            }

            if (this.Distance2 < 100)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "Distance2(Дистанция №2)", "EventConfig(Конфигурация событий)", 100, UInt16.MaxValue);
                return false;
            }

            // A null EventMask set through the property would throw here rather than fail
            // validation; an array shorter than 32 passes.
            if (this.EventMask.Length > 32)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "EventMask(Массив масок событий)", "EventConfig(Конфигурация событий)", 32);
                return false;
            }

            // Zero is allowed, so only the upper bound of 250 is checked.
            if (this.MinSpeed > 250)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "MinSpeed(Минимальное значение скорости)", "EventConfig(Конфигурация событий)", 0, 250);
                return false;
            }

            // Zero is the one ushort value that fails; any other value passes.
            if (this.Timer1 < 1)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "Timer1(Таймер №1)", "EventConfig(Конфигурация событий)", 1, UInt16.MaxValue);
                return false;
            }

            if (this.Timer2 < 1)
            {
                errorMessage = String.Format("A1_11. Значение атрибута {0} сущности {1} должно быть в диапазоне от {2} до {3}.", "Timer2(Таймер №2)", "EventConfig(Конфигурация событий)", 1, UInt16.MaxValue);
                return false;
            }

            return true;
        }
    }

}
