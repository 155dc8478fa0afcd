/*
 * Code-behind for the application search and review page, which pages through tsbApply records.
 * Page_Load builds the PageBar from the query string, binds the search dropdowns on first load,
 * and restores, clears or fills the search dictionary kept in Session. The search buttons replace
 * that dictionary. Page_PreRender runs after those handlers, so a new search is queried, bound to
 * GridView1 and written to the pagination panel in the same request. Page_PreRender then sets
 * which controls can be used. Markup helpers look up department and plan names through ViewState
 * caches and reload them through the services when the cache is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

#region BLL
using tsbApplyT.Interface.Service;
using tsbApplyT.Domain.DTOs;

using codPlanCodeT.Interface.Service;
using codPlanCodeT.Domain.DTOs;

using codDepartNameT.Interface.Service;
using codDepartNameT.Domain.DTOs;
#endregion

using ToolsFun;
using Core.BaseForm;
using Core.Model;
using MyLibrary;

using Unity;

// 專注與審核 //

namespace Apply.Web.FrmApply_Apply
{
    public partial class Default : basePage
    {
        #region Service Injection (使用Unity 控制反轉)

        /// <summary>
        /// Filled by Unity property injection. All data reads on this page go through these three
        /// services.
        /// </summary>
        [Dependency]
        public ItsbApplyService _tsbApplyService { get; set; }

        [Dependency]
        public IcodPlanCodeService _codePlanCodeService { get; set; }

        [Dependency]
        public IcodDepartNameService _codDepartNameService { get; set; }

        #endregion

        #region 網頁變數宣告區

        public tsbApplyDTO Keys
        {
            get { return (ViewState["Keys"] != null) ? (ViewState["Keys"] as tsbApplyDTO) : null; }
            set { ViewState["Keys"] = value; }
        }
        /// <summary>
        /// 新增PlanCode橫向檢核用
        /// </summary>
        public List<codPlanCodeDTO> tmpLS_codPlanCode
        {
            // Kept in ViewState so PlanCodeFormat can resolve names on postbacks without calling
            // the service. It is filled in Page_Load on the first request only.
            set { ViewState["codPlanCodeDTO"] = value; }
            get { return (ViewState["codPlanCodeDTO"] != null) ? (ViewState["codPlanCodeDTO"] as List<codPlanCodeDTO>) : null; }
        }
        

        /// <summary>
        /// Holds the current page of results, set by ReLoad and read by BindGridData and
        /// GridView1_RowDataBound. It is not kept between requests.
        /// </summary>
        private IEnumerable<tsbApplyDTO> _tsbApply = null;
        /// <summary>
        /// Also cached in ViewState["codDepartName"], which DepParNameFormat reads and refills when
        /// it is missing.
        /// </summary>
        public List<codDepartNameDTO> _codDepartName = null;

        /// <summary>
        /// 這頁功能 ： 0 ：申請　1 ：確認　2：審核
        /// </summary>
        public string Mod
        {
            set { ViewState["Mod"] = value; }
            get { return (ViewState["Mod"] != null) ? (ViewState["Mod"] as string) : null; }
        }

        /// <summary>
        /// 年度 1
        /// </summary>
        private int Year
        {
            // Backed by the same "default_Year" session key that ReLoad, BindControlsData and the
            // month list read directly.
            set { Session["default_Year"] = value; }
            get { return DBConver.ToInt(Session["default_Year"]); }
        }
        /// <summary>
        /// 查詢結果
        /// </summary>
        private Dictionary<string, string> SearchValue
        {
            // Held in Session, so the search survives paging links and navigation away from the
            // page. Its keys come from the pnlSearch control names.
            set { Session["SearchValue"] = value; }
            get
            {
                return (Session["SearchValue"] != null) ? (Dictionary<string, string>)Session["SearchValue"] : null;
            }
        }

        // 系統檔 //
        #region ViewModel區
        public Apply.Web.ViewModels.FrmApply_Apply.DefaultPageSettingViewModel PageSetting { get; set; }
        #endregion

        /// <summary>
        /// 分頁使用物件
        /// </summary>
        private PageBar PageBar { get; set; }

        #endregion

        /// <summary>
        /// ReLoad must run first because it sets both _tsbApply for the grid and ItemsCount for the
        /// pagination attributes.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            ReLoad();

            BindGridData();

            BindPagination();

            // 依據 頁面參數 設定 可視 與 不可視的欄位    Start
            Mod = "2";
            // Mod is assigned "2" on the line above, so the review branch is taken on every
            // render.
            if (Mod.Equals("2")) // 進入審核模式
            {                
                ddltsbWorkUnitNo.Enabled = true;
                btnsetPass.Visible = true;
            }
            else
            {
                ddltsbWorkUnitNo.Enabled = false;
                btnsetPass.Visible = false;
                foreach (GridViewRow gvr in GridView1.Rows)
                gvr.SetControlsEnable("chktsbPassFlag", false);
            }
            // 依據 頁面參數 設定 可視 與 不可視的欄位    End

            // 不屬於 BgtYear 單位的案件不可以勾選 Checkbox//
            foreach (GridViewRow gvr in GridView1.Rows)
            {
                Label lbltsbLastApplyWordNum = gvr.FindControl("lbltsbLastApplyWordNum") as Label; // 先行申請文號
                if(lbltsbLastApplyWordNum.Text== "()") lbltsbLastApplyWordNum.Text = "";
                int tsbYear = DBConver.ToInt((gvr.FindControl("lbltsbYear") as Label).Text); // Year
                int tsbBgtYear = DBConver.ToInt((gvr.FindControl("lbltsbBgtYear") as Label).Text); // BgtYear
                // Rows whose Year and BgtYear differ get the pass checkbox disabled regardless of
                // mode. For example, Year 112 with BgtYear 111 is disabled.
                if (!(tsbYear == tsbBgtYear))
                    gvr.SetControlsEnable("chktsbPassFlag", false);
            }
            
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // 取得 ViewModel
            if (PageSetting == null)
            {
                // Settings are looked up by the name of the page's base type. The PageSize from
                // the settings drives every query.
                PageSetting = WebPage.GetPageSettingsByModel<Apply.Web.ViewModels.FrmApply_Apply.DefaultPageSettingViewModel>(GetType().BaseType.Name);
            }
            // 初始化分頁物件
            PageBar = new PageBar()
            {
                PageSize = PageSetting.PageSize,
                PageIndex = QueryString.GetValue("pageIndex", true).GetInt(),
                ItemsCount = 0,
                SelectedIndex = QueryString.GetValue("selectedIndex", true).GetInt()
            };

            // PageBar is rebuilt on every request from the pageIndex and selectedIndex query
            // values. ItemsCount stays 0 until ReLoad sets it.
            if (!IsPostBack)
            {
                BindControlsData();
                // 判斷 如果 Request 帶有  selectedIndex 或 pageIndex 
                // 則該 恢復 SearchValue 陣列所內容
                // 否則 若  SearchValue.Count>0 是表示 從另外一支程式過來  則 pageIndex 從 0 開始
                // 其餘為初始狀況
                if ( Request.Url.Query.IndexOf("selectedIndex") >-1 | Request.Url.Query.IndexOf("WIN") > -1
                    | Request.Url.Query.ToLower().IndexOf("pageindex") > -1)
                {
                    // 從 Session 取得查詢資料
                    SetSearchValue(SearchValue);
                }
                else
                {
                    // Clearing empties the dictionary instance held in Session, so the check at
                    // the end of Page_Load then refills it from the freshly bound controls.
                    if (SearchValue!=null && SearchValue.Count > 0 && PageBar.PageIndex == 0)
                        SearchValue.Clear();
                    else
                        SetSearchValue(SearchValue);
                }
                // Stored in ViewState so DepParNameFormat can reuse the department list on
                // postbacks.
                _codDepartName = _codDepartNameService.SelectAllData().ToList();
                ViewState["codDepartName"] = _codDepartName;

                tmpLS_codPlanCode = _codePlanCodeService.SelectAllData().ToList();
            }
            // Runs on postbacks too, but only when nothing is saved. A page that arrives with no
            // search therefore queries with its default control values.
            if (SearchValue == null || SearchValue.Count==0)
                SearchValue = GetSearchData();
        }

        // 取出資料重整
        public void ReLoad(bool isResetIndex = false)
        {
            // tsbYear is always overwritten with the session year, so the search controls can
            // never select another year. Results are sorted by tsbApplyWordNum descending, and
            // totalRow is the full match count used for paging.
            int totalRow = 0;
            if (SearchValue.ContainsKey("tsbYear")) SearchValue["tsbYear"] = Session["default_Year"].ToString(); else SearchValue.Add("tsbYear", Session["default_Year"].ToString());
            _tsbApply = _tsbApplyService.SelectDataWithSearchByPage(SearchValue, "tsbApplyWordNum DESC",
                                                         PageBar.PageIndex, PageBar.PageSize, out totalRow
                                                         );
            PageBar.ItemsCount = totalRow;
        }

        // 將資料實際綁定data grid view 上    
        public void BindGridData()
        {
            // DataBind raises GridView1_RowDataBound for each row, which builds that row's select
            // link.
            GridView1.DataSource = _tsbApply;
            GridView1.DataBind();
        }

        /// <summary>
        /// [Panel_Pagination] 分頁相關資訊塞入 Attributes 中
        /// </summary>
        private void BindPagination()
        {

            // Writes the paging state as attributes of divPagination so the rendered HTML carries
            // it.
            this.divPagination.Attributes.Add("PageIndex", PageBar.PageIndex.ToString());
            this.divPagination.Attributes.Add("PageSize", PageBar.PageSize.ToString());
            this.divPagination.Attributes.Add("ItemsCount", PageBar.ItemsCount.ToString());
            this.divPagination.Attributes.Add("SelectedIndex", PageBar.SelectedIndex.ToString());
        }

        /// <summary>
        /// gridview RowDataBound
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // 取得[資料列橫項]
            GridViewRow gridViewRow = e.Row;

            // DataItem is null for header and footer rows, but item is used only inside the
            // data-row branch.
            tsbApplyDTO item = gridViewRow.DataItem as tsbApplyDTO;

            // 檢查此列是否 [資料列] 及 [資料列含值]
            if (gridViewRow.RowType == DataControlRowType.DataRow && _tsbApply != null && _tsbApply.Count() > 0)
            {
                // V 表示 被選取
                if ((gridViewRow.RowState & DataControlRowState.Selected) == DataControlRowState.Selected)
                    gridViewRow.SetControlValue("hlkSelect", "V");
                        
                // 選到的該筆資料綁定至detailsview  URL置入Item變數
                string tmpURL = Server.HtmlDecode(Server.UrlDecode(Request.RawUrl));
                // Each row's link is the current URL with selectedIndex set to that row's index
                // and "&WIN=0" removed.
                string tmpURLSelected = "";

                HyperLink linkSelect = gridViewRow.FindControl("hlkSelect") as HyperLink;
                if (linkSelect != null)
                {

                    // 檢查 參數  
                    Regex regex = new Regex("selectedIndex=[^&]*");
                    // For example, "...?pageIndex=2&selectedIndex=5&WIN=0" becomes
                    // "...?pageIndex=2&selectedIndex=3" for row 3.
                    if (regex.IsMatch(tmpURL))
                    {
                        tmpURLSelected = regex.Replace(tmpURL.Replace("&WIN=0", ""), "selectedIndex=" + e.Row.RowIndex);
                    }
                    else
                    {
                        // http://localhost:1938/default.aspx? 之後無任何參數
                        string replaceStr = tmpURL.Replace("&WIN=0", "");

                        // The "?" check uses the URL before "&WIN=0" is removed. A URL with no
                        // query string gets "?selectedIndex=n" appended.
                        string connectCharactor = (tmpURL.IndexOf("?") > -1) ? "&" : "?"; // 檢查 是否有 ?
                        string appendStr = string.Format("selectedIndex={0}", gridViewRow.RowIndex);
                        tmpURLSelected = replaceStr + connectCharactor + appendStr;
                    }
                    // 如果 PageIndex == 0 則要執行 str.replace  "pageIndex=[^&]*"  -> "pageIndex=0" 
                    if (PageBar.PageIndex == 0)
                    {
                        // When the parsed page index is 0, for instance from an empty value, any
                        // pageIndex value in the link is rewritten to "pageIndex=0".
                        Regex regex2 = new Regex("pageIndex=[^&]*");
                        if (regex2.IsMatch(tmpURLSelected)) tmpURLSelected = regex2.Replace(tmpURLSelected, "pageIndex=0");
                    }

                    linkSelect.NavigateUrl = tmpURLSelected;
                }

                // The row matching the selectedIndex from the query string shows "V" as its link
                // text.
                if (PageBar.SelectedIndex == gridViewRow.RowIndex)
                    linkSelect.Text = "V";
                // The tooltip is year and application number joined by an underscore, for example
                // "112_35".
                string tsbApplyNo = item.tsbYear + "_" + item.tsbApplyNo;
                gridViewRow.SetControlToolTip(tsbApplyNo);
            }
        }        

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // After reading the controls, the search is narrowed to the session user's unit,
                // with no pass-flag or mark-date filter. The controls are reset to match the saved
                // search.
                SearchValue = GetSearchData();
                ddltsbWorkUnitNo.SelectedValue = Session["default_UnitNo"].ToString();
                ddltsbPassFlag.SelectedIndex = 0;
                ddltsbMarkDate.SelectedIndex = 0;
                SearchValue["tsbMarkDate"] = "";
                SearchValue["tsbWorkUnitNo"] = Session["default_UnitNo"].ToString();
                SearchValue["tsbPassFlag"] = "";
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // When there is an inner exception, its message is shown instead of the outer one.
                string message = "資料查詢發生錯誤！" + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    message += DBConver.ToErrorMsg(ex.Message);
                }
                else
                    message += DBConver.ToErrorMsg(ex.Message);
                message.Alert();
            }

        }

        protected void btnSearch2_Click(object sender, EventArgs e)
        {
            try
            {

                // Unlike btnSearch, this search uses every control value as entered, including the
                // work unit and pass flag.
                SearchValue = GetSearchData();
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                string message = "資料查詢發生錯誤！" + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    message += DBConver.ToErrorMsg(ex.Message);
                }
                else
                    message += DBConver.ToErrorMsg(ex.Message);
                message.Alert();
            }

        }

        /// <summary>
        /// 取得 Search Controls VALUE
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSearchData()
        {
            Dictionary<string, string> tmpDict = new Dictionary<string, string>();
            Dictionary<string, string> retDict = new Dictionary<string, string>();
            // Each value is passed through CleanInput before being stored.
            pnlSearch.GetControlsValue(tmpDict);

            foreach (var item in tmpDict)
            {
                retDict.Add(item.Key, shareFunction01.fun01.CleanInput(item.Value));
            }

            return retDict;
        }

        /// <summary>
        /// 設定 Search Controls VALUE
        /// </summary>
        /// <param name="Search"></param>
        public void SetSearchValue(Dictionary<string, string> Search)
        {
            if (Search != null)
            {
                foreach (Control ctrl in pnlSearch.Controls)
                {
                    // Drops the first three characters of the ClientID and matches the first
                    // search key that contains the rest. For example, "txttsbApplyWordNum" gives
                    // "tsbApplyWordNum". When no key matches, the default pair is used and the
                    // control receives a null value.
                    string ControlName = ctrl.ClientID.Substring(3);
                    KeyValuePair<string, string> searchItem = (from x in Search where x.Key.Contains(ControlName) select x).FirstOrDefault();

                    if (ctrl is TextBox)
                        (ctrl as TextBox).Text = searchItem.Value;
                    if (ctrl is DropDownList)
                        (ctrl as DropDownList).SelectedValue = searchItem.Value;
                }
            }
        }

        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            // Only these three controls are cleared. The saved SearchValue is unchanged until a
            // search button is clicked.
            txttsbApplyWordNum.Text = "";
            txttsbTrustSubsidyName.Text = "";
            ddltsbPlanCode.SelectedValue = "";
        }

        private void BindControlsData()
        {
            // 這裡有點難用 widget ，會造成 ddl 計畫碼 更改後, 法定預算科目 ddl 無法連動
            this.ddltsbPlanCode.Items.Clear();
            ddltsbPlanCode.Enabled = true;
            int? tmpSelectYear = ToolsFun.StrFun.atoi(Session["default_Year"]);
            // Only plan codes whose codCodeVer equals the session year are listed.
            var tmpcodplanCode = _codePlanCodeService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear);

            this.ddltsbPlanCode.Items.Add(new ListItem(".....", ""));
            foreach (codPlanCodeDTO item in tmpcodplanCode)
            {
                // The DTO's own plnPlanName is changed to "[code] name".
                item.plnPlanName = "[" + item.plnPlanCode + "] " + item.plnPlanName;
                ListItem tmpListItem = new ListItem(item.plnPlanName, item.plnPlanCode);
                // Entries whose plnLevelEnd is not 99 get the value "0" instead of their code.
                // End-level entries at level 2 are indented with one full-width space.
                if (item.plnLevelEnd != 99) tmpListItem.Value = "0";
                else if (item.plnLevel == 2) tmpListItem.Text = "　"+tmpListItem.Text;
                this.ddltsbPlanCode.Items.Add(tmpListItem);
            }

            this.ddltsbWorkUnitNo.Items.Clear();
            ddltsbWorkUnitNo.Enabled = true;
            var tmpcodDepartName = _codDepartNameService.SelectAllData();
            this.ddltsbWorkUnitNo.Items.Add(new ListItem(".....", ""));
            foreach (codDepartNameDTO item in tmpcodDepartName)
            {
                item.dptName = "[" + item.dptCode + "] " + item.dptName;
                ListItem tmpListItem = new ListItem(item.dptName, item.dptCode);
                this.ddltsbWorkUnitNo.Items.Add(tmpListItem);
            }
            // Defaults the unit filter to the session user's unit.
            ddltsbWorkUnitNo.SelectedValue = Session["default_UnitNo"].ToString();

            ddltsbMarkDate.Items.Clear();
            ddltsbMarkDate.Enabled = true;
            Dictionary<string, string> tmpMonthDict = new Dictionary<string, string>();
            tmpMonthDict.Add("", ".....");
            for (int i = 1; i < 13; i++)
            {
                // Each key is the session year plus 1911, a slash and a two-digit month, and the
                // text is the month number followed by 月. For i = 3, the key ends in "/03" and the
                // text is "3月".
                tmpMonthDict.Add((Session["default_Year"].atoi() + 1911) + "/" + i.ToString().PadLeft(2, '0'), i + "月");
            }
            ddltsbMarkDate.BindListControlByDictData(tmpMonthDict);

        }

        /// <summary>
        /// 設定 Control 值
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        /// <param name="dataSource"></param>
        public void SetDropDownValue(string objName, string text, string value,
          IEnumerable<object> dataSource)
        {
            // Does nothing when no DropDownList with that name exists inside pnlSearch.
            DropDownList dropDownList = pnlSearch.FindControl(objName) as DropDownList;
            if (dropDownList != null)
            {
                dropDownList.DataSource = dataSource;
                dropDownList.DataValueField = value;
                dropDownList.DataTextField = text;
                dropDownList.DataBind();
            }
        }

        /// <summary>
        /// 單位代號換單位名稱
        /// </summary>
        /// <param name="tsbWorkUnitNo"></param>
        /// <returns></returns>
        public string DepParNameFormat(string tsbWorkUnitNo)
        {
            // Returns the code itself when no department matches, and an empty string for an empty
            // code.
            if (tsbWorkUnitNo.Equals("")) return "";
            _codDepartName = (ViewState["codDepartName"]) as List<codDepartNameDTO>;
            if (_codDepartName == null)
            {
                _codDepartName = _codDepartNameService.SelectAllData().ToList();
                ViewState["codDepartName"] = _codDepartName;
            }
            var item = from x in _codDepartName
                       where x.dptCode == tsbWorkUnitNo
                       select x;
            return item.FirstOrDefault()?.dptName ?? tsbWorkUnitNo;
        }

        /// <summary>
        /// 計畫碼帶計畫名稱
        /// </summary>
        /// <param name="tsbPlanCode"></param>
        /// <param name="BgtYear"></param>
        /// <returns></returns>
        public string PlanCodeFormat(string tsbPlanCode,string BgtYear)
        {
            // Matches on both the plan code and codCodeVer equal to BgtYear, so the same code
            // listed under another year is not used. For example, ("A1", "111") gives "[A1] name"
            // if it is found for 111, and "A1" if not.
            int tmpBgtYear = ToolsFun.StrFun.atoi(BgtYear);
            if (tsbPlanCode.Equals("")) return "";
            if (tmpLS_codPlanCode == null)
            {
                tmpLS_codPlanCode = _codePlanCodeService.SelectAllData().ToList();
            }

            var codPlanCode = from x in tmpLS_codPlanCode
                               where x.plnPlanCode == tsbPlanCode
                                   & x.codCodeVer== tmpBgtYear
                               select x;
            codPlanCodeDTO tmpcodPlanCode = codPlanCode.FirstOrDefault();

            if (tmpcodPlanCode==null) return tsbPlanCode;
            else return "[" + tsbPlanCode + "] " + tmpcodPlanCode.plnPlanName;
        }
    }
}
