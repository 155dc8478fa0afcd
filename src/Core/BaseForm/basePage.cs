/*
 * Reads the page mode (Add, Edit or View) from the formStatus query string, ignoring case.
 */
using System;
using System.Web.UI;

namespace Core.BaseForm
{
    public enum PageFormStatus { Add, Edit, View }

    /// <summary>
    /// 頁面共用基底：由 Query String formStatus 取得頁面狀態
    /// </summary>
    public class basePage : Page
    {
        public PageFormStatus FormStatus
        {
            get
            {
                PageFormStatus status;
                // A missing or unparseable value leaves status at its default, Add; numeric text
                // such as "1" also parses.
                Enum.TryParse(Request.QueryString["formStatus"], true, out status);
                return status;
            }
        }
    }
}
