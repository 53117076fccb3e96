namespace RALRIRO.TDataMngrLib.State
{
    ///<summary>
    ///состояния контроллера; порядок смены задает StateTransition
    ///</summary>
    internal enum TControllerState
    {
        //Простой
        Idle,
        //Аутентификация
        Authentication,
        //Запрос содержимого таблиц last-пакетов по телетрекам
        QueryLastPackets,
        //Проверка целостности данных online GPS
        QueryLostRanges,
        //Отправка команд телетрекам
        SendCommands,
        //Прием данных GPS online
        ReceiveOnlineGpsData
    }
}
