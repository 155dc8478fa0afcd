/*
 * Detail lines of an application. tsbApplyDtlService inserts, replaces or deletes them, and
 * tsbApplyDtlTBase01 reads one application's lines as a DataTable in tsbApplySeq order.
 * tsbApplyDtlT02 turns such a table into DTOs through SqlHelper.ToList, matching columns to
 * properties by name. Replacing deletes first, so the delete and inserts are only all-or-nothing
 * when the caller holds a TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;
using tsbApplyDtlT.Domain.DTOs;

namespace tsbApplyDtlT.Domain.DTOs
{
    /// <summary>會簽明細</summary>
    [Serializable]
    public class tsbApplyDtlDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        /// <summary>
        /// tsbApplySeq numbers lines within one tsbYear and tsbApplyNo; DeleteDataByKeys uses it to
        /// remove a single line.
        /// </summary>
        public int tsbApplySeq { get; set; }
        public int tsbBgtYear { get; set; }
        /// <summary>
        /// Stays null when the column is NULL.
        /// </summary>
        public int? tsbBgtMonth { get; set; }
        public string tsbPlanCode { get; set; }
        public int tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBizCode { get; set; }
        public int tsbMoney { get; set; }
        public int tsbMoney1 { get; set; }
        public string tsbMemo { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbMemOfLegislative { get; set; }
    }
}

namespace tsbApplyDtlT.Interface.Service
{
    public interface ItsbApplyDtlService
    {
        void NewData(List<tsbApplyDtlDTO> data);
        void EditData2(List<tsbApplyDtlDTO> data, int tsbYear, int tsbApplyNo);
        void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbApplySeq);
    }

    public class tsbApplyDtlService : ItsbApplyDtlService
    {
        public void NewData(List<tsbApplyDtlDTO> data)
        {
            // Each DTO is its own INSERT with every property as a column.
            data.ForEach(x => SqlHelper.Insert("tsbApplyDtl", x));
        }

        /// <summary>以傳入明細取代該案原有明細</summary>
        public void EditData2(List<tsbApplyDtlDTO> data, int tsbYear, int tsbApplyNo)
        {
            // All existing lines are removed, so line numbers come entirely from data; an empty
            // list leaves the application with no lines.
            SqlHelper.Execute("DELETE FROM tsbApplyDtl WHERE tsbYear = @p0 AND tsbApplyNo = @p1", tsbYear, tsbApplyNo);
            NewData(data);
        }

        public void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbApplySeq)
        {
            // Arguments come application number first, matching the interface, unlike EditData2,
            // which takes the year first.
            SqlHelper.Execute("DELETE FROM tsbApplyDtl WHERE tsbApplyNo = @p0 AND tsbYear = @p1 AND tsbApplySeq = @p2", tsbApplyNo, tsbYear, tsbApplySeq);
        }
    }
}

namespace tsbApplyDtlT.Biz
{
    public class tsbApplyDtlTBase01
    {
        public DataTable getApplyDtlDataByYearAndNo(int tsbYear, int tsbApplyNo)
        {
            // An empty table means no lines for that application.
            return SqlHelper.Table("SELECT * FROM tsbApplyDtl WHERE tsbYear = @p0 AND tsbApplyNo = @p1 ORDER BY tsbApplySeq", tsbYear, tsbApplyNo);
        }
    }
}

namespace tsbApplyDtlT.DAT
{
    public static class tsbApplyDtlT02
    {
        public static IEnumerable<T> ToList<T>(DataTable table) where T : new()
        {
            // Returns the List built by SqlHelper.ToList, exposed as IEnumerable.
            return SqlHelper.ToList<T>(table);
        }
    }
}
