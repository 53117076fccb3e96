using System;

using RALRIRO.SrvKernel.SrvCommand;
using RALRIRO.SrvKernel.SrvCommand.Sending;
using RALRIRO.SrvKernel.ErrorHandling;
using RALRIRO.SrvKernel.Util;
using RALRIRO.Sockets.Connection;
using RALRIRO.TDataMngrLib.DataManagement;

namespace RALRIRO.TDataMngrLib.TSrvCommand
{
    /// <summary>
    /// Базовая команда обработки данных, пришедших с телематического сервера: выполняет
    /// InternalExecute потомка и разбирает пакеты телетрека в строки буфера GPS.
    /// </summary>
    internal abstract class TCommand : ISrvCommand
    {
        //ссылка на обеспечивающий менеджер данных
        protected DataManager dataManager;
        //контекст подключения, через которое пришли данные
        private ConnectionInfo connectionContext;

        protected TCommand(DataManager dataMngr, ConnectionInfo connectionContext)
        {
            dataManager = dataMngr;
            this.connectionContext = connectionContext;
        }

        /// <summary>
        /// Выполняет команду; ошибка записывается в лог и возвращается в статусе.
        /// </summary>
        public SendingInfo Execute()
        {
            SendingInfo info = new SendingInfo();
            info.CommandID = CommandID;
            info.CommandName = CommandDescr;
            info.ConnectionCtx = connectionContext;
            try
            {
                InternalExecute();
                info.Status = ExecutionStatus.OK;
            }
            catch (Exception ex)
            {
                info.Status = ExecutionStatus.ERROR_DATA;
                ErrorHandler.Handle(ex);
            }
            return info;
        }

        /// <summary>
        /// Разбирает 64-байтовый пакет телетрека в строку буфера и дописывает к ней extraFields
        /// (идентификатор пакета сервера). Пакет, который не разобрать, записывается в лог.
        /// </summary>
        protected bool GetParsedRow(int mobitelID, byte[] packet, string devIdShort, string[] extraFields, ref string row)
        {
            try
            {
                row = DataGpsParser64.GetDataGpsRow(mobitelID, packet).GetAssembledRow() + "," + string.Join(",", extraFields);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(new ApplicationException(string.Format("TDM_25. Пакет телетрека {0} не разобран: {1}", devIdShort, ex.Message)));
                return false;
            }
        }

        protected abstract void InternalExecute();
        protected abstract int GetCommandID();
        protected abstract string GetCommandDescr();
        protected abstract bool GetNeedResponse();
        public abstract bool IsInsertFunc();

        public int CommandID { get { return GetCommandID(); } }
        public string CommandDescr { get { return GetCommandDescr(); } }
        public bool NeedResponse { get { return GetNeedResponse(); } }
        public ConnectionInfo ConnectionContext { get { return connectionContext; } }
    }
}
