/*
 * Posts a kind and year 115 to the outlay-code handler and checks the item texts it returns, in
 * order. Each text is indented by one full-width space per level below a two-digit code: 04 has
 * none, 0410 has one and 041001 has two.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Apply.Web.Tests
{
    [Collection("site")]
    public class HandlerTests
    {
        private readonly SiteFixture site;

        public HandlerTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Keeps the IText of each element of the codOutlayCodeItem array, in the order the handler
        /// sent them.
        /// </summary>
        private List<string> Outlays(string kind)
        {
            string json = site.Post(site.NewClient(), "AJAXoulApply.ashx", new Dictionary<string, string> { { "q", kind }, { "tsbYear", "115" } });
            return JObject.Parse(json)["codOutlayCodeItem"].Select(x => (string)x["IText"]).ToList();
        }

        [Fact]
        public void OutlayCodesOfAKindUnder04And0251IndentedByLevel()
        {
            Assert.Equal(new[] { "　0251 委辦費", "　　025101 委託研究", "04 獎補助費", "　0410 對地方政府之補助", "　　041001 補助縣市" }, Outlays("1"));
            Assert.Equal(new[] { "　　025102 委託調查", "　0415 對民間之捐助", "　　041501 對團體捐助" }, Outlays("2"));
            // An empty kind answers with an empty body rather than JSON, so this answer is
            // compared as text and not parsed.
            Assert.Equal("", site.Post(site.NewClient(), "AJAXoulApply.ashx", new Dictionary<string, string> { { "q", "" }, { "tsbYear", "115" } }));
        }
    }
}
