namespace RALRIRO.TDataMngrLib.State
{
    ///<summary>
    ///итог состояния "Аутентификация": пройдена ли она и номер последнего пакета на сервере
    ///</summary>
    internal class AuthenticationResult
    {
        public bool IsAuthenticationPassed;

        public long LastPacketID;
    }
}
