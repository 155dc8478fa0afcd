namespace Apply.Web.FrmApply_Apply
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Panel pnlSearch;

        protected global::System.Web.UI.WebControls.TextBox txttsbApplyWordNum;

        protected global::System.Web.UI.WebControls.DropDownList ddltsbPlanCode;

        protected global::System.Web.UI.WebControls.TextBox txttsbTrustSubsidyName;

        protected global::System.Web.UI.WebControls.DropDownList ddltsbMarkDate;

        protected global::System.Web.UI.WebControls.DropDownList ddltsbWorkUnitNo;

        protected global::System.Web.UI.WebControls.DropDownList ddltsbPassFlag;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Button btnSearch2;

        protected global::System.Web.UI.WebControls.Button btnSearchClear;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Button btnsetPass;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdfMenuID;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Panel divPagination;
    }
}
