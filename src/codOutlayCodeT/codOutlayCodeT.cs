/*
 * A DTO and service that read every codOutlayCode row, plus codOutlayCodeTBase01. That class
 * returns one year's codes as a DataTable, filtered by oulKind and ordered by oulOutlayCode. The
 * four public methods differ only in the SQL fragment they hand to getOulayData.
 */
using System;
using System.Collections.Generic;
using codOutlayCodeT.Domain.DTOs;

namespace codOutlayCodeT.Domain.DTOs
{
    [Serializable]
    public class codOutlayCodeDTO
    {
        public int codCodeVer { get; set; }
        public string oulOutlayCode { get; set; }
        public string oulOutlayName { get; set; }
        public int oulLevel { get; set; }
        public int oulLevelEnd { get; set; }
        public string oulKind { get; set; }
    }
}

namespace codOutlayCodeT.Interface.Service
{
    public interface IcodOutlayCodeService
    {
        IEnumerable<codOutlayCodeDTO> SelectAllData();
    }

    /// <summary>
    /// The body is empty: SelectAllData comes from CodeTableService and returns rows for every
    /// codCodeVer.
    /// </summary>
    public class codOutlayCodeService : Core.CodeTableService<codOutlayCodeDTO>, IcodOutlayCodeService
    {
    }
}

namespace codOutlayCodeT.Biz
{
    /// <summary>依用途別種類(oulKind)取得該年度用途別代碼</summary>
    public class codOutlayCodeTBase01
    {
        private System.Data.DataTable getOulayData(int year, string kindCondition)
        {
            // The year binds as @p0 against codCodeVer. kindCondition is appended as literal SQL
            // text between the WHERE clause and the ORDER BY.
            return Core.SqlHelper.Table("SELECT oulOutlayCode, oulOutlayName, oulLevel, oulLevelEnd FROM codOutlayCode"
                + " WHERE codCodeVer = @p0" + kindCondition + " ORDER BY oulOutlayCode", year);
        }

        /// <summary>
        /// Returns only rows whose oulKind is '1'.
        /// </summary>
        public System.Data.DataTable getOulayDataForKind1(int year) { return getOulayData(year, " AND oulKind = '1'"); }

        public System.Data.DataTable getOulayDataForKind2(int year) { return getOulayData(year, " AND oulKind = '2'"); }

        /// <summary>
        /// Excludes kinds 1 and 2; rows whose oulKind is NULL are also excluded, because NOT IN is
        /// never true for NULL.
        /// </summary>
        public System.Data.DataTable getOulayDataForKindNot12(int year) { return getOulayData(year, " AND oulKind NOT IN ('1', '2')"); }

        /// <summary>
        /// An empty condition returns every kind for the year.
        /// </summary>
        public System.Data.DataTable getOulayDataForKindNotALL(int year) { return getOulayData(year, ""); }
    }
}
