namespace Apply.Web.FrmApply_Apply
{

    public partial class Modify
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbltitle;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_Edit;
        protected global::System.Web.UI.WebControls.DropDownList ddltsbPlanCode;
        protected global::System.Web.UI.WebControls.DropDownList ddlcodAccKindName;
        protected global::System.Web.UI.WebControls.DropDownList ddlcodBgtOrigin;
        protected global::System.Web.UI.WebControls.DropDownList ddlcodDepartName;
        protected global::System.Web.UI.WebControls.DropDownList ddlcodBiz;
        protected global::System.Web.UI.WebControls.DropDownList ddloulOutlayCode;
        protected global::System.Web.UI.WebControls.TextBox txtEtsbMoney;
        protected global::System.Web.UI.WebControls.TextBox txtEtsbApplySeq;
        protected global::System.Web.UI.WebControls.TextBox txtEtsbMoney1;
        protected global::System.Web.UI.WebControls.TextBox txtEtsbBgtDepCode;
        protected global::System.Web.UI.WebControls.Button btnAddApplyDtl;
        protected global::System.Web.UI.WebControls.Button btnModifyApplyDtl;
        protected global::System.Web.UI.WebControls.Button btnDeleteApplyDtl;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Panel divPagination;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnClose;
        protected global::System.Web.UI.WebControls.Button btnWindow;
    }
}
