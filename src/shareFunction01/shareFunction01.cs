/*
 * Shared helpers for input filtering, budget checks and numbering. They check whether a budget row
 * exists and report budget rows overspent by all applications together. They also compute the next
 * serial or system number for a year. Every query goes through SqlHelper, so it joins any ambient
 * transaction.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Core;

namespace shareFunction01
{
    public static class fun01
    {
        /// <summary>去除可能破壞查詢的字元，保留各國文字、數字、空白與 / - .</summary>
        public static string CleanInput(string input)
        {
            // Keeps letters of any script, digits, whitespace, "/", "-" and "."; for example, "A';
            // B" becomes "A B", and null becomes "".
            return Regex.Replace(input ?? "", @"[^\p{L}\p{N}\s/\-.]", "");
        }
    }

    public static class fun03
    {
        /// <summary>預算檔是否有此筆資料</summary>
        public static bool ChekhavebgtBudget(short year, string planCode, string bgtSourceCode, string accKind, string outlayCode)
        {
            // True when at least one bgtBudget row matches all five values.
            return Convert.ToInt32(SqlHelper.Scalar(null, "SELECT COUNT(*) FROM bgtBudget WHERE bgtYear = @p0 AND bgtPlanCode = @p1"
                + " AND bgtBgtSourceCode = @p2 AND bgtAccKind = @p3 AND bgtOutlayCode = @p4",
                year, planCode, bgtSourceCode, accKind, outlayCode)) > 0;
        }
    }

    public static class fun05
    {
        /// <summary>此案明細所用的每筆預算，合計各案明細後是否超支；未超支回傳 ""</summary>
        public static string ChekALL(int year, int applyNo)
        {
            // Joins every application detail to its budget row on year, plan, source, account kind
            // and outlay, grouping per budget row. A row is kept when the total across all
            // applications exceeds bgtMoney and at least one detail belongs to this application.
            // For example, a budget of 100 with 60 here and 50 elsewhere totals 110 and is
            // reported.
            DataTable over = SqlHelper.Table("SELECT b.bgtPlanCode, b.bgtOutlayCode, b.bgtMoney, SUM(d.tsbMoney) AS used"
                + " FROM bgtBudget b JOIN tsbApplyDtl d ON d.tsbBgtYear = b.bgtYear AND d.tsbPlanCode = b.bgtPlanCode"
                + " AND d.tsbBgtSourceCode = b.bgtBgtSourceCode AND d.tsbAccKind = b.bgtAccKind AND d.tsbOutlayCode = b.bgtOutlayCode"
                + " GROUP BY b.rowid HAVING SUM(d.tsbMoney) > b.bgtMoney AND SUM(d.tsbYear = @p0 AND d.tsbApplyNo = @p1) > 0",
                year, applyNo);
            var message = new StringBuilder();
            foreach (DataRow row in over.Rows)
                message.AppendLine(string.Format("計畫 {0} 用途別 {1} 預算 {2:N0}，已簽 {3:N0}",
                    row["bgtPlanCode"], row["bgtOutlayCode"], Convert.ToInt64(row["bgtMoney"]), Convert.ToInt64(row["used"])));
            // Empty when no budget is overspent.
            return message.ToString();
        }
    }

    public static class fun07
    {
        /// <summary>該年度下一個文號流水號（文號 = 年度 + 5 碼流水號）</summary>
        public static string getWordNum(int year, string table, string yearCol, string wordNumCol)
        {
            // Takes the highest value of the last five characters as an integer and adds 1, so
            // "11300042" gives "43". With no rows for the year the result is "1"; the result is
            // not zero-padded.
            return SqlHelper.Scalar(null, "SELECT IFNULL(MAX(CAST(SUBSTR(" + wordNumCol + ", -5) AS INTEGER)), 0) + 1 FROM "
                + table + " WHERE " + yearCol + " = @p0", year).ToString();
        }

        /// <summary>該年度下一個系統編號</summary>
        public static int getSystemNo(int year, string connStr, string table, string yearCol, string noCol)
        {
            // A null connStr means the default connection. The result is the maximum plus 1, or 1
            // when the year has no rows.
            return Convert.ToInt32(SqlHelper.Scalar(connStr, "SELECT IFNULL(MAX(" + noCol + "), 0) + 1 FROM " + table
                + " WHERE " + yearCol + " = @p0", year));
        }
    }
}
