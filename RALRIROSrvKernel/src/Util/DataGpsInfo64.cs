/*
 * Holds one parsed 64-byte GPS record as strings. The fields shared with the 32-byte record sit in
 * the wrapped DataGps32 object, and the extra ones are properties here. Two methods render the
 * whole record either as a comma-separated row or as a labelled debug line.
 */
using RALRIRO.SrvKernel.Logging;

namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Класс расширяет базовый путём добавления свойств, которые не попадают в DataGpsInfo - за размером блока 32 байта
    /// </summary>
    public class DataGpsInfo64
    {
        public DataGpsInfo64()
        {
            // Created up front so the parser and both row methods can set and read DataGps32
            // fields without a null check.
            DataGps32 = new DataGpsInfo();
        }

        public DataGpsInfo DataGps32 { get; set; }

        public string Acceleration { get; set; }

        public string Satellites { get; set; }
      
        public string RssiGsm { get; set; }

        public string SensorsSet { get; set; }
     
        public string DGPS { get; set; }
     
        public string Sensors { get; set; }
     
        public string Voltage { get; set; }

        public string GetAssembledRow()
        {
            // The prefix is joined straight to MobitelID, followed by 16 values in a fixed order,
            // e.g. "%%NB12,345,..."; a null property becomes an empty field. This order differs
            // from the one in GetDebugRow.
            return "%%NB" + DataGps32.MobitelID + 
                "," + DataGps32.LogID +
                "," +  DataGps32.Latitude +
                "," + DataGps32.Longitude + 
                "," + DataGps32.Direction +
                "," + Acceleration +
                "," + DataGps32.UnixTime + 
                "," + DataGps32.Speed +
                "," + DataGps32.Valid +
                "," + Satellites +
                "," + RssiGsm +
                "," + DataGps32.Events +
                "," + SensorsSet +
                "," + Voltage +
                "," + DGPS + 
                "," + Sensors;

        }

        public string GetDebugRow()
        {
            // Each value is labelled as name=value and separated by "; "; a null property prints
            // as an empty value.
            return "MobitelID=" + DataGps32.MobitelID + "; " +
                "LogID=" + DataGps32.LogID +"; " +
                "Valid=" + DataGps32.Valid +"; " +
                "Latitude=" + DataGps32.Latitude +"; " +
                "Longitude=" + DataGps32.Longitude +"; " +
                "Speed=" + DataGps32.Speed +"; " +
                "UnixTime=" + DataGps32.UnixTime +"; " +
                "Direction=" + DataGps32.Direction +"; " +
                "Events=" + DataGps32.Events +"; " +
                "Acceleration=" + Acceleration +"; " +
                "Satellites=" + Satellites +"; " +
                "RssiGsm=" + RssiGsm +"; " +
                "SensorsSet=" + SensorsSet +"; " +
                "Voltage=" + Voltage +"; " +
                "Dgps=" + DGPS +"; " +
                "Sensors=" + Sensors;

        }
    }
}
