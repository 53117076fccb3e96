namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Выборка точек контрольной зоны в порядке их ввода.
    /// </summary>
    internal class A1SelectZonePoints : A1OneIntParamDbCommand
    {
        private const string QUERY =
              "SELECT Latitude, Longitude FROM ZonePoints WHERE Zone_ID = ?ZoneId ORDER BY ZonePoint_ID";

        public A1SelectZonePoints(string connectionString)
            : base(connectionString, QUERY, "?ZoneId")
        {
        }
    }
}
