/*
 * Calls the services and helper classes directly, with no web site. Each test runs on a new
 * database file built from the site's schema.sql. Apply writes an application and its numbered
 * lines through the two services. The tests then check search and paging, the next word and system
 * numbers, the budget checks, line replacement and transaction scopes against those rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using Core;
using tsbApplyDtlT.Domain.DTOs;
using tsbApplyT.Domain.DTOs;
using Xunit;

namespace Apply.Web.Tests
{
    /// <summary>The rules the pages rest on, through the real classes, each test on a scratch database of its own.</summary>
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// A GUID in the file name gives each test instance a database file of its own.
        /// </summary>
        private readonly string db = Path.Combine(Path.GetTempPath(), "apply-rules-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly tsbApplyT.Interface.Service.tsbApplyService applies = new tsbApplyT.Interface.Service.tsbApplyService();
        private readonly tsbApplyDtlT.Interface.Service.tsbApplyDtlService lines = new tsbApplyDtlT.Interface.Service.tsbApplyDtlService();

        public RuleTests()
        {
            // The variable is set to the new file before the schema script runs, and that script
            // is run without naming a database here.
            Environment.SetEnvironmentVariable("APPLY_DB", db);
            SqlHelper.Execute(File.ReadAllText(Path.Combine(SiteFixture.Root, "src", "App_Data", "schema.sql")));
        }

        public void Dispose()
        {
            // Removes this test's file once the test ends.
            File.Delete(db);
        }

        /// <summary>
        /// The word number is the year followed by the number padded to five digits, so number 7
        /// gives 11500007. The mark date is the 10th of the given month of 2026. Lines get
        /// sequences 1, 2 and on, in the order of the amounts.
        /// </summary>
        private void Apply(int no, string unit, string month, string name, params int[] amounts)
        {
            applies.NewData(new List<tsbApplyDTO> { new tsbApplyDTO { tsbYear = 115, tsbApplyNo = no, tsbApplyWordNum = "115" + no.ToString("00000"),
                tsbWorkUnitNo = unit, tsbMarkDate = DateTime.Parse("2026/" + month + "/10"), tsbTrustSubsidyName = name, tsbPassFlag = "0", tsbBgtYear = 115 } });
            lines.NewData(amounts.Select((money, i) => Line(no, i + 1, money)).ToList());
        }

        private static tsbApplyDtlDTO Line(int no, int seq, int money)
        {
            return new tsbApplyDtlDTO { tsbYear = 115, tsbApplyNo = no, tsbApplySeq = seq, tsbBgtYear = 115, tsbPlanCode = "A01",
                tsbBgtSourceCode = "1", tsbAccKind = "1", tsbOutlayCode = "041001", tsbMoney = money };
        }

        private List<int> Search(Dictionary<string, string> search, int pageIndex, int pageSize, out int total)
        {
            // Ordered by word number descending, so higher numbers come first; only the
            // application numbers are kept.
            return applies.SelectDataWithSearchByPage(search, "tsbApplyWordNum DESC", pageIndex, pageSize, out total).Select(x => x.tsbApplyNo).ToList();
        }

        [Fact]
        public void SearchFiltersAndPages()
        {
            Apply(1, "0100", "03", "補助縣市活動", 100);
            Apply(2, "0100", "04", "研討會", 100);
            Apply(3, "0200", "03", "縣市補助", 100);
            int total;
            // Year 115 with an empty unit returns all three, highest word number first.
            Assert.Equal(new[] { 3, 2, 1 }, Search(new Dictionary<string, string> { { "tsbYear", "115" }, { "tsbWorkUnitNo", "" } }, 0, 10, out total));
            Assert.Equal(new[] { 2, 1 }, Search(new Dictionary<string, string> { { "tsbWorkUnitNo", "0100" } }, 0, 10, out total));
            // A date of 2026/03 matches by month, and numbers 1 and 3 were marked in March.
            Assert.Equal(new[] { 3, 1 }, Search(new Dictionary<string, string> { { "tsbMarkDate", "2026/03" } }, 0, 10, out total));
            // The name filter matches anywhere in the name: 縣市 occurs in both 補助縣市活動 and 縣市補助.
            Assert.Equal(new[] { 3, 1 }, Search(new Dictionary<string, string> { { "tsbTrustSubsidyName", "縣市" } }, 0, 10, out total));
            // 0001 matches as part of 11500001 only, and plan A01 is on every line, so only number
            // 1 is left.
            Assert.Equal(new[] { 1 }, Search(new Dictionary<string, string> { { "tsbApplyWordNum", "0001" }, { "tsbPlanCode", "A01" } }, 0, 10, out total));
            Assert.Empty(Search(new Dictionary<string, string> { { "tsbPassFlag", "1" } }, 0, 10, out total));
            // Page 1 with a size of 2 skips 3 and 2 and leaves 1, while total still counts all
            // three.
            Assert.Equal(new[] { 1 }, Search(new Dictionary<string, string>(), 1, 2, out total));
            Assert.Equal(3, total);
        }

        [Fact]
        public void NextWordNumberAndSystemNumberFollowActMain()
        {
            Assert.Equal("1", shareFunction01.fun07.getWordNum(115, "actMain", "acmYear", "acmWordNum"));
            Apply(1, "0100", "03", "a", 100);
            Apply(7, "0100", "03", "b", 100);
            // Numbers 1 and 7 make the next one 8, not 3, so it follows the highest number and not
            // the count.
            Assert.Equal("8", shareFunction01.fun07.getWordNum(115, "actMain", "acmYear", "acmWordNum"));
            Assert.Equal(8, shareFunction01.fun07.getSystemNo(115, null, "actMain", "acmYear", "acmNO"));
            // Year 116 has no rows, so its numbering starts again at 1.
            Assert.Equal(1, shareFunction01.fun07.getSystemNo(116, null, "actMain", "acmYear", "acmNO"));
        }

        [Fact]
        public void WordNumberHeldTwiceIsRefused()
        {
            Apply(1, "0100", "03", "a", 100);
            // The check holds while one application holds 11500001 and fails once a second one
            // holds the same number.
            Assert.True(new tsbApplyT.Biz.tsbApplyTBase01().checkWordNum(115, "11500001"));
            applies.NewData(new List<tsbApplyDTO> { new tsbApplyDTO { tsbYear = 115, tsbApplyNo = 2, tsbApplyWordNum = "11500001" } });
            Assert.False(new tsbApplyT.Biz.tsbApplyTBase01().checkWordNum(115, "11500001"));
        }

        [Fact]
        public void BudgetRowMustExist()
        {
            // Only the exact combination of year, plan, source, kind and outlay is found: changing
            // just the plan, or just the year, fails.
            Assert.True(shareFunction01.fun03.ChekhavebgtBudget(115, "A01", "1", "1", "041001"));
            Assert.False(shareFunction01.fun03.ChekhavebgtBudget(115, "A02", "1", "1", "041001"));
            Assert.False(shareFunction01.fun03.ChekhavebgtBudget(114, "A01", "1", "1", "041001"));
        }

        [Fact]
        public void BudgetCheckCountsEveryApplicationOnTheRow()
        {
            Apply(1, "0100", "03", "a", 200000, 100000);  // A01/041001 budget 300000
            // Lines of 200000 and 100000 use the whole 300000 budget, and an empty answer means
            // passing. One more unit on application 2 overspends the row, and the check names
            // 041001 whether it starts from application 1 or 2.
            Assert.Equal("", shareFunction01.fun05.ChekALL(115, 1));
            Apply(2, "0100", "03", "b", 1);
            Assert.Contains("041001", shareFunction01.fun05.ChekALL(115, 2));
            Assert.Contains("041001", shareFunction01.fun05.ChekALL(115, 1));
        }

        [Fact]
        public void EditData2ReplacesTheApplicationsLines()
        {
            Apply(1, "0100", "03", "a", 100, 200);
            Apply(2, "0100", "03", "b", 300);
            lines.EditData2(new List<tsbApplyDtlDTO> { Line(1, 3, 500) }, 115, 1);
            var kept = tsbApplyDtlT.DAT.tsbApplyDtlT02.ToList<tsbApplyDtlDTO>(new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(115, 1)).ToList();
            Assert.Equal(new[] { 3 }, kept.Select(x => x.tsbApplySeq));
            Assert.Equal(500, kept[0].tsbMoney);
            Assert.Single(new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(115, 2).Rows.Cast<object>());
        }

        [Fact]
        public void ScopeLeftUncompletedLeavesNoRows()
        {
            // This scope is disposed without Complete, so both the application and its line are
            // gone afterwards. The second scope completes and keeps its rows.
            using (new TransactionScope())
            {
                Apply(1, "0100", "03", "a", 100);
                Assert.Single(applies.SelectDataByKeys(115, 1));
            }
            Assert.Empty(applies.SelectDataByKeys(115, 1));
            Assert.Equal(0, new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(115, 1).Rows.Count);
            using (var scope = new TransactionScope())
            {
                Apply(1, "0100", "03", "a", 100);
                scope.Complete();
            }
            Assert.Single(applies.SelectDataByKeys(115, 1));
        }
    }
}
