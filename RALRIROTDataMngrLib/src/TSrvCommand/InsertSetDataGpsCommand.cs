/*
 * Stores GPS packets that the server pushed as new data. For each packet, the LoginTT is looked up
 * in the data manager cache. A packet from a known teletrack is parsed into one raw row with its
 * mobitel id and packet id and passed to InsertDataGPS. A packet from an unknown teletrack is
 * logged as a mild error and skipped. After the loop the GPS buffer is flushed once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using MySql.Data.MySqlClient;

using RALRIRO.SrvKernel.SrvCommand;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.Sockets.Connection;
using RALRIRO.TDataMngrLib.DataManagement;
using RALRIRO.TDataMngrLib.DataManagement.Cache;
using RALRIRO.Protocol.Online;
using TransitServisLib;

namespace RALRIRO.TDataMngrLib.TSrvCommand
{
    /// <summary>
    /// Команда вставки пришедших с сервера новых данных online GPS
    /// </summary>
    internal class InsertSetDataGpsCommand : TCommand
    {
        //список, хранящий пакеты, пришедшие от сервера
        List<NewPacketFromTT> listPacket;

        public InsertSetDataGpsCommand(DataManager dataMngr, ConnectionInfo connectionContext, List<NewPacketFromTT> packets)
            : base(dataMngr, connectionContext)
        {
            if (packets == null)
            {
                // Only a null list is rejected; an empty list just leads to the flush at the end.
                throw new ArgumentNullException(" List<NewPacketFromTT> packets", string.Format("Srv_60. В конструктор команды {0} не передан обязательный параметр byte[] Params.", "InsertSetDataGpsCommand"));
            }
            listPacket = packets;
        }
        protected override void InternalExecute()
        {
            int curMobitelID;
            string curDevIdShort;
            // Reused through ref for every packet; a row is inserted only when GetParsedRow
            // returns true, so a row that failed to parse is never inserted.
            string curRawDataRow = null;

            foreach (NewPacketFromTT newPacket in listPacket)
            {
                curDevIdShort = System.Convert.ToString(newPacket.LoginTT);
                
                // The mobitel id comes from the cached config found by device id; if either lookup
                // fails, the packet goes to the error branch.
                if (dataManager.TeletrackExist(curDevIdShort)
                    && dataManager.TryGetMobitelID(curDevIdShort, out curMobitelID))
                {
                    //парсим
                    if (GetParsedRow(curMobitelID, newPacket.Packet, newPacket.LoginTT, 
                                       new String[] { System.Convert.ToString(newPacket.ID_packet) }, 
                                       ref curRawDataRow))
                    {
                        //вставляем
                        dataManager.InsertDataGPS(new String[] { curRawDataRow });
                    }
                }
                else
                {
                    // The error is handled and the loop goes on, so one unregistered teletrack
                    // does not stop the rest of the batch.
                    ErrorHandler.Handle(new ApplicationException(string.Format("TDM_8. Принят пакет от незарегистрированного в базе данных телетрека (идентификатор {0}).", 
                                                                 curDevIdShort)), ErrorLevel.MildError);
                }
            }
            // Runs once after the loop, so rows passed to InsertDataGPS one at a time are written
            // when the command ends, even when none were inserted.
            dataManager.ManualFlushDataGpsBuffer();
        }

        #region Сведения о команде
        /// <summary>
        /// Возвращает числовой идентификатор команды.
        /// </summary>
        protected override int GetCommandID()
        {
            // The command id is the numeric value of PKType.SetDataGps, and GetCommandDescr uses
            // the name of the same member.
            return (int)PKType.SetDataGps;
        }
        /// <summary>
        /// Возвращает описание команды.
        /// </summary>
        protected override string GetCommandDescr()
        {
            return Enum.GetName(typeof(PKType), PKType.SetDataGps);
        }
        /// <summary>
        /// Возвращает признак того, должна ли команда получать ответ от сервера.
        /// </summary>
        protected override bool GetNeedResponse()
        {
            // This command has no reply to wait for.
            return false; // Ответ от сервера - подтверждение приема пакета от сервера данных
        }
        /// <summary>
        /// Возвращает признак, определяющий входит ли команда в группу команд вставки.
        /// </summary>
        public override bool IsInsertFunc()
        {
            // Places the command in the insert group.
            return true;
        }
        #endregion
    }
}
