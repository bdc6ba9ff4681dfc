/*
 * Runs the whole site as a child process for the tests and gives them direct database access and
 * an HTTP client. Site starts start.sh through bash on its own ports, passing a fresh temp data
 * folder as WELRIRIX_DATA. It waits until Task.axd answers and, on dispose, stops the server and
 * deletes the folder. Browser keeps cookies so the session lasts across requests, and resends the
 * page's hidden fields on each Post.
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
using System.Web;
using Mono.Data.Sqlite;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>The site as start.sh serves it, on ports and a database folder of the test run's own.</summary>
    public sealed class Site : IDisposable
    {
        public const string Base = "http://127.0.0.1:18080/";
        /// <summary>
        /// A GUID names the folder, so each run starts with an empty data folder of its own.
        /// </summary>
        private readonly string m_sData = Path.Combine(Path.GetTempPath(), "welririx-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_Server;

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Directory.CreateDirectory(m_sData);
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = "18080";
            start.EnvironmentVariables["FCGI_PORT"] = "19000";
            start.EnvironmentVariables["WELRIRIX_DATA"] = m_sData;
            start.EnvironmentVariables["SKIP_BUILD"] = "1";
            m_Server = Process.Start(start);
            // Polls once a second, up to 120 times; if the site never answers, the constructor
            // still returns and the tests' own requests fail.
            for (int i = 0; i < 120 && !IsUp(); i++)
                Thread.Sleep(1000);
        }

        private static bool IsUp()
        {
            // Any exception counts as not up, whether a refused connection or Send's failed
            // assertion on an error status.
            try { return new Browser().Get("Task.axd") != null; }
            catch (Exception) { return false; }
        }

        public void Execute(string p_sSql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(m_sData, "Billing.db")))
            {
                connection.Open();
                new SqliteCommand(p_sSql, connection).ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Sends TERM to the bash process, waits up to 20 seconds for it to end, then deletes
            // the data folder and everything in it.
            Process.Start("kill", "-TERM " + m_Server.Id).WaitForExit();
            m_Server.WaitForExit(20000);
            Directory.Delete(m_sData, true);
        }
    }

    /// <summary>
    /// Every test class marked with the Site collection shares this one Site, and xUnit runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>Keeps the session cookie and posts back the page's hidden fields with the ones given.</summary>
    public sealed class Browser
    {
        private readonly HttpClient m_Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Url { get; private set; }
        public string Html { get; private set; }

        public Browser Get(string p_sPath)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Site.Base + p_sPath));
        }

        /// <summary>p_Fields: name, value, name, value...</summary>
        public Browser Post(params string[] p_Fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < p_Fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(p_Fields[i], p_Fields[i + 1]));
            // Hidden fields such as view state are found only with their attributes in this order.
            // A field already given wins over the page's, and values are HTML-decoded before the
            // form encodes them again. Names may repeat in p_Fields, as with several ticked
            // gdDeposits$sel boxes.
            foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                if (!form.Any(f => f.Key == hidden.Groups[1].Value))
                    form.Add(new KeyValuePair<string, string>(hidden.Groups[1].Value, HttpUtility.HtmlDecode(hidden.Groups[2].Value)));
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = new FormUrlEncodedContent(form) });
        }

        /// <summary>The value of the input, or the text of the text area or selected option, with that ID.</summary>
        public string Value(string p_sID)
        {
            // Three alternatives: an input's value attribute, a text area's text, or the selected
            // option after the element. Only the matching one fills its group, so joining all
            // three groups gives that value.
            Match match = Regex.Match(Html, "id=\"" + p_sID + "\"[^>]*value=\"([^\"]*)\"|id=\"" + p_sID + "\">\\s*(.*?)</textarea>|id=\"" + p_sID + "\".*?<option selected>(.*?)</option>", RegexOptions.Singleline);
            Assert.True(match.Success, p_sID + " not found in " + Html);
            return HttpUtility.HtmlDecode(match.Groups[1].Value + match.Groups[2].Value + match.Groups[3].Value);
        }

        /// <summary>The grid's rows, each as its cells joined by "|".</summary>
        public List<string> Rows()
        {
            // Only rows that open with a checkbox cell count; that cell is dropped, so a row reads
            // like "Gas Deposit #1022|$5.00|Gas".
            return Regex.Matches(Html, "<tr><td><input type=\"checkbox\"[^>]*/></td>(.*?)</tr>").Cast<Match>()
                .Select(row => string.Join("|", Regex.Matches(row.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(cell => HttpUtility.HtmlDecode(cell.Groups[1].Value)))).ToList();
        }

        private Browser Send(HttpRequestMessage p_Request)
        {
            HttpResponseMessage response = m_Client.SendAsync(p_Request).Result;
            // HttpClient follows redirects, so Url is the final address, which later Posts go to.
            Url = response.RequestMessage.RequestUri.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, Html);
            return this;
        }
    }
}
