/*
 * Serializable page-settings model whose only member is an empty parameterless constructor.
 */
using System;
using System.Web;


namespace Apply.Web.ViewModels.FrmApply_Apply
{
    [Serializable]
    public class ViewPageSettingViewModel
    {
        public ViewPageSettingViewModel()
        {
            
        }

    }
}
