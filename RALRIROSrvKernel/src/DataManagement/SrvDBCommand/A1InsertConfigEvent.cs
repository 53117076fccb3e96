/*
 * Builds and runs a MySQL INSERT that stores one event configuration as a row in ConfigEvent. The
 * constructor sets the query text and declares each named parameter once. Init fills the
 * parameters from a message id, a mobitel id and an EventConfig object, and InternalExecute runs
 * the statement on the inherited connection. Init is the only place the parameters get values, so
 * it must run before execution. The row's ID is not passed in: the statement looks it up from
 * ConfigMain for the given mobitel.
 */
using System;
using System.Data;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using MySql.Data.MySqlClient;
using RALRIRO.Protocol.A1.Entity;

namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    /// <summary>
    /// Команда добавляет конфигурацию событий в таблицу внутренней базы данных ConfigEvent
    /// </summary>
    internal class A1InsertConfigEvent : SrvDbCommand
    {
        /// <summary>
        /// The last value is a subquery rather than a parameter. It takes ConfigEvent_ID from the
        /// first ConfigMain row whose Mobitel_ID matches, and stores -1 as ID when the mobitel has
        /// no row there. The column list and the VALUES list must stay the same length and in the
        /// same order, because they are paired by position.
        /// </summary>
        private const string QUERY =
            "INSERT INTO " +
            "ConfigEvent " +
                "(Name, " +
                "Descr, " +
                "Message_ID, " + 
                " tmr1Log," +
                " tmr2Send," +
                " tmr3Zone," +
                " dist1Log," +
                " dist2Send," +
                " dist3Zone, " +
                "  gprsEmail," +
                " gprsFtp," +
                " gprsSocket," + 
                  
                 " maskEvent1," +
                " maskEvent2," +
                " maskEvent3," +
                " maskEvent4," +
                " maskEvent5," +
                " maskEvent6," +
                " maskEvent7," +
                " maskEvent8," +
                " maskEvent9," +
                " maskEvent10," +
                " maskEvent11," +
                " maskEvent12," +
                " maskEvent13," +
                " maskEvent14," +
                " maskEvent15," +
                " maskEvent16," +
                " maskEvent17," +
                " maskEvent18," +
                " maskEvent19," +
                " maskEvent20," +
                " maskEvent21," +
                " maskEvent22," +
                " maskEvent23," +
                " maskEvent24," +
                " maskEvent25," +
                " maskEvent26," +
                " maskEvent27," +
                " maskEvent28," +
                " maskEvent29," +
                " maskEvent30," +
                " maskEvent31," +

                " deltaTimeZone," +                
                " maskSensor," +
                "ID) " +
            "VALUES " +
                "(?Name," +
                "?Descr, " +
                "?Message_ID," +
                                
                " ?tmr1Log," +
                " ?tmr2Send," +
                " ?tmr3Zone," +
                " ?dist1Log," +
                " ?dist2Send," +
                " ?dist3Zone, " +
                "  ?gprsEmail," +
                " ?gprsFtp," +
                " ?gprsSocket," + 

                 " ?maskEvent1," +
                " ?maskEvent2," +
                " ?maskEvent3," +
                " ?maskEvent4," +
                " ?maskEvent5," +
                " ?maskEvent6," +
                " ?maskEvent7," +
                " ?maskEvent8," +
                " ?maskEvent9," +
                " ?maskEvent10," +
                " ?maskEvent11," +
                " ?maskEvent12," +
                " ?maskEvent13," +
                " ?maskEvent14," +
                " ?maskEvent15," +
                " ?maskEvent16," +
                " ?maskEvent17," +
                " ?maskEvent18," +
                " ?maskEvent19," +
                " ?maskEvent20," +
                " ?maskEvent21," +
                " ?maskEvent22," +
                " ?maskEvent23," +
                " ?maskEvent24," +
                " ?maskEvent25," +
                " ?maskEvent26," +
                " ?maskEvent27," +
                " ?maskEvent28," +
                " ?maskEvent29," +
                " ?maskEvent30," +
                " ?maskEvent31," +

                " ?deltaTimeZone," +                
                " ?maskSensor," +
                " COALESCE((SELECT ConfigEvent_ID FROM ConfigMain WHERE Mobitel_ID = ?MobitelId LIMIT 1), -1)) ";

        public A1InsertConfigEvent(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = CommandType.Text;
            MyDbCommand.CommandText = QUERY;

            MyDbCommand.Parameters.Add(new MySqlParameter("?Name", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Descr", MySqlDbType.String));
            MyDbCommand.Parameters.Add(new MySqlParameter("?Message_ID", MySqlDbType.Int24));
            // ?MobitelId feeds only the subquery and has no column of its own. Parameters are
            // matched by name, so the order in which they are added need not follow the query
            // text.
            MyDbCommand.Parameters.Add(new MySqlParameter("?MobitelId", MySqlDbType.Int24));
            
            MyDbCommand.Parameters.Add(new MySqlParameter("?tmr1Log", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?tmr2Send", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?tmr3Zone", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?dist1Log", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?dist2Send", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?dist3Zone", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?gprsEmail", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?gprsFtp", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?gprsSocket", MySqlDbType.Int24));              

            // The loop runs for i = 1 to 31 and creates ?maskEvent1 through ?maskEvent31, matching
            // the 31 mask columns written out in QUERY.
            for (Int32 i = 1; i < 32; i++)
            {
                MyDbCommand.Parameters.Add(new MySqlParameter("?maskEvent" + Convert.ToString(i), MySqlDbType.Int24));                              
            }

            MyDbCommand.Parameters.Add(new MySqlParameter("?deltaTimeZone", MySqlDbType.Int24));
            MyDbCommand.Parameters.Add(new MySqlParameter("?maskSensor", MySqlDbType.String));            
        }

        /// <summary>
        /// Метод инициализирует параметры запроса
        /// </summary>
        /// <param name="initObjects">Parameters.Item[0] - MessageId  Parameters.Item[1] - MobitelId  Parameters.Item[2] - конфигурация</param>
        public override void Init(params Object[] initObjects)
        {
            // A null array fails with ArgumentNullException. An array of any length other than 3
            // fails with ArgumentException; for example, passing two items gives a message
            // reporting length 2 where 3 was expected.
            if (initObjects == null)
            {
                throw new ArgumentNullException("object[] initObjects", String.Format("Srv_2. В метод {0} класса {1} не передан параметр {2}.", "Init", typeof(A1InsertConfigEvent).Name, "object[] initObjects"));
            }
            if (initObjects.Length != 3)
            {
                throw new ArgumentException(String.Format("Srv_48. Команде {0} в метод Init передан параметр object[] initObjects длиной {1}, ожидалось принять массив длиной {2}.", typeof(A1InsertConfigEvent).Name, initObjects.Length, 3), "object[] initObjects");
            }

            // Name and Descr are always stored as empty strings, whatever the configuration holds.
            MyDbCommand.Parameters["?Name"].Value=String.Empty;
            MyDbCommand.Parameters["?Descr"].Value = String.Empty;
            // These are unboxing casts, so each item must be a boxed Int32. A boxed long or short
            // throws InvalidCastException, and a null item throws NullReferenceException.
            MyDbCommand.Parameters["?Message_ID"].Value = (Int32) initObjects[0];
            MyDbCommand.Parameters["?MobitelId"].Value = (Int32)initObjects[1];

            // If the third item is a different type, the cast throws InvalidCastException. If it
            // is null, the cast succeeds and the first property read below throws
            // NullReferenceException.
            EventConfig config = ((EventConfig)(initObjects[2]));
            // Each EventConfig property is written into the column that its parameter name gives.
            // Changing a pairing here changes which stored column receives that value.
            MyDbCommand.Parameters["?tmr1Log"].Value = config.MinSpeed;
            MyDbCommand.Parameters["?tmr2Send"].Value =  config.Timer1;
            MyDbCommand.Parameters["?tmr3Zone"].Value = config.Timer2;
            MyDbCommand.Parameters["?dist1Log"].Value = config.CourseBend;
            MyDbCommand.Parameters["?dist2Send"].Value = config.Distance1;
            MyDbCommand.Parameters["?dist3Zone"].Value = config.Distance2;
            MyDbCommand.Parameters["?gprsEmail"].Value = config.GprsEmail;
            // gprsFtp and gprsSocket are always stored as 10; nothing from the configuration
            // reaches them.
            MyDbCommand.Parameters["?gprsFtp"].Value = 10;
            MyDbCommand.Parameters["?gprsSocket"].Value = 10;              
            
            for (Int32 i = 1; i < 32; i++)
            {
                // The shift from a 1-based parameter name to a 0-based array index needs EventMask
                // to hold at least 31 elements. For example, i = 1 writes EventMask[0] into
                // ?maskEvent1, and i = 31 reads EventMask[30]. A shorter array throws
                // IndexOutOfRangeException partway through, leaving the earlier masks already set.
                MyDbCommand.Parameters["?maskEvent"+Convert.ToString(i)].Value = config.EventMask[i - 1];
            }

            MyDbCommand.Parameters["?deltaTimeZone"].Value = config.SpeedChange;            
            // maskSensor is always stored as the fixed string "----", independent of the
            // configuration.
            MyDbCommand.Parameters["?maskSensor"].Value = "----";        
        }

        /// <summary>
        /// Метод выполняет INSERT запрос.
        /// </summary>
        /// <returns>Статус выполнения запроса.</returns>
        protected override ExecutionStatus InternalExecute()
        {
            // The command is bound to the connection supplied by the base class before that
            // connection is opened, so the INSERT runs on the same connection.
            MyDbCommand.Connection = Connection;
            Connection.Open();
            MyDbCommand.ExecuteNonQuery();
            // OK is returned whenever ExecuteNonQuery completes, without checking the affected row
            // count. Any database error propagates as an exception instead of producing a status.
            return ExecutionStatus.OK;
        }
    }
}
