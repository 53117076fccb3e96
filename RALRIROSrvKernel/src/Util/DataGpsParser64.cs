/*
 * Decodes one 64-byte GPS packet into a DataGpsInfo64, reading fixed offsets with BitConverter and
 * storing every value as a string. Coordinates and altitude pass through ParserServices range
 * checks. The validity flag is kept only when ParserServices accepts the position and speed. The
 * DGPS and sensor blocks are turned into quoted strings for the assembled row.
 */
using System;
using System.Collections.Generic;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Logging;

namespace RALRIRO.SrvKernel.Util
{
    /// <summary>
    /// Разбирает 64-байтовый пакет
    /// </summary>
    public static class DataGpsParser64
    {                                         
            public static DataGpsInfo64 GetDataGpsRow(
                int mobitelID,
                params byte[] packet)
            {

                // Any length other than 64 throws before parsing starts; a null packet fails here
                // with NullReferenceException.
                if (packet.Length != 64)
                {
                    throw new ArgumentOutOfRangeException("byte[] PacketToParse",
                        string.Format(AppError.PARSING_UNEXPECTED_LENGTH_ARRAY,
                        "GetDataGpsRow", "DataGpsParser", Convert.ToString(64), Convert.ToString(packet.Length)));
                }

                
                
                DataGpsInfo64 result = new DataGpsInfo64();

                result.DataGps32.MobitelID = Convert.ToString(mobitelID);
               
                
                // Layout: 0 LogID, 4 UnixTime, 8 latitude, 12 longitude (Int32 each), 16 speed
                // (Int16), 18 direction, 19 acceleration, 20 flags, 21 RSSI, 22 events (Int32), 26
                // sensor set, 27 voltage, 28–37 DGPS, 38–62 sensors; multi-byte values use host
                // byte order.
                var logId = BitConverter.ToInt32(packet, 0);
                result.DataGps32.LogID = Convert.ToString(logId);
                Logger.Write("result.DataGps32.LogID=" + result.DataGps32.LogID + ". result.DataGps32.MobitelID=" + result.DataGps32.MobitelID);
                
                
    
            

                result.DataGps32.UnixTime = Convert.ToString(BitConverter.ToInt32(packet, 4));

                // lat0
                var latitude = ParserServices.CheckForMinMaxValueLati64(BitConverter.ToInt32(packet, 8));
                result.DataGps32.Latitude = Convert.ToString(latitude);

                // lon0
                var longitude = ParserServices.CheckForMinMaxValueLongi64(BitConverter.ToInt32(packet, 12));

                result.DataGps32.Longitude = Convert.ToString(longitude);

                // vel
                var speed = BitConverter.ToInt16(packet, 16);
                result.DataGps32.Speed = Convert.ToString(speed);

                // dir
                result.DataGps32.Direction = Convert.ToString(packet[18]);
                
                result.Acceleration  = Convert.ToString(packet[19]);

                if (ParserServices.TestValidity64(latitude, longitude, speed))
                {
         
                    // Bit 7 of byte 20 gives "1" or "0"; Convert.ToByte on the bool keeps the
                    // value numeric rather than "True".
                    result.DataGps32.Valid =
                    Convert.ToString(Convert.ToByte((packet[20] & 0x80) != 0)); 
                    

                }
                else
                {
                    result.DataGps32.Valid = "0";
                }

                // sat_cnt
                result.Satellites = Convert.ToString((packet[20] & 0x0F));


                // rssi_gsm
                result.RssiGsm = Convert.ToString(packet[21]);

                // ITN
                result.DataGps32.Events = Convert.ToString(BitConverter.ToInt32(packet, 22));

                // sensors_set
                result.SensorsSet = Convert.ToString(packet[26]);

                // uu
                result.Voltage = Convert.ToString((packet[27]));


                // DGPS
                var dgps = new byte[10];
                // Copies bytes 37 down to 28, reversing the block. On a little-endian host,
                // latitude (28–31), longitude (32–35) and altitude (36–37) are therefore read as
                // big-endian values.
                for (var i = 0; i <= dgps.GetUpperBound(0); i++)
                {
                    dgps[i] = packet[37 - i];
                }

 
                try
                {
                    var dalti = BitConverter.ToInt16(dgps, 0);
                    dalti = ParserServices.CheckForMinMaxValueAlti64(dalti);

                    var dlong = BitConverter.ToInt32(dgps, 2);
                    dlong = ParserServices.CheckForMinMaxValueLongi64(dlong);

                    var dlat = BitConverter.ToInt32(dgps, 6);
                    dlat = ParserServices.CheckForMinMaxValueLati64(dlat);

                    // A zero in any of the three values yields '0'; otherwise the result looks
                    // like "'504512/304512/120'".
                    if (dlat != 0 && dlong != 0 && dalti != 0)
                    {
                        result.DGPS = string.Format("'{0}/{1}/{2}'", dlat, dlong, dalti);
                    }
                    else
                    {
                        result.DGPS = string.Format("'0'");
                    }

                }
                catch
                {
                    // Any exception from the range checks also falls back to '0'.
                    result.DGPS = string.Format("'0'");
                }
                
               
               
                
                // sen
                bool flNZFound = false;
                List<byte> sen = new List<byte>();
                // Skips leading zero bytes of 38–62, then keeps every byte from the first non-zero
                // one onward, zeros included: 00 00 05 00 gives [05, 00].
                for (var i = 0; i < 25; i++)
                {
                    if (flNZFound)
                    {
                        sen.Add(packet[38 + i]);
                        continue;
                    }

                    if (packet[38 + i] != 0)
                    {
                        sen.Add(packet[38 + i]);
                        flNZFound = true;
                    }
                }

                // Base64 in single quotes: [05, 00] becomes "'BQA='", and an all-zero block
                // becomes "''".
                result.Sensors = string.Format("'{0}'", Convert.ToBase64String(sen.ToArray()));

                return result;
            }
    }
}
