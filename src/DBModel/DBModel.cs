/*
 * Row classes for the actMain and actVisa tables. SqlHelper.ToList fills them by matching property
 * names to columns, and SqlHelper.Insert writes every property as a column. Renaming a property
 * therefore also renames the column used in SQL.
 */
using System;

namespace DBModel
{
    /// <summary>傳票主檔（會簽新增時由資料庫 trigger 建立）</summary>
    [Serializable]
    public class actMain
    {
        /// <summary>
        /// acmYear and acmNo form the key that actMainDAO uses to load, delete and reinsert this
        /// row.
        /// </summary>
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        public string acmKidNum { get; set; }
        public short acmMonth { get; set; }
        public short acmDay { get; set; }
        public short acmBgtYear { get; set; }
        public short acmBgtMonth { get; set; }
        public string acmBgtUnitNo { get; set; }
        public string acmWordNum { get; set; }
        /// <summary>
        /// Nullable dates stay null when the column is NULL, since ToList skips DBNull values.
        /// </summary>
        public DateTime? acmMarkDate { get; set; }
        public string acmMarkUnitNo { get; set; }
        public string acmMarkUserNo { get; set; }
        public string acmWorkUnitNo { get; set; }
        public string acmWorkUserNo { get; set; }
        /// <summary>
        /// acmMoney is an int, so values from the table are converted through Convert.ChangeType on
        /// load.
        /// </summary>
        public int acmMoney { get; set; }
        public string acmMemo { get; set; }
        public string acmSubMemo { get; set; }
        public int acmDtlMoney { get; set; }
        public DateTime? acmCreateDTime { get; set; }
        public string acmCreateUser { get; set; }
        public DateTime? acmModifyDTime { get; set; }
        public string acmModifyUser { get; set; }
        public string acmPassFlag { get; set; }
        public DateTime? acmPassDate { get; set; }
        public DateTime? acmPassDTime { get; set; }
        public string acmPassUser { get; set; }
    }

    /// <summary>傳票明細</summary>
    [Serializable]
    public class actVisa
    {
        /// <summary>
        /// acmYear and acmNo tie each detail row to its actMain; actVisaDAO.DelAll removes all rows
        /// for that pair.
        /// </summary>
        public short acmYear { get; set; }
        public short acmNo { get; set; }
        /// <summary>
        /// acvNo numbers the detail lines within one acmYear and acmNo pair.
        /// </summary>
        public short acvNo { get; set; }
        public short acvBgtYear { get; set; }
        public short acvBgtMonth { get; set; }
        public string acvPlanCode { get; set; }
        public short acvOutlayYear { get; set; }
        public string acvOutlayCode { get; set; }
        public string acvBgtSourceCode { get; set; }
        public string acvAccKind { get; set; }
        public string acvBizCode { get; set; }
        public int acvMoney { get; set; }
        public string acvMemo { get; set; }
        public string acvBgtDepCode { get; set; }
    }
}
