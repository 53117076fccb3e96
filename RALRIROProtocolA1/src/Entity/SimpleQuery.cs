namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Запрос конфигурации без данных (команды Query): в пакете только идентификаторы.
    /// </summary>
    public class SimpleQuery : CommonDescription
    {
    }
}
