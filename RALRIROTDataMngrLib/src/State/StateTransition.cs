using System.Collections.Generic;

namespace RALRIRO.TDataMngrLib.State
{
    ///<summary>
    ///служебный класс, обеспечивающий последовательность статусов контроллера
    ///</summary>
    internal static class StateTransition
    {
        /// <summary>
        /// Filled lazily on first use; there is no lock, so two threads calling GetNextState at
        /// once could both run Init.
        /// </summary>
        static private Dictionary<TControllerState, TControllerState> dictTransition;

        /// <summary>
        /// ReceiveOnlineGpsData leads back to QueryLostRanges, so after the first pass the
        /// controller cycles through lost-range checks, commands and online data without returning
        /// to Idle.
        /// </summary>
        static private void Init()
        {
            dictTransition = new Dictionary<TControllerState, TControllerState>();

            //для статуса "Простой" возможный следующий статус "Аутентификация"
            dictTransition.Add(TControllerState.Idle, TControllerState.Authentication);
            //для статуса "Аутентификация" возможный следующий статус "Запрос содержимого таблиц last-пакетов по телетрекам"
            dictTransition.Add(TControllerState.Authentication, TControllerState.QueryLastPackets);
            //"Запрос содержимого таблиц last-пакетов по телетрекам" -> "Проверка целостности данных online GPS"
            dictTransition.Add(TControllerState.QueryLastPackets, TControllerState.QueryLostRanges);
            //"Проверка целостности данных online GPS" -> "Отправка команд телетрекам"
            dictTransition.Add(TControllerState.QueryLostRanges, TControllerState.SendCommands);
            //"Отправка команд телетрекам" -> "Прием данных GPS online"
            dictTransition.Add(TControllerState.SendCommands, TControllerState.ReceiveOnlineGpsData);
            //"Прием данных GPS online" -> "Проверка целостности данных online GPS"
            dictTransition.Add(TControllerState.ReceiveOnlineGpsData, TControllerState.QueryLostRanges);
        }

        //возвращает следующий статус, следующий за переданным в качестве параметра
        internal static TControllerState GetNextState(TControllerState currentState)
        {
            if (dictTransition == null) Init();
            // A state with no entry throws KeyNotFoundException, and only the six states added in
            // Init are valid inputs.
            return dictTransition[currentState];
        }
    }
}
