/*
 * Edits one application record, made of a header and a list of detail lines, in add, edit, view or
 * delete mode, and keeps all of its state between postbacks in ViewState. On the first request,
 * PreInit reads the session year and Load parses the Keys query value. PreRender then loads the
 * header, whose binding fills the dropdowns in FormView1_DataBound, loads its detail lines, and
 * sets which controls are editable or visible for the mode. The detail buttons change only the
 * in-memory detail list and the shown total; btnSave writes the header and details together in one
 * TransactionScope and commits only after a word-number check and a budget check pass. The stored
 * CarryOver flag picks which code-table year the dropdowns and outlay lookups use, and it can lock
 * saving or the outlay code.
 */
using Core.BaseForm;
using MyLibrary;
using MyLibrary.Plugin;
using ShareTable.DAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ToolsFun;

namespace Apply.Web.FrmApply_Apply
{

    public partial class Modify : basePage
    {
        /// <summary>
        /// Holds the formStatus1 query value. It is set only on the first request, and as a plain
        /// field it is empty again on every postback, so SetControlsVisible sees "Delete" only on
        /// that first request.
        /// </summary>
        private string sFormStatus1 = "";
        /// <summary>
        /// Session year parsed in Page_PreInit. It stays 0 when the session value is missing or is
        /// not an integer, because the parse error is swallowed.
        /// </summary>
        public int default_Year = 0;

        /// <summary>
        /// Outlay code table for the current request. Page_Load and OutlayFormat also keep a copy
        /// in ViewState under "outLayCode", so grid formatting on postbacks can reuse it without a
        /// new query.
        /// </summary>
        private List<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO> _codOutlayCode;

        /// <summary>
        /// Unity fills these public settable properties by property injection. The code-table
        /// services feed the dropdowns and outlay lookups, and the two tsbApply services read and
        /// write the header and detail rows.
        /// </summary>
        [Unity.Dependency]
        public tsbApplyT.Interface.Service.ItsbApplyService _tsbApplyService { get; set; }            
        [Unity.Dependency]
        public tsbApplyDtlT.Interface.Service.ItsbApplyDtlService _tsbApplyDtlService { get; set; }            
        [Unity.Dependency]
        public codPlanCodeT.Interface.Service.IcodPlanCodeService _codePlanCodeService { get; set; }      
        [Unity.Dependency]
        public codDepartNameT.Interface.Service.IcodDepartNameService _codDepartNameService { get; set; }
        [Unity.Dependency]
        public codOutlayCodeT.Interface.Service.IcodOutlayCodeService _codOutlayCodeService { get; set; }
        [Unity.Dependency]
        public codBgtOriginT.Interface.Service.IcodBgtOriginService _codBgtOriginService { get; set; }
        [Unity.Dependency]
        public codAccKindNameT.Interface.Service.IcodAccKindNameService _codAccKindNameService { get; set; }
        [Unity.Dependency]
        public codBizNameT.Interface.Service.IcodBizNameService _codBizNameService { get; set; }

        #region 狀態變數宣告

        /// <summary>
        /// 設定和取得Modify Keys
        /// </summary>
        public tsbApplyT.Domain.tsbApply Keys
        {
            // Parsed from the query string on the first request and kept in ViewState.
            // ActionForEdit, the detail load in PreRender and the detail-add handler read its year
            // and number.
            get
            {
                return (this.ViewState["Keys"] != null) ? (ViewState["Keys"] as tsbApplyT.Domain.tsbApply) : null;
            }
            set
            {
                this.ViewState["Keys"] = value;
            }
        }
        /// <summary>
        /// Page_PreRender assigns "2" right before testing this value, which enables the work-unit
        /// and work-user controls.
        /// </summary>
        public string Mod
        {
            get { return (this.ViewState["Mod"] != null) ? (ViewState["Mod"] as string) : null; }
            set { this.ViewState["Mod"] = value; }
        }

        /// <summary>
        /// Header DTO bound to FormView1. It is kept in ViewState so that Render, BindControlsData
        /// and OutlayFormat can read tsbBgtYear on postbacks; btnSave re-reads it from the service
        /// in edit mode.
        /// </summary>
        public tsbApplyT.Domain.DTOs.tsbApplyDTO _tsbApply
        {
            get { return (this.ViewState["tsbApplyDTO"] != null) ? (ViewState["tsbApplyDTO"] as tsbApplyT.Domain.DTOs.tsbApplyDTO) : null; }
            set { this.ViewState["tsbApplyDTO"] = value; }
        }

        /// <summary>
        /// Detail lines shown in GridView1. The add, modify and delete buttons change this list in
        /// place, and btnSave writes out its contents.
        /// </summary>
        public List<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO> _tsbApplyDtl
        {
            get { return (this.ViewState["tsbApplyDtlDTO"] != null) ? (ViewState["tsbApplyDtlDTO"] as List<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO>) : null; }
            set { this.ViewState["tsbApplyDtlDTO"] = value; }
        }

        /// <summary>
        /// 設定和取得上年度結轉設定
        /// </summary>
        public string CarryOver
        {
            // Copy of the stored IsTransfer flag, set by ReLoad for edit and view; it is null for
            // new records, and every reader treats null as "0". The values "1" and "2" switch code
            // lookups to the record's budget year; "1" also disables save, and "2" keeps the
            // detail number, years and outlay code as stored.
            get
            {
                return (this.ViewState["CarryOver"] != null) ? (ViewState["CarryOver"] as string) : null;
            }
            set
            {
                this.ViewState["CarryOver"] = value;
            }
        }

        /// <summary>
        /// Second, independent copy of the query keys, produced by its own deserialization. Save in
        /// edit mode and delete address the stored rows through it.
        /// </summary>
        public tsbApplyT.Domain.tsbApply KeysOld
        {
            get
            {
                return (this.ViewState["KeysOld"] != null) ? (ViewState["KeysOld"] as tsbApplyT.Domain.tsbApply) : null;
            }
            set
            {
                this.ViewState["KeysOld"] = value;
            }
        }
        /// <summary>
        /// 此頁面使用的Model
        /// </summary>
        public ViewModels.FrmApply_Apply.ModifyPageSettingViewModel PageSetting
        {
            // Loaded once by Page_Load from WebPage.GetPageSettingsByModel, then reused from
            // ViewState on later requests.
            get { return (this.ViewState["PageSetting"] != null) ? (ViewState["PageSetting"] as ViewModels.FrmApply_Apply.ModifyPageSettingViewModel) : null; }
            set { this.ViewState["PageSetting"] = value; }
        }
        #endregion

        /// <summary>
        /// 進入此頁面前建立的控制項
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_PreInit(object sender, EventArgs e) {
 
        try {
        // A missing or non-numeric session year throws here, and the empty catch leaves
        // default_Year at 0.
        default_Year = int.Parse(Session["default_Year"].ToString());
        }
        catch { }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                sFormStatus1 = Request.QueryString["formStatus1"];

                // The full outlay table is loaded once and parked in ViewState, so OutlayFormat,
                // which is called while the grid binds, need not query again on postbacks.
                _codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                ViewState["outLayCode"] = _codOutlayCode;
            }

            // Runs on every request so that Keys, KeysOld, _tsbApply and _tsbApplyDtl are never
            // null for the handlers. The query string itself is parsed only on the first request.
            InitAllKeys();  // 取得Query String

            // At run time the page class derives from this code-behind class, so BaseType.Name is
            // the code-behind class name, and that name is the settings key.
            if (PageSetting == null) // 取得分頁紀錄
                PageSetting = WebPage.GetPageSettingsByModel<ViewModels.FrmApply_Apply.ModifyPageSettingViewModel>(this.GetType().BaseType.Name);
        }

        #region Render
        /// <summary>
        /// Event validation rejects a posted value for ddloulOutlayCode unless it was registered,
        /// and registration is only allowed during Render. That is why every outlay code of the
        /// chosen year is registered in this override before the base render.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // The table year defaults to the session year. For carry-over records (CarryOver "1"
            // or "2") it becomes the first detail's tsbOutlayYear, falling back to the header's
            // tsbBgtYear when the list is empty or that value is null.
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);

            if ((CarryOver ?? "0") == "1" || (CarryOver ?? "0") == "2")
            {
                tmpSelectYear = _tsbApplyDtl.FirstOrDefault()?.tsbOutlayYear ?? _tsbApply.tsbBgtYear;
            }

            // Only rows whose codCodeVer equals that year are registered, so a code from another
            // year's table fails validation on postback.
            IEnumerable<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO> codOutlayCode = _codOutlayCodeService.SelectAllData().
                Where<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO>(x => x.codCodeVer == tmpSelectYear);

            foreach (var item in codOutlayCode)
            {
                Page.ClientScript.RegisterForEventValidation(this.ddloulOutlayCode.UniqueID, item.oulOutlayCode);
            }

            base.Render(writer);
        }

        /// <summary>
        /// 在Render時，根據Page的Mode，設定Controls顯示/隱藏/能不能編輯
        /// </summary>
        /// <param name="e"></param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Data is loaded here only on the first request; later requests rely on ViewState and
            // on the controls' own posted state.
            if (!IsPostBack)
            {
                if (this.FormStatus == PageFormStatus.Edit || this.FormStatus == PageFormStatus.View)
                {
                    // ActionForEdit runs first. It sets _tsbApply and CarryOver before binding,
                    // and FormView1_DataBound and the later Render both depend on those values.
                    ActionForEdit();
                    // Details come back from tsbApplyDtlTBase01 as a DataTable selected by the
                    // query year and number. They are converted to DTOs so the detail buttons can
                    // edit them in ViewState.
                    System.Data.DataTable myDataTable = new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(Keys.tsbYear,Keys.tsbApplyNo);
                    _tsbApplyDtl = tsbApplyDtlT.DAT.tsbApplyDtlT02.ToList<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO>(myDataTable).ToList();
                    GridView1.DataSource = _tsbApplyDtl;
                    GridView1.DataBind();
                }
                else
                {
                    // New records get session defaults from ReLoad and an empty detail list from
                    // InitAllKeys.
                    ActionForNew();
                }
            }

            //設定頁面Controls是否允許編輯
            SetControlsEnable((FormStatus == PageFormStatus.Edit || FormStatus == PageFormStatus.Add));

            //設定頁面Controls是否可見
            SetControlsVisible();

            // These fields stay read-only in every mode. The number is assigned on save, the word
            // numbers and mark date come from ReLoad or the stored row, and the total is
            // recomputed from the details by the detail buttons.
            this.FormView1.SetControlsEnable("txttsbApplyNo", false);
            this.FormView1.SetControlsEnable("txttsbApplyWordNum", false);
            this.FormView1.SetControlsEnable("txttsbLastApplyWordNum", false);
            this.FormView1.SetControlsEnable("txttsbMoney", false);
            this.FormView1.SetControlsEnable("txttsbMarkDate", false);

            // Because Mod is set to "2" here, the first branch runs on each PreRender and
            // re-enables the work-unit dropdown and work-user box after the SetControlsEnable call
            // above.
            Mod = "2";
            if (Mod.Equals("2"))
            {
                this.FormView1.SetControlsEnable("ddltsbWorkUnitNo", true);
                this.FormView1.SetControlsEnable("txttsbWorkUserNo", true);
            }
            else
            {
                this.FormView1.SetControlsEnable("ddltsbWorkUnitNo", false);
                this.FormView1.SetControlsEnable("txttsbWorkUserNo", false);
            }


            // The detail editor boxes are cleared on every render. After an add or modify, the
            // next entry starts empty and txtEtsbApplySeq no longer selects a line.
            txtEtsbMoney.Text = "";
            txtEtsbApplySeq.Text = "";
            txtEtsbMoney1.Text = "";
            txtEtsbBgtDepCode.Text = "";

            // A record flagged "1" can be shown and edited on screen, but its save button is
            // disabled.
            if ((CarryOver ?? "0") == "1")
            {
                this.form1.SetControlsEnable("btnSave", false);
            }
        }
        #endregion

        #region 共用Method

        /// <summary>
        /// 進行Page的初始化.
        /// </summary>
        private void InitAllKeys()
        {
            // Each holder falls back to a fresh object so that later code can dereference it
            // without checks. On postbacks the values restored from ViewState win.
            Keys = Keys != null ? Keys : new tsbApplyT.Domain.tsbApply();
            KeysOld = KeysOld != null ? KeysOld : new tsbApplyT.Domain.tsbApply();
            _tsbApply = _tsbApply != null ? _tsbApply : new tsbApplyT.Domain.DTOs.tsbApplyDTO();
            _tsbApplyDtl = _tsbApplyDtl != null ? _tsbApplyDtl : new List<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO>();

            if (!IsPostBack)
            {
                // Keys arrives as JSON in the query string. It is deserialized twice so that Keys
                // and KeysOld are separate objects; with no Keys value, both stay blank, which is
                // the add case.
                string tstring = QueryString.GetValue("Keys", true); //資料Key
                if (!string.IsNullOrEmpty(tstring))
                {
                    Keys = JsonConvertExt.GetDeserializeData<tsbApplyT.Domain.tsbApply>(tstring);
                    KeysOld = JsonConvertExt.GetDeserializeData<tsbApplyT.Domain.tsbApply>(tstring);
                }
            }
        }

        /// <summary>
        /// 載入頁面資料（無Keys值使用）
        /// </summary>
        public void ActionForNew()
        {
            // Passing no keys makes ReLoad build a fresh header from session values.
            ReLoad();
        }

        /// <summary>
        /// 載入頁面資料（使用Keys值）
        /// </summary>
        public void ActionForEdit()
        {
            ReLoad(Keys);
        }

        /// <summary>
        /// 繫結
        /// </summary>
        /// <param name="pKeys"></param>
        public void ReLoad(tsbApplyT.Domain.tsbApply pKeys = null)
        {
            // With no keys, a new header is built from session values. Otherwise the stored header
            // is fetched by year and number, and its carry-over flag is captured.
            if (pKeys == null)
            {
                _tsbApply = new tsbApplyT.Domain.DTOs.tsbApplyDTO();
                _tsbApply.tsbYear = DBConver.ToInt(Session["default_Year"]);
                _tsbApply.tsbBgtYear = DBConver.ToInt(Session["default_Year"]);
                _tsbApply.tsbWorkUserNo = Session["default_UserName"].ToString();
                // The word number is the session year text followed by the next number from
                // getWordNum, left-padded with zeros to five digits; with year "12" and "42" it
                // becomes "1200042". PadLeft never shortens, so a longer number is kept whole.
                _tsbApply.tsbApplyWordNum = Session["default_Year"].ToString() + shareFunction01.fun07.getWordNum(DBConver.ToInt(Session["default_Year"]), "actMain", "acmYear", "acmWordNum").PadLeft(5, '0');  //防呆
                _tsbApply.tsbMarkDate = DateTime.Now;
            }
            else
            {
                // The Keys year and number select the stored header, and the first match is used.
                _tsbApply = _tsbApplyService.SelectDataByKeys(pKeys.tsbYear,pKeys.tsbApplyNo).FirstOrDefault();
                CarryOver = _tsbApply.IsTransfer ?? "0";  //是否為上年度結轉註記，其他卡關條件為0:未選取(不轉入也不開啟) 1:選取轉入 2:選取繼續(不轉入但開啟)                 
              }
            // FormView binds to a list, so the single header is wrapped in one. DataBind raises
            // FormView1_DataBound, which fills and preselects the dropdowns.
            FormView1.DataSource = new List<tsbApplyT.Domain.DTOs.tsbApplyDTO> { _tsbApply };
            FormView1.DataBind();
        }

        /// <summary>
        /// 從畫面上拿取資料
        /// </summary>
        /// <returns></returns>
        public tsbApplyT.Domain.DTOs.tsbApplyDTO GetData()
        {
            // Values are read from FormView1 twice: into a dictionary for the work-unit and
            // work-user fields, and onto the DTO by matching control names. The mark date is
            // parsed separately from its text box.
            tsbApplyT.Domain.DTOs.tsbApplyDTO pTsbApplyDTO = new tsbApplyT.Domain.DTOs.tsbApplyDTO();
            Dictionary<string, string> keyValue = new Dictionary<string, string>();

            FormView1.GetControlsValue(keyValue);
            FormView1.GetControlsValue(pTsbApplyDTO);
            pTsbApplyDTO.tsbMarkDate = FormView1.GetControlValue("txttsbMarkDate", EnumExt.ControlValueType.Text).GetDateTimeNullable();
            // Saved headers always carry IsTransfer "0" and kind "Case". The create time and user
            // set here are replaced by the stored ones in edit mode.
            pTsbApplyDTO.IsTransfer = "0";
            pTsbApplyDTO.tsbKindNum = "Case";

            pTsbApplyDTO.tsbCreateDTime = DateTime.Now;
            pTsbApplyDTO.tsbCreateUser = Session["default_UserName"].ToString();
            // The dictionary indexer throws KeyNotFoundException if either control is absent;
            // btnSave calls this inside its try, so the error becomes an alert.
            pTsbApplyDTO.tsbWorkUnitNo = keyValue["tsbWorkUnitNo"].ToString();
            pTsbApplyDTO.tsbWorkUserNo = keyValue["tsbWorkUserNo"].ToString();

            return pTsbApplyDTO;
        }
        /// <summary>
        /// 設定頁面Controls能不能編輯
        /// </summary>
        /// <param name="isEnable">true or false</param>
        private void SetControlsEnable(bool isEnable)
        {
            FormView1.SetControlsEnable(isEnable);
        }

        /// <summary>
        /// 設定頁面Controls能不能見
        /// </summary>
        private void SetControlsVisible()
        {
            // Add and edit hide the delete button. Other modes hide the three detail buttons and
            // the save button, and show delete only when formStatus1 was "Delete".
            if (FormStatus == PageFormStatus.Edit || FormStatus == PageFormStatus.Add)
            {
                this.Panel1.SetControlVisible("btnDelete", false);

                if (!IsPostBack)
                {
                    // This runs only on the first request, so a unit the user picks later is not
                    // overwritten on postback.
                    if (FormStatus == PageFormStatus.Add)
                        FormView1.SetControlValue("ddltsbWorkUnitNo", Session["default_UnitNo"].ToString());
                }

                if (FormStatus == PageFormStatus.Edit)
                    lbltitle.Text = "會簽資料修改作業";
            }
            else
            {
                this.form1.SetControlVisible("btnAddApplyDtl", false);
                this.form1.SetControlVisible("btnModifyApplyDtl", false);
                this.form1.SetControlVisible("btnDeleteApplyDtl", false);

                if (sFormStatus1 == "Delete")
                {
                    this.Panel1.SetControlVisible("btnDelete", true);
                    this.Panel1.SetControlVisible("btnSave", false);
                    lbltitle.Text = "會簽資料刪除作業";
                }
                else
                {
                    this.Panel1.SetControlVisible("btnDelete", false);
                    this.Panel1.SetControlVisible("btnSave", false);
                    lbltitle.Text = "會簽資料檢視作業";
                }
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// Runs after every FormView1 bind. ReLoad sets _tsbApply before each DataBind, so the
        /// dropdowns are filled first and then preselected from it.
        /// </summary>
        protected void FormView1_DataBound(object sender, EventArgs e)
        {
            if (_tsbApply != null)
            {
                BindControlsData(_tsbApply);

                // New records default the work unit to the session unit, while existing records
                // preselect their stored plan code and work unit. ddltsbPlanCode is a page-level
                // control, so it is set through form1 rather than through FormView1.
                if (FormStatus == PageFormStatus.Add)
                {
           FormView1.SetControlValue("ddltsbWorkUnitNo", Session["default_UnitNo"].ToString());                   
                }
                else
                {
                    this.form1.SetControlValue("ddltsbPlanCode", _tsbApply.tsbPlanCode);
                    FormView1.SetControlValue("ddltsbWorkUnitNo", _tsbApply.tsbWorkUnitNo);
                }
            }
        }

        /// <summary>
        /// The table year is the session year, or the header's tsbBgtYear for a carry-over record.
        /// Plan and business codes are filtered to that year; the department, budget-origin and
        /// account-kind tables are loaded whole.
        /// </summary>
        private void BindControlsData(tsbApplyT.Domain.DTOs.tsbApplyDTO dataModel)
        {
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);

            if ((CarryOver ?? "0") == "1" || (CarryOver ?? "0") == "2")
            {
                tmpSelectYear = dataModel.tsbBgtYear;
            }

            IEnumerable<codPlanCodeT.Domain.DTOs.codPlanCodeDTO> codPlanCode = this._codePlanCodeService.SelectAllData().
                Where<codPlanCodeT.Domain.DTOs.codPlanCodeDTO>(x => x.codCodeVer == tmpSelectYear);

            foreach (var item in codPlanCode)
            {
                // The text becomes "[code] name"; for example, code A1 and name Road give "[A1]
                // Road". CodeFormat later strips the brackets.
                item.plnPlanName = "[" + item.plnPlanCode + "] " + item.plnPlanName;
                var tItem = new ListItem(item.plnPlanName, item.plnPlanCode);

                // Rows whose plnLevelEnd is not 99 get the value "0", so choosing one posts "0" as
                // the plan code. Rows with plnLevelEnd 99 at level 2 are indented with a
                // full-width space.
                if (item.plnLevelEnd != 99) // 子結果層-處理Value                
                    tItem.Value = "0";
                else if (item.plnLevel == 2) // 子結果層-處理前面+「　」                
                    tItem.Text = "　" + tItem.Text;

                ddltsbPlanCode.Items.Add(tItem);
            }

            IEnumerable<codDepartNameT.Domain.DTOs.codDepartNameDTO> codDepartName = _codDepartNameService.SelectAllData();
            // One department list feeds both the header work-unit dropdown and the detail
            // department dropdown.
            SetDropDownValue("ddltsbWorkUnitNo", "dptName", "dptCode", codDepartName);
            SetDropDownValue("ddlcodDepartName", "dptName", "dptCode", codDepartName);

            IEnumerable<codBgtOriginT.Domain.DTOs.codBgtOriginDTO> codBgtOrigin = this._codBgtOriginService.SelectAllData();
            SetDropDownValue("ddlcodBgtOrigin", "orgName", "orgCode", codBgtOrigin);

            IEnumerable<codAccKindNameT.Domain.DTOs.codAccKindNameDTO> codAccKindName = this._codAccKindNameService.SelectAllData();
            SetDropDownValue("ddlcodAccKindName", "accKindName", "accKind", codAccKindName);

            // Business codes, like plan codes, are limited to the chosen table year.
            IEnumerable<codBizNameT.Domain.DTOs.codBizNameDTO> codBizName = _codBizNameService.SelectAllData().
            Where<codBizNameT.Domain.DTOs.codBizNameDTO>(x => x.codCodeVer == tmpSelectYear);

            SetDropDownValue("ddlcodBiz", "BizName", "BizCode", codBizName);
        }

        public void SetDropDownValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // Looks first in FormView1's template, then in the page form. If neither holds a
            // DropDownList with that ID, the call does nothing. Text and value are property names
            // read during DataBind, so they must match the DTO properties.
            var formObj = FormView1.FindControl(objName) as DropDownList;

            if (formObj == null)
                formObj = form1.FindControl(objName) as DropDownList;

            if (formObj != null)
            {
                formObj.DataSource = dataSource;
                formObj.DataValueField = value;
                formObj.DataTextField = text;
                formObj.DataBind();
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            //處理Stored Procedure
            bool boolReplaceStoredProcedure = false;

            // 取得Div內控制項目資料值
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            // 為了取得Div內的交通金額ddl的值
            div_Edit.GetControlsValue(keyValue);
            // keyValue2 holds the FormView1 fields and is used here for the required purpose text.
            Dictionary<string, string> keyValue2 = new Dictionary<string, string>();
            FormView1.GetControlsValue(keyValue2);

            // 檢查本年度金額
            IEnumerable<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO> tCheckCount = _tsbApplyDtl.Where<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO>(x => StrFun.atoi(x.tsbMoney) == 0);
            // Any detail whose tsbMoney StrFun.atoi reads as 0 stops the save before the
            // transaction opens. An empty list passes this check; for new records it is caught
            // inside the add branch.
            if (tCheckCount.Count() > 0)
            {
                JavaScriptExt.Alert("本年度金額不得為0");
                return;
            }

            // An empty purpose text also stops the save before anything is written.
            if (string.IsNullOrEmpty(keyValue2["tsbTrustSubsidyName"]))
            {
                JavaScriptExt.Alert("用途說明為必填欄位!");
                return;
            }

            // Database交易處理開始
            using (TransactionScope oTransaction = new TransactionScope())
            {
                // Collects the messages from the word-number and budget checks. The save is
                // committed only when the budget check adds nothing to it.
                string tempErrorMessage = "";
                try
                {
                    
                    //建立DataModel物件
                    var tModel = GetData();

                    if (FormStatus == PageFormStatus.Add) // 新增資料時
                    {
                        // Returning here leaves the using block without calling Complete, so the
                        // scope is disposed uncommitted; nothing has been written yet at this
                        // point.
                        if ((_tsbApplyDtl == null ? 0 : _tsbApplyDtl.Count) < 1)
                        {
                            JavaScriptExt.Alert("尚未新增一筆明細資料");
                            return;
                        }
                        // The header number is drawn from getSystemNo for the session year, and
                        // the same number is stamped on every detail line below.
                        var Applyno = shareFunction01.fun07.getSystemNo(DBConver.ToInt(Session["default_Year"].ToString()), ConfigExt.GetConnectionString("SqlDbConnStr"), "actMain", "acmYear", "acmNO");
                        var tsbApply = new List<tsbApplyT.Domain.DTOs.tsbApplyDTO>();
                        tModel.tsbApplyNo = Applyno;
                        tModel.tsbPassFlag = "0";
                        tModel.tsbYear = StrFun.atoi(Session["default_Year"]);
                        tModel.tsbBgtYear = StrFun.atoi(Session["default_Year"]);
                        // The mark unit and user copy the work unit and user that the form
                        // supplied.
                        tModel.tsbMarkUnitNo = tModel.tsbWorkUnitNo;
                        tModel.tsbMarkUserNo = tModel.tsbWorkUserNo;
                        tModel.tsbPassFlag = "0";
                        tsbApply.Add(tModel);

                        _tsbApplyService.NewData(tsbApply);

                        #region Sql2
                        if (boolReplaceStoredProcedure)
                        {
                            actMainDAO am = new actMainDAO();
                           DBModel.actMain aMain = new DBModel.actMain();
                            aMain.acmYear = DBConver.ToShort(tModel.tsbYear);
                            aMain.acmNo = tModel.tsbApplyNo;
                            aMain.acmKidNum = tModel.tsbKindNum;
                            aMain.acmMonth = DBConver.ToShort(tModel.tsbMarkDate.Value.Month);
                            aMain.acmDay = DBConver.ToShort(tModel.tsbMarkDate.Value.Day);
                            aMain.acmBgtYear = DBConver.ToShort(tModel.tsbBgtYear);
                            aMain.acmBgtMonth = DBConver.ToShort(tModel.tsbBgtMonth);
                            aMain.acmBgtUnitNo = tModel.tsbBgtUnitNo;
                            aMain.acmWordNum = tModel.tsbApplyWordNum;
                            aMain.acmMarkDate = tModel.tsbMarkDate;
                            aMain.acmMarkUnitNo = tModel.tsbMarkUnitNo;
                            aMain.acmMarkUserNo = tModel.tsbMarkUserNo;
                            aMain.acmWorkUnitNo = tModel.tsbWorkUnitNo;
                            aMain.acmWorkUserNo = tModel.tsbWorkUserNo;
                            aMain.acmMoney = tModel.tsbMoney;
                            aMain.acmMemo = tModel.tsbMemo;
                            aMain.acmSubMemo = tModel.tsbMemo;
                            aMain.acmDtlMoney = tModel.tsbMoney;
                            aMain.acmCreateDTime = tModel.tsbCreateDTime;
                            aMain.acmCreateUser = tModel.tsbCreateUser;
                            aMain.acmModifyDTime = tModel.tsbModifyDTime;
                            aMain.acmModifyUser = tModel.tsbModifyUser;
                            aMain.acmPassFlag = tModel.tsbPassFlag;
                            aMain.acmPassDate = !tModel.tsbPassDTime.HasValue ? tModel.tsbPassDTime : tModel.tsbPassDTime.Value.Date;
                            aMain.acmPassDTime = tModel.tsbPassDTime;
                            aMain.acmPassUser = tModel.tsbPassUser;
                            am.Add(aMain);
                            am.Save();
                            am.Dispose();
                        }

                        // Every detail line is stamped with the new number, and with the session
                        // year as its year, budget year and outlay year, before the bulk insert.
                        if (_tsbApplyDtl != null)
                        {
                            foreach (var item in _tsbApplyDtl)
                            {
                                item.tsbApplyNo = Applyno;
                                item.tsbYear = StrFun.atoi(Session["default_Year"]);
                                item.tsbBgtYear = Convert.ToInt16(Session["default_Year"].ToString());
                                item.tsbOutlayYear = Convert.ToInt16(Session["default_Year"].ToString());
                            }

                            _tsbApplyDtlService.NewData(_tsbApplyDtl);

                            //將之前寫到sp的功能改寫到程式中
                            if (boolReplaceStoredProcedure)
                            {
                               actVisaDAO av = new actVisaDAO();

                                foreach (var item in _tsbApplyDtl)
                                {
                                   DBModel.actVisa aVisa = new DBModel.actVisa();
                                    aVisa.acmYear = DBConver.ToShort(item.tsbYear);
                                    aVisa.acmNo = DBConver.ToShort(item.tsbApplyNo);
                                    aVisa.acvNo = DBConver.ToShort(item.tsbApplySeq);
                                    aVisa.acvBgtYear = DBConver.ToShort(item.tsbBgtYear);
                                    aVisa.acvBgtMonth = DBConver.ToShort(item.tsbBgtMonth);
                                    aVisa.acvPlanCode = item.tsbPlanCode;
                                    aVisa.acvOutlayYear = DBConver.ToShort(item.tsbOutlayYear);
                                    aVisa.acvOutlayCode = item.tsbOutlayCode;
                                    aVisa.acvBgtSourceCode = item.tsbBgtSourceCode;
                                    aVisa.acvAccKind = item.tsbAccKind;
                                    aVisa.acvBizCode = item.tsbBizCode;
                                    aVisa.acvMoney = item.tsbMoney;
                                    aVisa.acvMemo = item.tsbMemo;
                                    aVisa.acvBgtDepCode = item.tsbBgtDepCode;
                                    av.Add(aVisa);
                                }

                                av.Save();
                                av.Dispose();
                            }
                        }
                        #endregion

                    }
                    else if (FormStatus == PageFormStatus.Edit) // 修改資料時
                    {
                        // 預先取得原本的資料
                        _tsbApply = _tsbApplyService.SelectDataByKeys(Keys.tsbYear,Keys.tsbApplyNo).FirstOrDefault();
                        // The stored header is re-read so that fields the form does not carry
                        // (years, pass flag, mark unit and user, last word number, creation stamp)
                        // come from the database rather than from GetData.
                        var tsbApply = new List<tsbApplyT.Domain.DTOs.tsbApplyDTO>();
                        tModel.tsbYear = _tsbApply.tsbYear;
                        tModel.tsbTSBYear = _tsbApply.tsbTSBYear;
                        tModel.tsbBgtYear = _tsbApply.tsbBgtYear;
                        tModel.tsbPassFlag = _tsbApply.tsbPassFlag;
                        tModel.tsbMarkUnitNo = _tsbApply.tsbMarkUnitNo;
                        tModel.tsbMarkUserNo = _tsbApply.tsbMarkUserNo;
                        tModel.tsbLastApplyWordNum = _tsbApply.tsbLastApplyWordNum;
                        tModel.tsbCreateDTime = _tsbApply.tsbCreateDTime;
                        tModel.tsbCreateUser = _tsbApply.tsbCreateUser;
                        // The modification stamp is the current time and the session user.
                        tModel.tsbModifyDTime = DateTime.Now;
                        tModel.tsbModifyUser = Session["default_UserName"].ToString();
                        tsbApply.Add(tModel);
                        // The update is addressed by KeysOld, the keys the page was opened with.
                        _tsbApplyService.EditData(tsbApply, KeysOld.tsbYear, KeysOld.tsbApplyNo);

                        #region 將之前寫到sp的功能改寫到程式中
                        if (boolReplaceStoredProcedure)
                        {
                            actMainDAO am = new actMainDAO();
                            DBModel.actMain aMain = am.getData(KeysOld.tsbYear, KeysOld.tsbApplyNo);
                            aMain.acmKidNum = tModel.tsbKindNum;
                            aMain.acmMonth = DBConver.ToShort(tModel.tsbMarkDate.Value.Month);
                            aMain.acmDay = DBConver.ToShort(tModel.tsbMarkDate.Value.Day);
                            aMain.acmBgtYear = DBConver.ToShort(tModel.tsbBgtYear);
                            aMain.acmBgtMonth = DBConver.ToShort(tModel.tsbBgtMonth);
                            aMain.acmBgtUnitNo = tModel.tsbBgtUnitNo;
                            aMain.acmWordNum = tModel.tsbApplyWordNum;
                            aMain.acmMarkDate = tModel.tsbMarkDate;
                            aMain.acmMarkUnitNo = tModel.tsbMarkUnitNo;
                            aMain.acmMarkUserNo = tModel.tsbMarkUserNo;
                            aMain.acmWorkUnitNo = tModel.tsbWorkUnitNo;
                            aMain.acmWorkUserNo = tModel.tsbWorkUserNo;
                            aMain.acmMoney = tModel.tsbMoney;
                            aMain.acmMemo = tModel.tsbMemo;
                            aMain.acmSubMemo = tModel.tsbMemo;
                            aMain.acmDtlMoney = tModel.tsbMoney;
                            aMain.acmModifyDTime = tModel.tsbModifyDTime;
                            aMain.acmModifyUser = tModel.tsbModifyUser;
                            am.Save();
                            am.Dispose();
                        }
                        #endregion

                        // Details are collected into a new list. When CarryOver is not "2", each
                        // line takes the header's number and year, plus the session year as its
                        // budget and outlay year; a "2" record keeps its lines' stored number and
                        // years.
                        List<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO> tDtl = new List<tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO>();
                        foreach (var item in _tsbApplyDtl)
                        {
                            if ((CarryOver ?? "0") != "2")
                            {
                                //防止二次更改只更改年度編號
                                item.tsbApplyNo = tModel.tsbApplyNo;
                                item.tsbYear = tModel.tsbYear;
                                item.tsbBgtYear = Convert.ToInt16(Session["default_Year"].ToString());
                                item.tsbOutlayYear = Convert.ToInt16(Session["default_Year"].ToString());
                            }
                            tDtl.Add(item);
                        }



                        // EditData2 receives the whole current list together with the original
                        // keys, so lines removed in the grid are absent from what is sent.
                        _tsbApplyDtlService.EditData2(tDtl, KeysOld.tsbYear, KeysOld.tsbApplyNo);

                        #region 將之前寫到sp的功能改寫到程式中
                        if (boolReplaceStoredProcedure)
                        {
                           actVisaDAO av = new actVisaDAO();

                            av.DelAll(KeysOld.tsbYear,KeysOld.tsbApplyNo); //刪除原mini

                            foreach (var item in tDtl)
                            {
                               DBModel.actVisa aVisa = new DBModel.actVisa();
                                aVisa.acmYear = DBConver.ToShort(item.tsbYear);
                                aVisa.acmNo = DBConver.ToShort(item.tsbApplyNo);
                                aVisa.acvNo = DBConver.ToShort(item.tsbApplySeq);
                                aVisa.acvBgtYear = DBConver.ToShort(item.tsbBgtYear);
                                aVisa.acvBgtMonth = DBConver.ToShort(item.tsbBgtMonth);
                                aVisa.acvPlanCode = item.tsbPlanCode;
                                aVisa.acvOutlayYear = DBConver.ToShort(item.tsbOutlayYear);
                                aVisa.acvOutlayCode = item.tsbOutlayCode;
                                aVisa.acvBgtSourceCode = item.tsbBgtSourceCode;
                                aVisa.acvAccKind = item.tsbAccKind;
                                aVisa.acvBizCode = item.tsbBizCode;
                                aVisa.acvMoney = item.tsbMoney;
                                aVisa.acvMemo = item.tsbMemo;
                                aVisa.acvBgtDepCode = item.tsbBgtDepCode;
                                av.Add(aVisa);
                            }

                            av.Save();
                            av.Dispose();
                        }
                        #endregion
                    }

                    #region 儲存後執行檢查並更改狀態
                    // Both checks run after the writes and inside the same scope.
                    var boolState = false;
                    //檢查會簽編號重複
                    if (new tsbApplyT.Biz.tsbApplyTBase01().checkWordNum(tModel.tsbYear, tModel.tsbApplyWordNum))
                    {
                        boolState = true;
                    }
                    else
                    {
                        // A false result from checkWordNum is treated as a duplicate word number.
                        // Returning here skips Complete, so the writes are not committed.
                        tempErrorMessage += "會簽編號重複" + Environment.NewLine;
                        JavaScriptExt.Alert("會簽編號重複");
                        boolState = false;
                        return;
                    }
                    //執行預算檢查，並將狀態作記錄
                    var applyDtl = _tsbApplyDtl.FirstOrDefault();
                    tempErrorMessage += shareFunction01.fun05.ChekALL(applyDtl.tsbYear, applyDtl.tsbApplyNo);
                    if (tempErrorMessage.Length == 0)
                    {
                        boolState = true;
                    }
                    else
                    {
                        tempErrorMessage += "檢查結果:已超支" + Environment.NewLine;
                        boolState = false;
                    }
                    #endregion

                    // Complete is called only here. Leaving the using block without it disposes
                    // the scope uncommitted, which is how the early returns, failed checks and
                    // exceptions abandon the writes.
                    if (boolState)
                    {
                        //儲存成功時Commit
                        oTransaction.Complete();

                        //關閉視窗並回傳回應
                        string ttjs = "";

                        //重新整理上層網頁（刪除成功時，重新取得Filter資料，並導回第一個Filter）
                        ttjs = @"
setTimeout(function(){
    alert('資料更新成功！');
    parent.location.href = parent.location.href + encodeURI('&WIN=0');
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                        // The startup script waits 50 ms, then alerts, reloads the parent page
                        // with &WIN=0 appended, and closes the parent's Kendo window.
                        JavaScriptExt.RegisterStartupJS("save", ttjs);
                    }
                    else  JavaScriptExt.Alert(tempErrorMessage);
                      
                    
                }
                catch (Exception exp)
                {
                    // Only one level of InnerException is unwrapped, and its message, passed
                    // through ToErrorMsg, replaces the outer one. The scope is then disposed
                    // without Complete.
                    var errorMsg = "資料儲存發生錯誤！" + Environment.NewLine;
                    if (exp.InnerException != null)
                    {
                        exp = exp.InnerException;
                        errorMsg += exp.Message.ToErrorMsg();
                    }
                    else
                        errorMsg += exp.Message.ToErrorMsg();

                    JavaScriptExt.Alert(errorMsg);
                }
            }
        }
        /// <summary>
        /// The header is deleted by the original keys and each detail by its own number, year and
        /// sequence, all in one scope. The reload script is registered before Complete, and an
        /// exception from any delete skips both.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            // Database交易處理開始
            using (TransactionScope oTransaction = new TransactionScope())
            {
                try
                {
                    //刪除整筆資料
                    _tsbApplyService.DeleteDataByKeys(KeysOld.tsbYear,KeysOld.tsbApplyNo);

                    foreach (var item in _tsbApplyDtl)
                    {
                        _tsbApplyDtlService.DeleteDataByKeys(item.tsbApplyNo,item.tsbYear,item.tsbApplySeq); 
                    }

                    //關閉視窗並回傳回應
                    string ttjs = "";

                    //重新整理上層網頁（刪除成功時，重新取得Filter資料，並導回第一個Filter）
                    ttjs = @"
setTimeout(function(){
    alert('刪除成功！');
    parent.location.href = parent.location.href + encodeURI('&WIN=0');
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";

                    JavaScriptExt.RegisterStartupJS("delete", ttjs);

                    //儲存成功時Commit
                    oTransaction.Complete();
                }
                catch (Exception exp)
                {
                    var errorMsg = "資料刪除發生錯誤！" + Environment.NewLine;
                    if (exp.InnerException != null)
                    {
                        exp = exp.InnerException;
                        errorMsg += exp.Message.ToErrorMsg();
                    }
                    else
                        errorMsg += exp.Message.ToErrorMsg();

                    JavaScriptExt.Alert(errorMsg);
                }
            }
        }

        protected void btnAddApplyDtl_Click(object sender, EventArgs e)
        {
            // 取得Div內控制項目資料值
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            div_Edit.GetControlsValue(keyValue);
            Dictionary<string, string> keyValue2 = new Dictionary<string, string>();
            FormView1.GetControlsValue(keyValue2);

            TextBox txttsbMoney = FormView1.FindControl("txttsbMoney") as TextBox;
            var applyseq = 0;
            if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0) //取得最大序號
            {
                applyseq = _tsbApplyDtl.Max(x => x.tsbApplySeq);

            }

            tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO _tsbApplyDtlDTO = new tsbApplyDtlT.Domain.DTOs.tsbApplyDtlDTO();

            // A new record's Keys.tsbYear is 0, so the session year is used here. The number
            // copied from the blank Keys is replaced by btnSave when the header is inserted.
            _tsbApplyDtlDTO.tsbYear = Keys.tsbYear != 0 ? Keys.tsbYear : int.Parse(Session["default_Year"].ToString());
            _tsbApplyDtlDTO.tsbApplyNo = Keys.tsbApplyNo;
            _tsbApplyDtlDTO.tsbMoney = StrFun.atoi(txtEtsbMoney.Text);
            _tsbApplyDtlDTO.tsbMoney1 = StrFun.atoi(txtEtsbMoney1.Text); 
            _tsbApplyDtlDTO.tsbApplySeq = applyseq + 1;
            _tsbApplyDtlDTO.tsbPlanCode = keyValue["tsbPlanCode"].ToString();
            _tsbApplyDtlDTO.tsbBgtSourceCode = keyValue["codBgtOrigin"].ToString();
            _tsbApplyDtlDTO.tsbAccKind = keyValue["codAccKindName"].ToString();
            _tsbApplyDtlDTO.tsbBgtDepCode = keyValue["codDepartName"].ToString();
            // tsbMemOfLegislative is taken from the EtsbBgtDepCode input.
            _tsbApplyDtlDTO.tsbMemOfLegislative = keyValue["EtsbBgtDepCode"].ToString();
            _tsbApplyDtlDTO.tsbBizCode = keyValue["codBiz"].ToString();
            // 上年度的用途別代碼要改用原值
            if ((CarryOver ?? "0") != "2")
                _tsbApplyDtlDTO.tsbOutlayCode = Request[this.ddloulOutlayCode.ClientID].ToString();


            // 檢查預算檔是否有此筆資料
            short myyear = Convert.ToInt16(Session["default_Year"].ToString());

            // The outlay code comes straight from the posted form, and Render's registration is
            // what lets it through validation; on a "2" record, a new line gets no outlay code.
            // The budget lookup always uses the session year.
            bool hasBudget = shareFunction01.fun03.ChekhavebgtBudget(
                myyear, //傳入本年度年度
                _tsbApplyDtlDTO.tsbPlanCode, //傳入計畫代號
                _tsbApplyDtlDTO.tsbBgtSourceCode, //傳入預算來源
                _tsbApplyDtlDTO.tsbAccKind,  //傳入科目節編號
                _tsbApplyDtlDTO.tsbOutlayCode //傳入用途別代碼
                 );
            // Without a matching budget row, the line is not added and the grid stays unchanged.
            if (!hasBudget)
            {
                JavaScriptExt.Alert("預算檔無此筆資料，請檢查");
                return;
            }

            // The line is added to the ViewState list only; nothing reaches the database until
            // btnSave.
            _tsbApplyDtl.Add(_tsbApplyDtlDTO);

            GridView1.DataSource = _tsbApplyDtl;
            GridView1.DataBind();


            // The header total is the sum of detail amounts with thousands separators; for
            // example, 1200 and 300 give "1,500". When StrFun.atoi reads the formatted text as
            // zero or less, "0" is shown instead.
            txttsbMoney.Text = string.Format("{0:N0}", _tsbApplyDtl.Sum(x => x.tsbMoney));
            if (StrFun.atoi(txttsbMoney.Text)<=0)
                txttsbMoney.Text = "0";
        }

        protected void btnModifyApplyDtl_Click(object sender, EventArgs e)
        {
           
            // 取得Div內控制項目資料值
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            div_Edit.GetControlsValue(keyValue);
            Dictionary<string, string> keyValue2 = new Dictionary<string, string>();
            FormView1.GetControlsValue(keyValue2);



            if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0)
            {
                // The line to change is the one whose sequence equals the number in
                // txtEtsbApplySeq. A number that matches no line shows an alert and changes
                // nothing.
                var p_tsbApplyDtlDTO = _tsbApplyDtl.Where(x => x.tsbApplySeq == StrFun.atoi(txtEtsbApplySeq.Text.Trim())).FirstOrDefault();

                if (p_tsbApplyDtlDTO == null)
                {
                    JavaScriptExt.Alert("尚未選擇要修改的項目");
                    return;
                }

               // 檢查預算檔是否有此筆資料，通過後才寫入此筆明細
               short myyear = Convert.ToInt16(Session["default_Year"].ToString());

               // The budget is checked with the new values before any field changes, so a failed
               // check leaves the line as it was. A "2" record checks, and keeps, its existing
               // outlay code.
               bool hasBudget = shareFunction01.fun03.ChekhavebgtBudget(
                    myyear, //傳入本年度年度
                    keyValue["tsbPlanCode"].ToString(), //傳入計畫代號
                    keyValue["codBgtOrigin"].ToString(), //傳入預算來源
                    keyValue["codAccKindName"].ToString(),  //傳入科目節編號
                    (CarryOver ?? "0") != "2" ? Request[this.ddloulOutlayCode.ClientID].ToString() : p_tsbApplyDtlDTO.tsbOutlayCode //傳入用途別代碼
                     );
               if (!hasBudget)
               {
                   JavaScriptExt.Alert("預算檔無此筆資料，請檢查");
                   return;
               }

                // Fields are updated on the object already in the list, so no reinsert is needed
                // before rebinding.
                if ((CarryOver ?? "0") != "2")
                    p_tsbApplyDtlDTO.tsbOutlayCode = Request[this.ddloulOutlayCode.ClientID].ToString();
                p_tsbApplyDtlDTO.tsbMoney = StrFun.atoi(txtEtsbMoney.Text);
                p_tsbApplyDtlDTO.tsbMoney1 = StrFun.atoi(txtEtsbMoney1.Text);
                p_tsbApplyDtlDTO.tsbPlanCode = keyValue["tsbPlanCode"].ToString();
                p_tsbApplyDtlDTO.tsbBgtSourceCode = keyValue["codBgtOrigin"].ToString(); 
                p_tsbApplyDtlDTO.tsbAccKind = keyValue["codAccKindName"].ToString(); 
                p_tsbApplyDtlDTO.tsbBgtDepCode = keyValue["codDepartName"].ToString(); 
                p_tsbApplyDtlDTO.tsbMemOfLegislative = keyValue["EtsbBgtDepCode"].ToString(); 
                p_tsbApplyDtlDTO.tsbBizCode = keyValue["codBiz"].ToString(); 


                GridView1.DataSource = _tsbApplyDtl;
                GridView1.DataBind();

                // The total is recomputed the same way as after an add.
                TextBox txttsbMoney = FormView1.FindControl("txttsbMoney") as TextBox;
                txttsbMoney.Text = string.Format("{0:N0}", _tsbApplyDtl.Sum(x => x.tsbMoney));
                if (StrFun.atoi(txttsbMoney.Text) <= 0)
                    txttsbMoney.Text = "0";
            }
            else
            {
                // Reached only when the detail list is empty.
                JavaScriptExt.Alert("尚未點選要修改的會簽明細");
                return;
            }
        }

        protected void btnDeleteApplyDtl_Click(object sender, EventArgs e)
        {
            if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0)
            {
                // Removing a line leaves a gap in the sequence, and the remaining lines keep their
                // numbers. With an empty list the click does nothing and shows no alert.
                var p_tsbApplyDtlDTO = _tsbApplyDtl.Where(x => x.tsbApplySeq == StrFun.atoi(txtEtsbApplySeq.Text.Trim())).FirstOrDefault();

                if (p_tsbApplyDtlDTO == null)
                {
                    JavaScriptExt.Alert("尚未選擇要移除的會簽明細");
                    return;
                }

                _tsbApplyDtl.Remove(p_tsbApplyDtlDTO);

                GridView1.DataSource = _tsbApplyDtl;
                GridView1.DataBind();

                TextBox txttsbMoney = FormView1.FindControl("txttsbMoney") as TextBox;
                txttsbMoney.Text = string.Format("{0:N0}", _tsbApplyDtl.Sum(x => x.tsbMoney));
                if (StrFun.atoi(txttsbMoney.Text) <= 0)
                    txttsbMoney.Text = "0";
            }

        }

        #endregion

        /// <summary>
        /// Called while the grid binds, to show "code name"; for example, code 21 named Rent
        /// returns "21 Rent".
        /// </summary>
        public string OutlayFormat(string tsbOutlayCode)
        {
            // An empty code alerts and shows nothing; a null argument throws
            // NullReferenceException at Equals.
            if (tsbOutlayCode.Equals(""))
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }

            // Reuses the table cached by Page_Load, and reloads and re-caches it when ViewState
            // does not hold it.
            _codOutlayCode = this.ViewState["outLayCode"] as List<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO>;

            if (_codOutlayCode == null)
            {
                _codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                ViewState["outLayCode"] = _codOutlayCode;
            }

            // The year choice matches BindControlsData: the session year, or the header's
            // tsbBgtYear for carry-over records.
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);
            if ((CarryOver ?? "0") == "1" || (CarryOver ?? "0") == "2")
            {
                tmpSelectYear =_tsbApply.tsbBgtYear;
            }

            // Matches on both the table year and the code, so the same code gets the name from the
            // chosen year's table.
            var odDesc = _codOutlayCode
                .Where(x => x.codCodeVer == tmpSelectYear && x.oulOutlayCode == tsbOutlayCode).FirstOrDefault();

            return tsbOutlayCode + " " + odDesc.oulOutlayName;
        }
        /// <summary>
        /// Without a dropdown name, the raw value is returned. Otherwise the text of the item with
        /// that value is returned without square brackets, so "[A1] Road" becomes "A1 Road". A
        /// missing dropdown or item throws NullReferenceException.
        /// </summary>
        public string CodeFormat(string tmpValue, string tmpddlName = null)
        {
            if (tmpValue.Equals(""))
            {
                JavaScriptExt.Alert("代碼空值");
                return "";
            }
            else if (string.IsNullOrEmpty(tmpddlName))
            {
                return tmpValue;
            }

            string codeText = "";

            var ddl = form1.FindControl(tmpddlName) as DropDownList;
            codeText = ddl.Items.FindByValue(tmpValue).Text.Replace("]", "").Replace("[", "");

            return codeText;
        }
        /// <summary>
        /// Converts an AD date text to the ROC calendar by splitting on '/' and subtracting 1911
        /// from a four-digit first segment, so a first segment of 1999 becomes 88; the second and
        /// third segments are copied and any further segments are dropped.
        /// </summary>
        public string ConverDate_ADtoROC(object tmpDate)
        {
            string[] computedate = tmpDate.ToString().Split('/');

            // "0001", the year of an unset DateTime, and first segments of any other length give
            // an empty string. Text with fewer than three segments throws
            // IndexOutOfRangeException.
            if (computedate[0].Length == 4 && computedate[0] != "0001")
            {
                computedate[0] = (StrFun.atoi(computedate[0]) - 1911).ToString();
                return computedate[0] + "/" + computedate[1] + "/" + computedate[2];
            }
            else
                return "";
        }


    }
}
