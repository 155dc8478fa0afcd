/*
 * Drives the list page, the review handler and the application page over HTTP as one browser
 * session per test. Helpers enter applications on Modify.aspx, search the list with btnSearch2 and
 * read row keys of the form 115_n out of the answer. Later steps then use those keys to open,
 * review or delete the same rows. All tests in the site collection share one running site and one
 * database. For that reason each test uses application names of its own and finds its rows by
 * name, never by counting the whole table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

namespace Apply.Web.Tests
{
    /// <summary>The jobs of the list page, the review handler and the application page, posted as a browser posts them.</summary>
    [Collection("site")]
    public class PageTests
    {
        private readonly SiteFixture site;
        /// <summary>
        /// Made once per test instance, so its cookie container carries one session across every
        /// Get and PostBack that test makes.
        /// </summary>
        private readonly HttpClient browser;

        public PageTests(SiteFixture site)
        {
            this.site = site;
            browser = site.NewClient();
        }

        /// <summary>
        /// Keys are the names of the detail inputs: plan, budget source, account kind, outlay code
        /// and money. Posting this with btnAddApplyDtl or btnModifyApplyDtl fills those inputs
        /// before the click.
        /// </summary>
        private static Dictionary<string, string> Line(string plan, string source, string accKind, string outlay, string money)
        {
            return new Dictionary<string, string> { { "ddltsbPlanCode", plan }, { "ddlcodBgtOrigin", source }, { "ddlcodAccKindName", accKind },
                { "ddloulOutlayCode", outlay }, { "txtEtsbMoney", money } };
        }

        /// <summary>Enters an application with its lines on Modify.aspx?formStatus=Add and saves it; returns the page the save answers.</summary>
        private string Add(string name, params Dictionary<string, string>[] lines)
        {
            // Each post-back starts from the page the previous one answered, so the lines entered
            // so far travel on into the final btnSave post that adds the name.
            string html = site.Get(browser, "Modify.aspx?formStatus=Add");
            foreach (var line in lines) html = site.PostBack(browser, html, "btnAddApplyDtl", line);
            return site.PostBack(browser, html, "btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", name } });
        }

        private string AddA01(string name, string money = "1000")
        {
            // Plan A01, source 1, kind 1 and outlay 041001 is a combination the budget-row check
            // accepts for year 115, so this line always passes that check.
            return Add(name, Line("A01", "1", "1", "041001", money));
        }

        /// <summary>The list searched by 用途說明 with every filter (btnSearch2), optionally by pass flag.</summary>
        private string List(string name, string passFlag = "")
        {
            // The list is loaded fresh before each search, so every other filter is posted with
            // the default the page shows.
            return site.PostBack(browser, site.Get(browser, "Default.aspx?MenuID=1"), "btnSearch2",
                new Dictionary<string, string> { { "txttsbTrustSubsidyName", name }, { "ddltsbPassFlag", passFlag } });
        }

        private static List<string> Keys(string list)
        {
            // Each row's title holds year and number joined by an underscore. The pattern fixes
            // the year at 115, so rows of other years are not counted.
            return Regex.Matches(list, "<tr title=\"(115_\\d+)\"").Cast<Match>().Select(x => x.Groups[1].Value).ToList();
        }

        /// <summary>The query string part that opens the one application of this name.</summary>
        private string KeysQuery(string name)
        {
            // Single throws unless exactly one row matches. Name search matches any part of a
            // name, so no other test may use a name that contains this one. Example: key 115_12
            // gives 12, and the query becomes &Keys={"tsbYear":115,"tsbApplyNo":12}.
            int no = int.Parse(Keys(List(name)).Single().Split('_')[1]);
            return "&Keys=" + JsonConvert.SerializeObject(new { tsbYear = 115, tsbApplyNo = no });
        }

        private string SetPass(params object[] entries)
        {
            // All entries go as one JSON array in the Array field, each giving Year, ApplyNo and
            // IsCheck as strings.
            return site.Post(browser, "AJAXsetPass.ashx", new Dictionary<string, string> { { "Array", JsonConvert.SerializeObject(entries) } });
        }

        [Fact]
        public void ListFiltersByNameAndKeepsTheFilterOnTheNextPage()
        {
            // Eleven matching applications against a page of 10 leave exactly one for the second
            // page. The one extra name shows the name filter is applied.
            for (int i = 0; i < 11; i++) AddA01("分頁案");
            AddA01("別的案");
            string first = List("分頁案");
            Assert.Equal(10, Keys(first).Count);
            Assert.Contains("ItemsCount=\"11\"", first);
            // The second page is requested by query string alone, with no search posted. Finding
            // just one row there, and not one from the first page, shows the name filter was kept
            // from the earlier search.
            string second = site.Get(browser, "Default.aspx?MenuID=1&pageIndex=1&selectedIndex=12");
            Assert.Single(Keys(second));
            Assert.DoesNotContain(Keys(second).Single(), Keys(first));
            Assert.Contains("selectedIndex=0\"", second);
            // 單位代碼不在單位檔者，列出代碼
            Core.SqlHelper.Scalar("Data Source=" + site.db, "UPDATE tsbApply SET tsbWorkUnitNo = '9999' WHERE tsbTrustSubsidyName = '別的案'");
            // The update above writes straight to the site's database file. An empty unit here
            // searches every unit, so the row now under unit 9999 is still listed and its code is
            // shown.
            string otherUnit = site.PostBack(browser, site.Get(browser, "Default.aspx?MenuID=1"), "btnSearch2",
                new Dictionary<string, string> { { "txttsbTrustSubsidyName", "別的案" }, { "ddltsbWorkUnitNo", "" } });
            Assert.Contains(">9999<", otherUnit);
        }

        [Fact]
        public void ReviewFlagsEveryPostedApplicationAndListShowsThemTicked()
        {
            AddA01("審核案");
            AddA01("審核案");
            var keys = Keys(List("審核案"));
            // Every row found is flagged in one post, each entry with IsCheck true.
            string answer = SetPass(keys.Select(k => new { Year = "115", ApplyNo = k.Split('_')[1], IsCheck = "true" }).ToArray());
            Assert.Equal("{\"success\":true,\"msg\":\"審核修改完成\"}", answer);
            // Filtering by pass flag 1 must return the same keys in the same order, each with its
            // box ticked.
            string passed = List("審核案", "1");
            Assert.Equal(keys, Keys(passed));
            Assert.Equal(2, Regex.Matches(passed, "checked=\"checked\"").Count);
        }

        [Fact]
        public void ReviewPostWithABadEntryChangesNoFlag()
        {
            AddA01("退回案");
            string no = Keys(List("退回案")).Single().Split('_')[1];
            SetPass(new { Year = "115", ApplyNo = no, IsCheck = "true" });
            // The first SetPass set the flag. This post would clear it with its first entry, but
            // the second entry has no IsCheck. The post fails as a whole and the application still
            // lists under pass flag 1.
            string answer = SetPass(new { Year = "115", ApplyNo = no, IsCheck = "false" }, new { Year = "115", ApplyNo = no });
            Assert.Contains("\"success\":false", answer);
            Assert.Single(Keys(List("退回案", "1")));
        }

        [Fact]
        public void AddSavesTheApplicationWithItsLines()
        {
            // Two lines of 1000 and 500 on plan A01, so the list row shows their total, 1,500, and
            // the plan with its name.
            string saved = Add("新增案", Line("A01", "1", "1", "041001", "1000"), Line("A01", "1", "1", "025101", "500"));
            Assert.Contains("資料更新成功", saved);
            string list = List("新增案");
            Assert.Single(Keys(list));
            Assert.Contains("1,500", list);
            Assert.Contains("[A01] 行政管理", list);
        }

        [Fact]
        public void SaveIsRefusedWithoutNameLinesOrAmount()
        {
            string html = site.Get(browser, "Modify.aspx?formStatus=Add");
            // Each refusal starts from the same blank page, so each is checked alone. The cases
            // are no name, a name but no line, a line whose A02 plan has no budget row, and a line
            // of amount 0.
            Assert.Contains("用途說明為必填欄位!", site.PostBack(browser, html, "btnSave"));
            Assert.Contains("尚未新增一筆明細資料", site.PostBack(browser, html, "btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "空案" } }));
            Assert.Contains("預算檔無此筆資料", site.PostBack(browser, html, "btnAddApplyDtl", Line("A02", "1", "1", "041001", "5")));
            Assert.Contains("本年度金額不得為0", Add("空案", Line("A01", "1", "1", "041001", "0")));
            // None of the refused saves left a row behind.
            Assert.Empty(Keys(List("空案")));
        }

        [Fact]
        public void OverspentSaveIsUndone()
        {
            // A single line of 150000 on B01/2/2/041502 overspends. The save answers with the
            // overspend result, yet no application of this name is listed afterwards.
            string saved = Add("超支案", Line("B01", "2", "2", "041502", "150000"));
            Assert.Contains("檢查結果:已超支", saved);
            Assert.Empty(Keys(List("超支案")));
        }

        [Fact]
        public void EditSavesChangedFieldsAndLines()
        {
            Add("修改前", Line("A01", "1", "1", "041001", "1000"), Line("A01", "1", "1", "025101", "500"));
            string key = Keys(List("修改前")).Single();
            string html = site.Get(browser, "Modify.aspx?formStatus=Edit" + KeysQuery("修改前"));
            Assert.Contains("會簽資料修改作業", html);
            html = site.PostBack(browser, html, "btnModifyApplyDtl", new Dictionary<string, string>(Line("A01", "1", "1", "025101", "700")) { { "txtEtsbApplySeq", "2" } });
            html = site.PostBack(browser, html, "btnDeleteApplyDtl", new Dictionary<string, string> { { "txtEtsbApplySeq", "1" } });
            html = site.PostBack(browser, html, "btnModifyApplyDtl", new Dictionary<string, string>(Line("A02", "1", "1", "025101", "900")) { { "txtEtsbApplySeq", "2" } });
            Assert.Contains("預算檔無此筆資料", html);
            Assert.Contains("資料更新成功", site.PostBack(browser, html, "btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "修改後" } }));
            string list = List("修改後");
            // After renaming, the list has the same single key, so the save updated the
            // application instead of adding one.
            Assert.Equal(new[] { key }, Keys(list));
            Assert.Contains(">700<", list);
            // 上年度結轉案移除最後一筆明細
            Core.SqlHelper.Scalar("Data Source=" + site.db, "UPDATE tsbApply SET IsTransfer = '2' WHERE tsbTrustSubsidyName = '修改後'");
            html = site.Get(browser, "Modify.aspx?formStatus=Edit" + KeysQuery("修改後"));
            Assert.Contains(">700<", html);
            // With IsTransfer set to 2, deleting the one remaining line still answers with the
            // edit page.
            Assert.Contains("會簽資料修改作業", site.PostBack(browser, html, "btnDeleteApplyDtl", new Dictionary<string, string> { { "txtEtsbApplySeq", "2" } }));
        }

        [Fact]
        public void ViewShowsEverythingAndAllowsNoChange()
        {
            AddA01("檢視案", "2500");
            string html = site.Get(browser, "Modify.aspx?formStatus=View" + KeysQuery("檢視案"));
            Assert.Contains("會簽資料檢視作業", html);
            Assert.Contains("value=\"檢視案\"", html);
            // The inputs are rendered disabled, so neither a browser nor PostBack would send them.
            Assert.Contains("name=\"FormView1$txttsbTrustSubsidyName\" disabled=\"disabled\"", html);
            Assert.Contains("041001 補助縣市", html);
            Assert.DoesNotContain("name=\"btnSave\"", html);
            Assert.DoesNotContain("name=\"btnAddApplyDtl\"", html);
            Assert.DoesNotContain("name=\"btnDelete\"", html);
        }

        [Fact]
        public void DeleteRemovesTheApplication()
        {
            AddA01("刪除案");
            // The View page alone offers no btnDelete; adding formStatus1=Delete opens the delete
            // page, whose button removes the application.
            string html = site.Get(browser, "Modify.aspx?formStatus=View&formStatus1=Delete" + KeysQuery("刪除案"));
            Assert.Contains("會簽資料刪除作業", html);
            Assert.Contains("刪除成功", site.PostBack(browser, html, "btnDelete"));
            Assert.Empty(Keys(List("刪除案")));
        }
    }
}
