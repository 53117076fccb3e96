/*
 * Keeps an in-memory table of lost server-packet ranges, one row per (MobitelID,
 * BeginSrvPacketID), which that pair also forms the primary key of. Rows are added or replaced,
 * looked up as the range with the highest begin ID or as an ordered list, and removed one at a
 * time or all together. Every change is followed by AcceptChanges, so deleted rows leave the table
 * immediately and GetRowsCount counts only live rows.
 */
using System;
using System.Data;

namespace RALRIRO.TDataMngrLib.DataManagement.Cache
{

    internal class CacheLostData
    {
        #region Constants
        internal const string MOBITELID_FIELD_NAME = "MobitelID";
        internal const string BEGINSRVPACKETID_FIELD_NAME = "BeginSrvPacketID";
        internal const string ENDSRVPACKETID_FIELD_NAME = "EndSrvPacketID";
        private const string MAX_EXPR = "MAX({0})";
        private const string EQUAL_EXPR = "{0}={1}";
        private const string WHERE_MOBITELID_BEGINSRVPACKETID = "MobitelID={0} AND BeginSrvPacketID={1}";        
        #endregion

        #region Data members
        private DataTable lostDataTable;
        #endregion

        #region Constructor
        internal CacheLostData()
        {
            lostDataTable = new DataTable();
            lostDataTable.Columns.AddRange
                (new DataColumn[] { new DataColumn(MOBITELID_FIELD_NAME, typeof(int)),
                                    new DataColumn(BEGINSRVPACKETID_FIELD_NAME, typeof(Int64)),
                                    new DataColumn(ENDSRVPACKETID_FIELD_NAME, typeof(Int64)) });
            // The composite key allows many ranges per MobitelID, but only one per begin ID.
            lostDataTable.PrimaryKey = new DataColumn[] { lostDataTable.Columns[0], lostDataTable.Columns[1] };
        }
        #endregion

        #region Internal methods
        //+ OK 2014-09-03
        internal void AddRow(LostDataRange lostDataRange)
        {
            // Deleting any row with the same key first makes AddRow act as an insert-or-replace
            // and keeps the primary key from being violated.
            internalRemove(lostDataRange.MobitelID, lostDataRange.BeginSrvPacketID);
            lostDataTable.Rows.Add(lostDataRange.MobitelID, lostDataRange.BeginSrvPacketID, lostDataRange.EndSrvPacketID);
            //
            lostDataTable.AcceptChanges();
        }
        //+ OK 2014-09-03         
        internal bool GetLastRange(int mobitelID, out LostDataRange lostDataRange)
        {
            // MAX over the rows of this MobitelID comes back as DBNull when that ID has no rows.
            object exprRet = lostDataTable.Compute(string.Format(MAX_EXPR, BEGINSRVPACKETID_FIELD_NAME),
                                                   string.Format(EQUAL_EXPR,MOBITELID_FIELD_NAME, mobitelID));
            //
            if ((exprRet != null) && (exprRet.GetType() != typeof(DBNull)))
            {
                // Fetches the full row for the maximum begin ID. For example, with ranges
                // beginning at 100 and 300 for MobitelID 5, this selects the row beginning at 300.
                DataRow[] drs = lostDataTable.Select(string.Format(WHERE_MOBITELID_BEGINSRVPACKETID,
                                                                   mobitelID, exprRet));
                //
                if (drs.Length > 0)
                {
                    lostDataRange.MobitelID = Convert.ToInt32(drs[0][MOBITELID_FIELD_NAME]);                                                      
                    lostDataRange.BeginSrvPacketID = Convert.ToInt64(drs[0][BEGINSRVPACKETID_FIELD_NAME]);
                    lostDataRange.EndSrvPacketID = Convert.ToInt64(drs[0][ENDSRVPACKETID_FIELD_NAME]);
                    return true;
                }
            }
            //
            lostDataRange.MobitelID = -1;
            lostDataRange.BeginSrvPacketID = -1;
            lostDataRange.EndSrvPacketID = -1;            
            return false;
        }
        //+ OK 2014-09-03         
        internal System.Collections.Generic.List<LostDataRange> GetLostRanges(int mobitelID)
        {
            // Returns an empty list when the MobitelID has no rows; otherwise the ranges come
            // sorted by BeginSrvPacketID in ascending order.
            System.Collections.Generic.List<LostDataRange> lostDataRangeList = new System.Collections.Generic.List<LostDataRange>();
            //
            DataRow[] drs = lostDataTable.Select(string.Format(EQUAL_EXPR,MOBITELID_FIELD_NAME, mobitelID),
                                                 BEGINSRVPACKETID_FIELD_NAME);
            //
            LostDataRange lostDataRange;
            //
            foreach (DataRow dr in drs)
            {
                // A fresh value is created for each row, so every list entry holds its own row's
                // data.
                lostDataRange = new LostDataRange();
                lostDataRange.MobitelID =  Convert.ToInt32(dr[MOBITELID_FIELD_NAME]);                                                      
                lostDataRange.BeginSrvPacketID = Convert.ToInt64(dr[BEGINSRVPACKETID_FIELD_NAME]);
                lostDataRange.EndSrvPacketID = Convert.ToInt64(dr[ENDSRVPACKETID_FIELD_NAME]);                
                lostDataRangeList.Add(lostDataRange);
            }
            //
            return lostDataRangeList;
        }        
        //+ OK 2014-09-03
        internal void RemoveRow(int mobitelID,Int64 beginSrvPacketID)
        {
            internalRemove(mobitelID, beginSrvPacketID);
            lostDataTable.AcceptChanges();
        }
        //
        internal void Clear()
        {
            lostDataTable.Clear();
            lostDataTable.AcceptChanges();
        }
        //+ OK 2014-09-03
        internal int GetRowsCount()
        {
            return lostDataTable.Rows.Count;
        }
        #endregion

        #region Private methods        
        //+1 
        private void internalRemove(int mobitelID, Int64 beginSrvPacketID)
        {
            // Only marks matching rows as deleted; each caller runs AcceptChanges afterwards to
            // remove them for good.
            DataRow[] drs = lostDataTable.Select(string.Format(WHERE_MOBITELID_BEGINSRVPACKETID,mobitelID, beginSrvPacketID));
            foreach (DataRow dr in drs) { dr.Delete(); }
        }
        #endregion
    }
}
