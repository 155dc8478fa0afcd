/*
 * Parses the leading integer from any value's text, after removing commas.
 */
using System.Text.RegularExpressions;

namespace ToolsFun
{
    public static class StrFun
    {
        /// <summary>取開頭的整數（千分位逗號略過），無數字時為 0</summary>
        public static int atoi(this object value)
        {
            // For example, "1,234abc" gives 1234, "-5" gives -5, and "abc" or null gives 0.
            Match match = Regex.Match((value ?? "").ToString().Replace(",", "").Trim(), @"^[+-]?\d+");
            return match.Success ? int.Parse(match.Value) : 0;
        }
    }
}
