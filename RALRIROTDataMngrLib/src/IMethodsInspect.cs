namespace RALRIRO.TDataMngrLib
{
    /// <summary>
    /// Проверка доступности ресурса (базы данных) для наблюдателя подключений.
    /// </summary>
    internal interface IMethodsInspect
    {
        bool TryToConnect();
    }
}
