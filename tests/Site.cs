/*
 * Runs the site for the tests and gives them a browser and direct database access. Site is an
 * xUnit collection fixture. It deletes the database file, starts start.sh on the test port and
 * polls the login page until it answers 200. It then logs in once so that the site creates the
 * database before any test reads it. Browser sends each request through one cookie container and
 * keeps the last page, address and response, which Postback needs in order to replay the form.
 * Query and Scalar read the same SQLite file that the site writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Mono.Data.Sqlite;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>Starts the site as start.sh does, on its own port (TEST_PORT, default 18080) with a fresh database.</summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Computed once, when the type is first used; Port and DbFile are built from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A TEST_PORT value that is not an integer makes int.Parse throw, which fails the type
        /// initializer.
        /// </summary>
        public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("TEST_PORT") ?? "18080");
        public static string Url(string path) { return "http://127.0.0.1:" + Port + path; }
        static string DbFile { get { return Path.Combine(Root, "src", "App_Data", "EvreTix.db"); } }
        readonly Process host;

        static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(Site).Assembly.Location);
            // Walks up from the test assembly's folder to the first ancestor holding start.sh.
            // TrimEnd makes "/x/tests/" step up to "/x" rather than to "/x/tests".
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public Site()
        {
            // File.Delete does nothing when the file is absent, so a first run needs no special
            // case.
            File.Delete(DbFile);
            // With UseShellExecute false, bash runs directly and receives the port as start.sh's
            // argument.
            host = Process.Start(new ProcessStartInfo("bash", "start.sh " + Port) { WorkingDirectory = Root, UseShellExecute = false });
            // 120 tries, 500 ms apart, allow about a minute of start-up plus the time spent on
            // requests.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    // Each try uses a new Browser, so no cookie from a failed attempt carries
                    // over.
                    Browser b = new Browser();
                    b.Get("/User/Login.aspx");
                    // Send turns HTTP error statuses into a Response. A refused connection has no
                    // response, so it throws and is caught below.
                    if (b.Response.StatusCode == HttpStatusCode.OK)
                    {
                        b.Login("member", "member123"); // creates the database before any test reads it
                        return;
                    }
                }
                catch (WebException) { }
                System.Threading.Thread.Sleep(500);
            }
            throw new Exception("the site did not start");
        }

        public void Dispose()
        {
            // Sends SIGTERM to the bash process through the kill command, then waits up to ten
            // seconds for it to exit.
            Process.Start("kill", "-TERM " + host.Id).WaitForExit();
            host.WaitForExit(10000);
        }

        /// <summary>Rows of the site's database.</summary>
        public static DataTable Query(string sql)
        {
            // Each call opens its own connection to the file while the site keeps it in use.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + DbFile))
            using (SqliteDataAdapter da = new SqliteDataAdapter(sql, conn))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public static object Scalar(string sql)
        {
            DataTable dt = Query(sql);
            // Returns the first column of the first row, or null when there are no rows. COUNT(*)
            // comes back as a long, which is why tests compare it with 2L.
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0];
        }
    }

    /// <summary>
    /// Test classes marked [Collection("Site")] share one Site instance and do not run in parallel
    /// with each other.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site> { }

    /// <summary>A browser with its own cookies: GET, POST and ASP.NET postbacks; follows redirects.</summary>
    public class Browser
    {
        /// <summary>
        /// Kept across requests so that session and login cookies persist.
        /// </summary>
        public CookieContainer Cookies = new CookieContainer();
        public string Html;
        public Uri Address;
        public HttpWebResponse Response;

        public string Get(string path) { return Send(path, null); }

        public string Post(string path, IDictionary<string, string> form) { return Send(path, form); }

        /// <summary>Posts the form of the last page back to it, with its hidden fields, the given fields and the clicked button.</summary>
        public string Postback(IDictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The regex finds a hidden input whatever the order of its attributes. Values are
            // HTML-decoded here because Send URL-encodes them again, and an input without a value
            // attribute posts an empty string.
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                Match name = Regex.Match(m.Value, "name=\"([^\"]*)\""), value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                if (name.Success)
                    form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
            }
            // Given fields override hidden fields of the same name, such as __EVENTTARGET.
            foreach (KeyValuePair<string, string> f in fields)
                form[f.Key] = f.Value;
            // Posts to the address reached after redirects, query string included, so the postback
            // returns to that page.
            return Send(Address.PathAndQuery, form);
        }

        /// <summary>Logs in on the login page, or on the one the browser was sent to (loginPage null).</summary>
        public void Login(string userName, string password, string loginPage = "/User/Login.aspx")
        {
            // With null, the page already in Html is used, for example after a redirect to a login
            // page.
            if (loginPage != null)
                Get(loginPage);
            // Posting the button's name with its caption is how ASP.NET recognises the click.
            Postback(new Dictionary<string, string> { { "TxtUserName", userName }, { "TxtPassword", password }, { "BtnLogin", "登录" } });
        }

        string Send(string path, IDictionary<string, string> form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url(path));
            request.CookieContainer = Cookies;
            request.Timeout = 120000;
            if (form != null)
            {
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<string, string> f in form)
                    pairs.Add(HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value));
                // UrlEncode uses UTF-8 by default, so the non-ASCII captions reach the server as
                // the body's UTF-8 bytes.
                byte[] body = Encoding.UTF8.GetBytes(string.Join("&", pairs));
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            // Error pages such as a 500 become the Html to assert on; timeouts and refused
            // connections still throw.
            try { Response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { Response = (HttpWebResponse)e.Response; }
            // Redirects are followed automatically, so ResponseUri is the final page's address.
            Address = Response.ResponseUri;
            using (StreamReader r = new StreamReader(Response.GetResponseStream(), Encoding.UTF8))
                Html = r.ReadToEnd();
            return Html;
        }

        /// <summary>
        /// Absolute URLs are used as they are; paths get the local site prefix.
        /// </summary>
        static string Url(string path) { return path.StartsWith("http") ? path : Site.Url(path); }
    }
}
