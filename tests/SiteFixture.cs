/*
 * Starts the web site as a child process through start.sh, with PORT and APPLY_DB set, and waits
 * until it answers. It then gives tests helpers that get and post pages over HTTP, failing on any
 * status but 200. PostBack rebuilds the form a browser would send from the HTML of the last
 * answer, so tests chain pages by passing each answer into the next post. Every test class in the
 * site collection shares this one fixture, and so one process and one database file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Apply.Web.Tests
{
    /// <summary>Starts the site with start.sh on a port and a database of its own, and stops what it started.</summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// Walks up from the test output folder to the first folder holding start.sh. Both the site
        /// and RuleTests' schema path are taken from this folder.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The port in this address must match the PORT given to start.sh below.
        /// </summary>
        public readonly string BaseUrl = "http://127.0.0.1:8190/FrmApply_Apply/";
        public readonly string db = Path.Combine(Path.GetTempPath(), "apply-site-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly Process site;

        public SiteFixture()
        {
            var start = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = "8190";
            start.EnvironmentVariables["APPLY_DB"] = db;
            site = Process.Start(start);
            // Polls once a second, up to 120 tries. A refused connection surfaces as
            // AggregateException from Result and is tried again; any other status also just waits.
            for (int i = 0; i < 120; i++)
            {
                try { if (NewClient().GetAsync(BaseUrl + "AJAXoulApply.ashx").Result.StatusCode == HttpStatusCode.OK) return; }
                catch (AggregateException) { }
                Thread.Sleep(1000);
            }
            throw new Exception("the site did not start");
        }

        public void Dispose()
        {
            // Sends TERM through kill and waits for that command. It then allows the site up to 20
            // seconds to exit before its database file is deleted.
            Process.Start("kill", "-TERM " + site.Id).WaitForExit();
            site.WaitForExit(20000);
            File.Delete(db);
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "start.sh"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>A browser of its own: its own session, hence its own signed-in user.</summary>
        public HttpClient NewClient()
        {
            // A new cookie container per client keeps sessions apart; each request may take up to
            // three minutes.
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
        }

        public static string Text(HttpResponseMessage response)
        {
            // Any status other than 200 fails the calling test here, before the body is read.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public string Get(HttpClient client, string page)
        {
            return Text(client.GetAsync(BaseUrl + page).Result);
        }

        public string Post(HttpClient client, string page, Dictionary<string, string> fields)
        {
            return Text(client.PostAsync(BaseUrl + page, new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>Posts the page back as a browser does: every enabled field as it stands, the button, and the changes.</summary>
        public string PostBack(HttpClient client, string html, string button, Dictionary<string, string> changes = null)
        {
            // Fields are gathered the way a browser would. Inputs with no name, submit buttons,
            // disabled inputs and unticked checkboxes are skipped. A ticked box with no value
            // sends on.
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input [^>]*>"))
            {
                string name = Attr(input.Value, "name"), type = Attr(input.Value, "type");
                if (name == null || type == "submit" || input.Value.Contains("disabled=") || (type == "checkbox" && !input.Value.Contains("checked="))) continue;
                fields[name] = Attr(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // Each select sends its option marked selected, or its first option when none is
            // marked.
            foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option [^>]*>").Cast<Match>().Select(x => x.Value).ToList();
                var chosen = options.FirstOrDefault(x => x.Contains("selected=")) ?? options.FirstOrDefault();
                if (chosen != null) fields[select.Groups[1].Value] = Attr(chosen, "value");
            }
            // Only the clicked button is sent, since submit inputs were skipped above.
            fields[button] = "button";
            // The changes are applied last, so they override anything the page held.
            foreach (var change in changes ?? new Dictionary<string, string>()) fields[change.Key] = change.Value;
            // The form's action is HTML-decoded, since the page escapes & in its query string, and
            // is then posted relative to BaseUrl.
            string action = WebUtility.HtmlDecode(Regex.Match(html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Post(client, action, fields);
        }

        private static string Attr(string tag, string name)
        {
            // Matches only an attribute written in double quotes with a space before its name, and
            // returns the value HTML-decoded, or null when absent.
            var match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }
    }

    /// <summary>
    /// Test classes marked Collection("site") share one SiteFixture and do not run in parallel with
    /// one another.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
