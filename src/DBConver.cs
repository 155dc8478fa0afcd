/*
 * Extension helpers that turn loose values into numbers through StrFun.atoi and flatten error text
 * into one line.
 */
using System.Text.RegularExpressions;
using ToolsFun;

/// <summary>資料型別轉換</summary>
public static class DBConver
{
    public static int ToInt(this object value)
    {
        return StrFun.atoi(value);
    }

    public static short ToShort(this object value)
    {
        return (short)StrFun.atoi(value);
    }

    /// <summary>錯誤訊息整理成一行，供 alert 顯示</summary>
    public static string ToErrorMsg(this string message)
    {
        // Null gives ""; each run of whitespace, including newlines, becomes one space.
        return Regex.Replace(message ?? "", @"\s+", " ").Trim();
    }
}
