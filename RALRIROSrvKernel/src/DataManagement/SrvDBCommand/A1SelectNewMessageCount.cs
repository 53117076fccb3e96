/*
 * Counts new incoming messages with one scalar query. InternalExecute stores the result in count,
 * and the Count property exposes it.
 */
using System;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.SrvCommand.Sending;

//|
//|   Выборка количества новых пришедших сообщений.
//|
namespace RALRIRO.SrvKernel.DataManagement.SrvDBCommand
{
    // выборка количества новых пришедших сообщений
    internal class A1SelectNewMessageCount : SrvDbCommand
    {
        #region Константы (1)

        /// <summary>
        /// Counts messages with isNew = 1 and Direction = 1 whose device has a non-empty
        /// devIdShort. The correlated subquery keeps only the internalmobitelconfig row with the
        /// highest InternalMobitelConfig_ID for each ID, so a message is counted once even when its
        /// device has several config rows. Example: rows 5 and 9 share ID 3, and only row 9 passes.
        /// </summary>
        const string QUERY =
                      "SELECT COUNT(msg.Message_ID) "
                    + "FROM Messages msg "
                    + "JOIN Mobitels m ON m.Mobitel_id = msg.Mobitel_id " 
                    + " JOIN internalmobitelconfig c ON (c.ID = m.InternalMobitelConfig_ID) "
                    + "WHERE (msg.isNew = 1) AND (msg.Direction = 1) AND "
                    + " (c.InternalMobitelConfig_ID = "
                    + "(    SELECT intConf.InternalMobitelConfig_ID "
                    + "   FROM internalmobitelconfig intConf "
                    + "   WHERE (intConf.ID = c.ID) "
                    + "    ORDER BY intConf.InternalMobitelConfig_ID DESC "
                    + "   LIMIT 1)) AND "
                    + " (c.devIdShort IS NOT NULL) AND (c.devIdShort <> _cp1251'')";

        #endregion Константы

        #region Свойства (1)

        // счетчик записей

        int count;

        /// <summary>
        /// Holds 0 until InternalExecute has run, and keeps the latest result after that.
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
        }

        #endregion Свойства

        #region Конструкторы (1)

        public A1SelectNewMessageCount(string connectionString)
            : base(connectionString)
        {
            MyDbCommand.CommandType = System.Data.CommandType.Text;
            MyDbCommand.CommandText = QUERY;
        }

        #endregion Конструкторы

        #region Методы (1)

        // Защищенные методы (1) 

        protected override ExecutionStatus InternalExecute()
        {
            MyDbCommand.Connection = Connection;
            Connection.Open();
            // считывание количества записей в результате выборки
            count = Convert.ToInt32(MyDbCommand.ExecuteScalar());
            return ExecutionStatus.OK;
        }

        #endregion Методы
    }
}
