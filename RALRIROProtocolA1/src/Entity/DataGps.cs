using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Класс описывает Сообщение об открытом состоянии датчикв (нагрузки на датчик) и других 
    /// сложных параметрах, расчитываемых на основе координат. 
    /// </summary>
    /// <since>07.09.2011</since>    
    public class DataGps
    {
        /// <summary>
        /// Получить или установить Время GPS (секунды с 1.01.00 00:00:00).
        /// </summary>
        /// <value>Время GPS (секунды с 1.01.00 00:00:00).</value>
        public Int32 Time { get; set; }

        /// <summary>
        /// Получить или установитьШирота (* 10-7, положит. число - северное полушарие).
        /// </summary>
        /// <value>Широта (* 10-7, положит. число - северное полушарие).</value>
        public Int32 Latitude { get; set; }

        /// <summary>
        /// Получить или установить Долгота (* 10-7, положит. число - восточное полушарие).
        /// </summary>
        /// <value>Долгота (* 10-7, положит. число - восточное полушарие).</value>
        public Int32 Longitude { get; set; }


        /// <summary>
        /// Получить или установить Высота (метры / 16, т.е. значения 0-4095 м)
        /// </summary>
        /// <value>Высота (метры / 16, т.е. значения 0-4095 м)</value>
        public Byte Altitude { get; set; }

        /// <summary>
        /// Получить или установить Направление (азимут, 0-255)
        /// Азимут = Direction * 360 / 256 
        /// </summary>
        /// <value>Направление (азимут, 0-255)
        /// Азимут = Direction * 360 / 256 </value>
        public Byte Direction { get; set; }

        /// <summary>
        /// Получить или установить Скорость: 0-255 км/ч
        /// </summary>
        /// <value>Скорость: 0-255 км/ч</value>
        public Byte Speed { get; set; }

        /// <summary>
        /// Получить или установить LogID
        /// </summary>
        /// <value>LogID</value>
        public Int32 LogID { get; set; }

        /// <summary>
        /// Получить или установить Флаги
        /// бит[0] – датчик ST состояние |empty« (аналоговый датчик ст.числа) |open« (параллельный датчик ST);
        /// бит[1] – датчик TR состояние |empty« (аналоговый датчик ст.числа) |open« (параллельный датчик ST);
        /// бит[2] – датчик перегрузки состояние |empty« (аналоговый датчик ст.числа) |open« (параллельный датчик ST);
        /// бит[3] – корректность GPS (с последней передачи прошло &lt; 2500 сек и координаты заданы верно);
        /// бит[6] – звук в кабине (0) или нет (1);
        /// бит[7] – сообщение новое (1) или нет (0); (это самый последний датчик GPS, и первый, полученный при разборе)
        /// </summary>
        /// <value>Флаги</value>
        public byte Flags { get; set; }

        /// <summary>
        /// Получить или установить Корректность GPS Если 0 - координаты недоступны или некорректны, 
        /// 1 - координаты доступны и корректны
        /// </summary>
        /// <value>Корректность GPS</value>
        public Boolean Valid { get; set; }

        /// <summary>
        /// Получить или установить  Маска событий
        /// Бит[0]  – превышение заданной для данного объекта скорости (скорость задана в ConfigEvent и CourseOverSpeed == available)
        /// Бит[1]  – резкое изменение скорости (разница скоростей ≥ задан. в ConfigEvent.SpeedChange и CourseChDeltaSp == available)
        /// Бит[2]  – резкий разворот (не далее 30 м от смены курса больше задан. в ConfigEvent.CourseBend и FastCourse == available)
        /// расстояние до максимальной смены курса в грубом приближении = (текущая скорость в м/сек * время между измерениями,
        ///  задается конфигурацией)/2
        /// Бит[3]  – движение, остановка (в пределах 30 м в течении задан. в ConfigEvent.Timer2 и MoveStop == available)
        /// Бит[4]  – срабатывание датчика тревоги ( CarSound вкл.)
        /// Бит[5]  – выход из зоны (Zone == available)
        /// Бит[6]  – вход в зону (Zone == available)
        /// Бит[7]  – не используется
        /// Бит[8]  – нарушение дистанции №1 (D1 == available и диапазон 100–65535 м)
        /// Бит[9]  – нарушение дистанции №2 (D2 == available и диапазон 100–65535 м)
        /// Бит[10] – кнопка SOS
        /// Бит[11] – превышение скорости движения в течении задан. в ConfigEvent.Timer1 (TimeOverSpeed == available и диапазон 1–65535 c)
        /// Бит[12] – искусственный спутник (из-за интенсивного вращения машины GPS приемник «думает», что он в космосе) из расчета углов между линиями
        /// от спутников
        /// Бит[13] – угол и скорость равны 0 (есть угол – значит, есть односпутниковая навигация)
        /// Бит[14] – ускорение резче, чем задано в ConfigEvent.SpeedChange (SpeedDelta == available и диапазон 1–100)
        /// Бит[15] – не используется
        /// Бит[16] – первый расчетный сигнал резких ускорений OpenSensor 1
        /// Бит[17] – второй расчетный сигнал резких ускорений OpenSensor 2
        /// Бит[18] – третий расчетный сигнал резких ускорений OpenSensor 3
        /// Бит[19] – переход на резервный КА при низком заряде основного
        /// Бит[20] – зафиксирован сбой оборудования GPS приемника из-за низкого напряжения (немедленно выключить устройство)
        /// Бит[21] – зафиксирован перегрев оборудования GPS приемника выше 80 градусов (немедленно выключить устройство)
        /// Бит[22] – вход в зону (радиус)
        /// Бит[23] – выход из зоны (радиус)
        /// Бит[24] – не выключился HP при входе в спящий режим
        /// Бит[25] – то же самое на подтверждение сна
        /// Бит[31] – вход в спящий режим произошел из активного режима (при обычном входе, когда спящий режим не
        /// принудительный, бит не включается)
        /// </summary>
        /// <value>Маска событий</value>
        public UInt32 Events { get; set; }

        /// <summary>
        /// Получить или установить SensorsDataExists – присутствуют ли данные по состояниям датчиков (нагрузки датчиков) 
        /// </summary>
        /// <value>SensorsDataExists</value>
        public Boolean SensorsDataExists { get; set; }

        /// <summary>
        /// Получить или установить Sensor1
        /// </summary>
        /// <value>Sensor1</value>
        public Byte Sensor1 { get; set; }

        /// <summary>
        /// Получить или установить Sensor2
        /// </summary>
        /// <value>Sensor2</value>
        public Byte Sensor2 { get; set; }

        /// <summary>
        /// Получить или установить Sensor3
        /// </summary>
        /// <value>Sensor3</value>
        public Byte Sensor3 { get; set; }

        /// <summary>
        /// Получить или установить Sensor4
        /// </summary>
        /// <value>Sensor4</value>
        public Byte Sensor4 { get; set; }

        /// <summary>
        /// Получить или установить Sensor5
        /// </summary>
        /// <value>Sensor5</value>
        public Byte Sensor5 { get; set; }

        /// <summary>
        /// Получить или установить Sensor6
        /// </summary>
        /// <value>Sensor6</value>
        public Byte Sensor6 { get; set; }

        /// <summary>
        /// Получить или установить Sensor7
        /// </summary>
        /// <value>Sensor7</value>
        public Byte Sensor7 { get; set; }

        /// <summary>
        /// Получить или установить Sensor8
        /// </summary>
        /// <value>Sensor8</value>
        public Byte Sensor8 { get; set; }

        /// <summary>
        /// Получить или установить Counter1
        /// </summary>
        /// <value>Counter1</value>
        public UInt16 Counter1 { get; set; }

        /// <summary>
        /// Получить или установить Counter2
        /// </summary>
        /// <value>Counter2</value>
        public UInt16 Counter2 { get; set; }

        /// <summary>
        /// Получить или установить Counter3
        /// </summary>
        /// <value>Counter3</value>
        public UInt16 Counter3 { get; set; }

        /// <summary>
        /// Получить или установить Counter4
        /// </summary>
        /// <value>Counter4</value>
        public UInt16 Counter4 { get; set; }
    }

}
