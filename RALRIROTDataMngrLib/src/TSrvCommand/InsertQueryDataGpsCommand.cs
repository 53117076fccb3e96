/*
 * Stores the GPS records one tracker's server query returned. InternalExecute parses each packet
 * with TCommand.GetParsedRow, adds the server packet id as an extra field, inserts each parsed row
 * and flushes the GPS buffer at the end. Exceptions are turned into ERROR_DATA by Execute in the
 * base class.
 */
using System;
using System.Collections.Generic;

using RALRIRO.Sockets.Connection;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.Protocol.Online;

namespace RALRIRO.TDataMngrLib.TSrvCommand
{
    /// <summary>
    /// Команда вставки данных GPS одного телетрека, присланных сервером в ответ на запрос
    /// (PacketResult: идентификатор пакета сервера - пакет).
    /// </summary>
    internal class InsertQueryDataGpsCommand : TCommand
    {
        //результат запроса: идентификатор пакета сервера - пакет телетрека
        private Dictionary<long, byte[]> resQuery;
        private int mobitelID;
        private string devIdShort;

        public InsertQueryDataGpsCommand(DataManager dataMngr, ConnectionInfo connectionContext, Dictionary<long, byte[]> res_query, int mobitelID, string devIdShort)
            : base(dataMngr, connectionContext)
        {
            resQuery = res_query;
            this.mobitelID = mobitelID;
            this.devIdShort = devIdShort;
        }

        protected override void InternalExecute()
        {
            string curRawDataRow = null;

            // A packet that cannot be parsed is logged by GetParsedRow and skipped, and the rest
            // are still inserted; with three packets and one bad, two rows are inserted.
            foreach (KeyValuePair<long, byte[]> pair in resQuery)
            {
                if (GetParsedRow(mobitelID, pair.Value, devIdShort,
                                 new String[] { System.Convert.ToString(pair.Key) },
                                 ref curRawDataRow))
                {
                    // Each row is inserted separately, as a one-element array.
                    dataManager.InsertDataGPS(new String[] { curRawDataRow });
                }
            }
            // The flush also runs when no packet was parsed or the result was empty.
            dataManager.ManualFlushDataGpsBuffer();
        }

        #region Сведения о команде
        protected override int GetCommandID()
        {
            return (int)PKType.PACK_RES_QU;
        }
        protected override string GetCommandDescr()
        {
            return Enum.GetName(typeof(PKType), PKType.PACK_RES_QU);
        }
        protected override bool GetNeedResponse()
        {
            // Nothing is sent back to the server for this command.
            return false;
        }
        public override bool IsInsertFunc()
        {
            return true;
        }
        #endregion
    }
}
