/*
 * Small helpers for query string reads, lenient string parsing, page settings from appSettings,
 * startup alert scripts and connection strings. QueryString and JavaScriptExt read
 * HttpContext.Current, so they only work while a request is running.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    public static class QueryString
    {
        /// <summary>取得 Query String 值；emptyIfMissing 時沒有此參數回傳 ""</summary>
        public static string GetValue(string name, bool emptyIfMissing)
        {
            // Without emptyIfMissing, a missing parameter returns null.
            return HttpContext.Current.Request.QueryString[name] ?? (emptyIfMissing ? "" : null);
        }
    }

    public static class StringExt
    {
        public static int GetInt(this string value)
        {
            int result;
            // Null, empty, non-numeric or out-of-range text gives 0; for example, "12" gives 12.
            return int.TryParse(value, out result) ? result : 0;
        }

        public static DateTime? GetDateTimeNullable(this string value)
        {
            DateTime result;
            // Parsing uses the current culture; text that does not parse gives null.
            return DateTime.TryParse(value, out result) ? result : (DateTime?)null;
        }
    }

    public static class WebPage
    {
        /// <summary>由 appSettings 的「頁面名稱.屬性」取得頁面設定，未設定者用預設值</summary>
        public static T GetPageSettingsByModel<T>(string pageName) where T : new()
        {
            var model = new T();
            foreach (var prop in typeof(T).GetProperties())
            {
                // For pageName "Apply" and property PageSize, the key read is "Apply.PageSize";
                // properties with no key keep the value set by T's constructor.
                string value = ConfigurationManager.AppSettings[pageName + "." + prop.Name];
                if (value != null) prop.SetValue(model, Convert.ChangeType(value, prop.PropertyType));
            }
            return model;
        }
    }

    public static class JavaScriptExt
    {
        public static void Alert(this string message)
        {
            // The script key contains the message, so the same message registers once per page,
            // while different messages each show. The true argument wraps the encoded text in
            // quotes.
            RegisterStartupJS("alert_" + message, "alert(" + HttpUtility.JavaScriptStringEncode(message, true) + ");");
        }

        public static void RegisterStartupJS(string key, string js)
        {
            // The current handler must be a Page, or the cast throws.
            var page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterStartupScript(page.GetType(), key, js, true);
        }
    }

    public static class ConfigExt
    {
        /// <summary>連線字串，其中的 %變數% 以環境變數代入</summary>
        public static string GetConnectionString(string name)
        {
            // Text such as %NAME% is replaced by the value of that environment variable before the
            // string is returned.
            return Environment.ExpandEnvironmentVariables(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }
}
