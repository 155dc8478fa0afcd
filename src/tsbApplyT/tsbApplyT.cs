/*
 * Application header records. tsbApply holds only the key pair, and tsbApplyDTO is the full row.
 * tsbApplyService runs a filtered and paged search, reads one key, and inserts, replaces or
 * deletes headers. tsbApplyTBase01 records the pass flag and checks whether a word number is
 * unique in a year. Search conditions come from a fixed table of fragments, and values are always
 * bound as @p parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using tsbApplyT.Domain.DTOs;

namespace tsbApplyT.Domain
{
    /// <summary>會簽主檔的 Key</summary>
    [Serializable]
    public class tsbApply
    {
        /// <summary>
        /// Together with tsbApplyNo, tsbYear is the key used by every select, update and delete on
        /// tsbApply.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
    }
}

namespace tsbApplyT.Domain.DTOs
{
    /// <summary>會簽主檔</summary>
    [Serializable]
    public class tsbApplyDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public string tsbApplyWordNum { get; set; }
        public string tsbLastApplyWordNum { get; set; }
        public string tsbKindNum { get; set; }
        public DateTime? tsbMarkDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        public string tsbWorkUnitNo { get; set; }
        public string tsbWorkUserNo { get; set; }
        public string tsbTrustSubsidyName { get; set; }
        public string tsbPlanCode { get; set; }
        public int tsbMoney { get; set; }
        public string tsbMemo { get; set; }
        public int? tsbTSBYear { get; set; }
        public int tsbBgtYear { get; set; }
        public int? tsbBgtMonth { get; set; }
        public string tsbBgtUnitNo { get; set; }
        public string IsTransfer { get; set; }
        public string tsbPassFlag { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public string tsbPassUser { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
    }
}

namespace tsbApplyT.Interface.Service
{
    public interface ItsbApplyService
    {
        IEnumerable<tsbApplyDTO> SelectDataWithSearchByPage(Dictionary<string, string> search, string orderBy, int pageIndex, int pageSize, out int totalRow);
        IEnumerable<tsbApplyDTO> SelectDataByKeys(int tsbYear, int tsbApplyNo);
        void NewData(List<tsbApplyDTO> data);
        void EditData(List<tsbApplyDTO> data, int oldYear, int oldApplyNo);
        void DeleteDataByKeys(int tsbYear, int tsbApplyNo);
    }

    /// <summary>
    /// The filters table limits which search keys affect the query: word number and name match
    /// anywhere in the text, and tsbMarkDate compares as "YYYY/MM".
    /// </summary>
    public class tsbApplyService : ItsbApplyService
    {
        /// <summary>查詢欄位與其條件，空值不查</summary>
        private static readonly Dictionary<string, string> filters = new Dictionary<string, string>
        {
            { "tsbYear", "tsbYear = @p{0}" },
            { "tsbApplyWordNum", "tsbApplyWordNum LIKE '%' || @p{0} || '%'" },
            { "tsbPlanCode", "tsbPlanCode = @p{0}" },
            { "tsbTrustSubsidyName", "tsbTrustSubsidyName LIKE '%' || @p{0} || '%'" },
            { "tsbMarkDate", "strftime('%Y/%m', tsbMarkDate) = @p{0}" },
            { "tsbWorkUnitNo", "tsbWorkUnitNo = @p{0}" },
            { "tsbPassFlag", "tsbPassFlag = @p{0}" },
        };

        public IEnumerable<tsbApplyDTO> SelectDataWithSearchByPage(Dictionary<string, string> search, string orderBy, int pageIndex, int pageSize, out int totalRow)
        {
            var args = new List<object>();
            string where = " WHERE 1 = 1";
            foreach (var item in search.Where(x => filters.ContainsKey(x.Key) && !string.IsNullOrEmpty(x.Value)))
            {
                where += " AND " + string.Format(filters[item.Key], args.Count);
                args.Add(item.Value);
            }
            // Counts with the same conditions and arguments before the paging parameters are
            // added, so totalRow is the filtered total, not the page size.
            totalRow = Convert.ToInt32(SqlHelper.Scalar(null, "SELECT COUNT(*) FROM tsbApply" + where, args.ToArray()));
            // Paging parameters take the next two indexes, so with two filters they are @p2 and
            // @p3. pageIndex starts at 0: page 2 of size 10 skips 20 rows.
            string page = string.Format(" LIMIT @p{0} OFFSET @p{1}", args.Count, args.Count + 1);
            args.Add(pageSize);
            args.Add(pageIndex * pageSize);
            return SqlHelper.Query<tsbApplyDTO>("SELECT * FROM tsbApply" + where + " ORDER BY " + orderBy + page, args.ToArray());
        }

        public IEnumerable<tsbApplyDTO> SelectDataByKeys(int tsbYear, int tsbApplyNo)
        {
            // The result is empty when the key does not exist.
            return SqlHelper.Query<tsbApplyDTO>("SELECT * FROM tsbApply WHERE tsbYear = @p0 AND tsbApplyNo = @p1", tsbYear, tsbApplyNo);
        }

        public void NewData(List<tsbApplyDTO> data)
        {
            data.ForEach(x => SqlHelper.Insert("tsbApply", x));
        }

        public void EditData(List<tsbApplyDTO> data, int oldYear, int oldApplyNo)
        {
            // Deleting the old key first lets data carry a new year or number; detail rows in
            // tsbApplyDtl are not touched.
            DeleteDataByKeys(oldYear, oldApplyNo);
            NewData(data);
        }

        public void DeleteDataByKeys(int tsbYear, int tsbApplyNo)
        {
            SqlHelper.Execute("DELETE FROM tsbApply WHERE tsbYear = @p0 AND tsbApplyNo = @p1", tsbYear, tsbApplyNo);
        }
    }
}

namespace tsbApplyT.Biz
{
    public class tsbApplyTBase01
    {
        /// <summary>審核註記，並記下審核人與時間</summary>
        public int Update_tsbPassFlag(int tsbYear, int tsbApplyNo, string passFlag, string passUser)
        {
            // Parameters bind by position, so passFlag, passUser and the current server time
            // become @p2, @p3 and @p4. The return value is the number of rows changed: 0 for an
            // unknown key.
            return SqlHelper.Execute("UPDATE tsbApply SET tsbPassFlag = @p2, tsbPassUser = @p3, tsbPassDTime = @p4"
                + " WHERE tsbYear = @p0 AND tsbApplyNo = @p1", tsbYear, tsbApplyNo, passFlag, passUser, DateTime.Now);
        }

        /// <summary>該年度此會簽編號只有一筆時為 true</summary>
        public bool checkWordNum(int tsbYear, string tsbApplyWordNum)
        {
            // Zero matches also give true; one match, usually the record itself, gives true, while
            // a second record using the same number gives false.
            return Convert.ToInt32(SqlHelper.Scalar(null, "SELECT COUNT(*) FROM tsbApply WHERE tsbYear = @p0 AND tsbApplyWordNum = @p1",
                tsbYear, tsbApplyWordNum)) <= 1;
        }
    }
}
