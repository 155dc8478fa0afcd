/*
 * Page settings for the list page. PageSize defaults to 10, and Page_Load copies it into PageBar.
 */
using System;
using System.Web;


namespace Apply.Web.ViewModels.FrmApply_Apply
{
    [Serializable]
    public class DefaultPageSettingViewModel
    {
        public DefaultPageSettingViewModel()
        {   
            this.PageSize = 10;
        }
        public int PageSize
        { set; get; }
    }
}
