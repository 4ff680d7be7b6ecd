/*
 * Acts as a browser against the site on port 8080: it keeps a session cookie, does not follow
 * redirects, and remembers the last response and the last URL it read. Post rebuilds the form from
 * the last HTML read, so Get must come first. The helpers then read fields, labels and the
 * gvReportDetail grid out of that HTML with regular expressions. Tests run one at a time, because
 * they share the site's files and log.
 */
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A browser's side of the site at http://127.0.0.1:8080: its own session cookie, redirects not followed, and the
// form of the last page read, to post back as a browser does.
public class Site
{
    public const string Report1 = "Report.aspx?ReportId=1&CompanyId=1&FromDate=01/01/2026&ToDate=03/31/2026";
    /// <summary>
    /// Root is the site's folder on disk, used to reach App_Data; without SITE_ROOT it is resolved
    /// against the test's working directory.
    /// </summary>
    public static readonly string Root = Environment.GetEnvironmentVariable("SITE_ROOT") ?? "../src";

    /// <summary>
    /// Redirects are not followed, so a test sees each 302 and its Location before calling Follow.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    public HttpResponseMessage Response;
    public string Html = "";
    public string Url;

    public Site Get(string url)
    {
        // Only Get sets Url, so every later Post goes back to the page last read with Get, as a
        // postback does.
        Url = url;
        return Send(client.GetAsync(url).Result);
    }

    // Posts the form of the last page with these fields changed, as a click on the named control does.
    public Site Post(params (string name, string value)[] changes)
    {
        Dictionary<string, string> fields = Fields();
        foreach ((string name, string value) in changes)
            fields[name] = value;
        return Send(client.PostAsync(Url, new FormUrlEncodedContent(fields)).Result);
    }

    /// <summary>
    /// An image button counts as clicked when its name.x and name.y coordinates are posted.
    /// </summary>
    public Site Click(string button) => Post((button + ".x", "5"), (button + ".y", "5"));

    /// <summary>
    /// The same two fields that ASP.NET's __doPostBack fills before it submits the form.
    /// </summary>
    public Site PostBack(string target, string argument) => Post(("__EVENTTARGET", target), ("__EVENTARGUMENT", argument));

    /// <summary>
    /// Location starts with a slash; trimming it resolves the path against BaseAddress.
    /// </summary>
    public Site Follow() => Get(Location.TrimStart('/'));

    Site Send(HttpResponseMessage response)
    {
        Response = response;
        Html = response.Content.ReadAsStringAsync().Result;
        return this;
    }

    public HttpStatusCode Status => Response.StatusCode;
    /// <summary>
    /// Null when the response has no Location header, i.e. it was not a redirect.
    /// </summary>
    public string Location => Response.Headers.Location?.OriginalString;
    public byte[] Bytes => Response.Content.ReadAsByteArrayAsync().Result;

    public Site SignIn(string user = "tester")
    {
        Get("Login.aspx").Post(("txtUserID", user), ("btnSignIn", "Sign in"));
        return this;
    }

    public Dictionary<string, string> Fields()
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        // Quoted attribute values may contain >, so a quoted value is matched whole.
        foreach (Match input in Regex.Matches(Html, "<input (?:[^>\"]|\"[^\"]*\")*>"))
        {
            string type = Attribute(input.Value, "type");
            // Only hidden and text inputs are posted; buttons, and the calendar's type="date"
            // inputs, are left out.
            if (type == "hidden" || type == "text")
                fields[Attribute(input.Value, "name")] = Attribute(input.Value, "value") ?? "";
        }
        foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
        {
            Match option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            // With no option marked selected, the first option is posted, as a browser does.
            if (!option.Success)
                option = Regex.Match(select.Value, "<option value=\"([^\"]*)\"");
            fields[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        return fields;
    }

    public string Field(string prefix) => Fields().Keys.First(k => k.StartsWith(prefix));

    public static string Attribute(string tag, string name)
    {
        // The leading space makes the name match a whole attribute only, so "type" does not match
        // inside "data-type".
        Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary>
    /// The text up to the first tag inside the element with that id, HTML-decoded and trimmed; an
    /// empty string if the id is not there.
    /// </summary>
    public string Text(string id) => WebUtility.HtmlDecode(Regex.Match(Html, "id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value).Trim();

    // The grid's rows as the browser shows them: each cell's text, and the tags of its cells.
    public List<string[]> Grid => Rows(Html).Select(r => r.Select(c => CellText(c)).ToArray()).ToList();

    public List<string[]> GridCells => Rows(Html);

    public static List<string[]> Rows(string html)
    {
        Match table = Regex.Match(html, "<table[^>]*id=\"gvReportDetail\".*?</table>", RegexOptions.Singleline);
        // Each row's th and td cells are kept as raw HTML; an empty list if the page has no
        // gvReportDetail table.
        return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline)
            .Select(r => Regex.Matches(r.Groups[1].Value, "<t[dh][^>]*>.*?</t[dh]>", RegexOptions.Singleline).Select(c => c.Value).ToArray()).ToList();
    }

    public static string CellText(string cell) => WebUtility.HtmlDecode(Regex.Replace(cell, "<[^>]+>", "")).Trim();

    /// <summary>
    /// Empty until the site has logged its first error.
    /// </summary>
    public static string Log => File.Exists(Path.Combine(Root, "App_Data", "Log.txt")) ? File.ReadAllText(Path.Combine(Root, "App_Data", "Log.txt")) : "";
}
