/*
 * Runs the site's report page as a browser would and checks what it sends back, with one new Site
 * per test so each starts signed out with its own session. Tests that read the expected tables
 * compare every row the grid shows. Tests that edit App_Data/WebConfig.ini, or that read the log
 * from a saved length onwards, depend on tests not running in parallel, which Site.cs switches off
 * for the whole assembly.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Each job of Report.aspx as a user runs it in the browser, against the site that ./run.sh test serves.
public class ReportTests
{
    /// <summary>
    /// Same report and company as Site.Report1, but to the end of June, so there are more invoices,
    /// including the one with a discount and remarks.
    /// </summary>
    const string ToJune = "Report.aspx?ReportId=1&CompanyId=1&FromDate=01/01/2026&ToDate=06/30/2026";

    /// <summary>
    /// The grid's text for Site.Report1, from top to bottom: the column group header row, the
    /// column header row, a one-cell group row before each customer, that customer's invoice rows,
    /// a group total row, and the report total row. The report total is summed from unrounded
    /// amounts: the PDF test finds 7,650.456 + 3,180.625 = 10,831.081, shown as 10,831.08. Adding
    /// the rounded group totals shown here would give 10,831.09.
    /// </summary>
    static readonly string[][] Company1FirstQuarter =
    {
        new[] { "Invoice", "Amounts" },
        new[] { "Customer", "Invoice No", "Date", "Amount", "Tax" },
        new[] { "Alpha Stores" },
        new[] { "Alpha Stores", "INV-1001", "15/01/2026", "$1,250.46", "93.78" },
        new[] { "Alpha Stores", "INV-1002", "10/02/2026", "$6,400.00", "480.00" },
        new[] { "Total", "", "", "$7,650.46", "573.78" },
        new[] { "Beta Mart" },
        new[] { "Beta Mart", "INV-1003", "20/02/2026", "$980.13", "73.51" },
        new[] { "Beta Mart", "INV-1004", "05/03/2026", "$2,200.50", "165.04" },
        new[] { "Total", "", "", "$3,180.63", "238.55" },
        new[] { "Total", "", "", "$10,831.08", "812.33" },
    };

    /// <summary>
    /// Data rows are told apart by an invoice number in the second cell; group rows have a single
    /// cell and total rows have an empty second cell.
    /// </summary>
    static string[] Invoices(Site site) => site.Grid.Where(r => r.Length > 1 && r[1].StartsWith("INV")).Select(r => r[1]).ToArray();

    /// <summary>
    /// Returns the raw HTML of one cell, so tests can check its style and title as well as its
    /// text.
    /// </summary>
    static string Cell(Site site, string invoice, int column) => site.GridCells.First(r => r.Length > 1 && Site.CellText(r[1]) == invoice)[column];

    /// <summary>
    /// The link's postback call is HTML-encoded in the cell, with &amp;#39; for each quote; the
    /// argument captured here is what a click would post back.
    /// </summary>
    static string LinkArgument(string cell) => Regex.Match(cell, "__doPostBack\\(&#39;gvReportDetail&#39;,&#39;(.*?)&#39;\\)").Groups[1].Value;

    [Fact]
    public void SignInGateSendsToLoginUntilAUserIsSignedIn()
    {
        // A fresh Site has no session cookie, and redirects are not followed, so the 302 and its
        // Location can be checked.
        Site site = new Site().Get(Site.Report1);
        Assert.Equal(HttpStatusCode.Found, site.Status);
        Assert.Equal("/Login.aspx", site.Location);

        // A user name of a single space counts as empty: the page shows a message, and the report
        // still redirects.
        site.Get("Login.aspx").Post(("txtUserID", " "), ("btnSignIn", "Sign in"));
        Assert.Equal("Enter a user name.", site.Text("lblMessage"));
        Assert.Equal(HttpStatusCode.Found, site.Get(Site.Report1).Status);

        site.SignIn().Get(Site.Report1);
        Assert.Equal(HttpStatusCode.OK, site.Status);
        Assert.Equal(Company1FirstQuarter.Length, site.Grid.Count);
    }

    [Fact]
    public void MaintenanceSwitchSendsReportsToMaintenancePage()
    {
        // The switch is read from WebConfig.ini under the site's root. The file is restored in
        // finally so that a failed assertion does not leave later tests on the maintenance page.
        string ini = Path.Combine(Site.Root, "App_Data", "WebConfig.ini");
        string settings = File.ReadAllText(ini);
        Site site = new Site().SignIn();
        try
        {
            // This only changes the file if it holds ReportSessionAutoLoad=0 exactly; otherwise
            // the redirect assertion fails.
            File.WriteAllText(ini, settings.Replace("ReportSessionAutoLoad=0", "ReportSessionAutoLoad=1"));
            site.Get(Site.Report1);
            Assert.Equal("/Maintenance.aspx", site.Location);
            Assert.Contains("under maintenance", site.Follow().Html);
        }
        finally
        {
            File.WriteAllText(ini, settings);
        }
        // Checks that the page works again once the original settings are back.
        Assert.Equal(HttpStatusCode.OK, site.Get(Site.Report1).Status);
    }

    [Fact]
    public void OpeningAReportShowsItsFiltersGridAndTitles()
    {
        Site site = new Site().SignIn().Get(Site.Report1);

        Assert.Equal(Company1FirstQuarter, site.Grid);
        Assert.Equal("Invoices by Customer", site.Text("lblreporttitle"));
        Assert.Equal("From 01/01/2026 to 03/31/2026", site.Text("lblreportsubtitle"));
        Assert.Equal("Invoices 01/01/2026 - 03/31/2026", Regex.Match(site.Html, "<title>\\s*(.*?)\\s*</title>").Groups[1].Value);
        Dictionary<string, string> fields = site.Fields();
        // The company drop-down's name starts with ddl_, and the date boxes' names start with
        // dtpt_. Both boxes show their dates in the dd/MMM/yyyy form.
        Assert.Equal("1", fields[site.Field("ddl_")]);
        Assert.Equal(new[] { "01/Jan/2026", "31/Mar/2026" }, fields.Where(f => f.Key.StartsWith("dtpt_")).Select(f => f.Value));
        // Two browser date pickers, one for each date box, each writing its date in the dd/MM/yyyy
        // form.
        Assert.Equal(2, Regex.Matches(site.Html, "<input type=\"date\"[^>]*'dd/MM/yyyy'").Count);
        Assert.Contains("id=\"btnView\"", site.Html);
        Assert.Contains("id=\"btnSetting\"", site.Html);

        // %5C adds a backslash to the end of ToDate. The subtitle shows it as it is, and the
        // report still returns the same rows.
        site.Get(Site.Report1 + "%5C");
        Assert.Equal(Company1FirstQuarter, site.Grid);
        Assert.Equal("From 01/01/2026 to 03/31/2026\\", site.Text("lblreportsubtitle"));

        site.Get("Report.aspx?ReportId=1&CompanyId=2&FromDate=01/01/2026&ToDate=03/31/2026");
        Assert.Equal(new[] { "INV-2001", "INV-2002", "INV-2003" }, Invoices(site));
        Assert.Equal(new[] { "Total", "", "", "$7,921.08", "594.08" }, site.Grid.Last());
    }

    [Fact]
    public void ColumnsEmptyOrZeroForEveryRowAreLeftOutAndShownOnceAValueIsThere()
    {
        Site site = new Site().SignIn().Get(ToJune);

        // To June, one invoice has a discount and remarks, so those two columns appear; the first
        // quarter's grid has neither.
        Assert.Equal(new[] { "Customer", "Invoice No", "Date", "Amount", "Tax", "Discount", "Remarks" }, site.Grid[1]);
        Assert.Equal(new[] { "Alpha Stores", "INV-1006", "01/06/2026", "$310.99", "23.32", "15.00", "Late delivery" }, site.Grid.First(r => r.Length > 1 && r[1] == "INV-1006"));
        // Index 6 is the first customer's group total: two header rows, the group row, three
        // invoices, then the total.
        Assert.Equal(new[] { "Total", "", "", "$7,961.45", "597.11", "15.00", "" }, site.Grid[6]);
        Assert.Equal(new[] { "Total", "", "", "$26,142.07", "1,960.66", "15.00", "" }, site.Grid.Last());
        Assert.DoesNotContain("Customer Id", site.Html);
    }

    [Fact]
    public void GridPropertiesColourEachPartAndTheConditionalStyleOnlyItsCells()
    {
        Site site = new Site().SignIn().Get(Site.Report1);
        List<string[]> cells = site.GridCells;

        // Row indexes follow Company1FirstQuarter: 0 column group header, 1 column header, 2 group
        // row, 5 group total, 10 report total.
        Assert.Contains("background-color:#DCE6F1", cells[0][1]);
        Assert.Contains("color:Yellow", cells[1][3]);
        Assert.Contains("color:White", cells[1][4]);
        Assert.Contains("background-color:Silver", cells[2][0]);
        Assert.Contains("background-color:#E8EEF7", cells[5][3]);
        Assert.Contains("background-color:#1C4877", cells[10][3]);
        // The conditional style marks only the Amount cell of an invoice over the limit, and adds
        // a tooltip that names its column.
        Assert.Contains("color:Red", Cell(site, "INV-1002", 3));
        Assert.Equal("Over the limit of 5,000 [Amount]", Site.Attribute(Cell(site, "INV-1002", 3), "title"));
        Assert.DoesNotContain("Red", Cell(site, "INV-1001", 3));
        Assert.DoesNotContain("Red", Cell(site, "INV-1002", 4));
        Assert.Equal("Tax at 7.5% [Tax]", Site.Attribute(Cell(site, "INV-1001", 4), "title"));
    }

    [Fact]
    public void AReportThatDoesNotExistShowsNoGridAndLogsTheError()
    {
        // Only log text written after this point is checked, so earlier entries in the log do not
        // count.
        int logged = Site.Log.Length;
        Site site = new Site().SignIn().Get("Report.aspx?ReportId=99&CompanyId=1&FromDate=01/01/2026&ToDate=03/31/2026");

        Assert.Equal(HttpStatusCode.OK, site.Status);
        Assert.Empty(site.Grid);
        // Report 99 has no header row. Taking Rows[0] of an empty result throws, the page logs the
        // error, and it still answers 200 with no grid.
        Assert.Contains("IndexOutOfRangeException", Site.Log.Substring(logged));
    }

    [Fact]
    public void ViewOpensTheReportForTheChosenCompanyAndDates()
    {
        Site site = new Site().SignIn().Get(Site.Report1 + "&CustomerId=3");
        string[] dates = site.Fields().Keys.Where(k => k.StartsWith("dtpt_")).ToArray();
        // The two dates are posted in different forms: the shown dd/MMM/yyyy form and the
        // calendar's dd/MM/yyyy form. The .x and .y fields are how an image button's click is
        // posted.
        site.Post((site.Field("ddl_"), "2"), (dates[0], "01/Feb/2026"), (dates[1], "31/03/2026"), ("btnView.x", "5"), ("btnView.y", "5"));

        // Both dates come back as MM/dd/yyyy, URL-encoded, and the CustomerId from the opened URL
        // is kept.
        Assert.Equal("/Report.aspx?ReportId=1&CompanyId=2&FromDate=02%2f01%2f2026&ToDate=03%2f31%2f2026&CustomerId=3", site.Location);
        site.Follow();
        Assert.Equal(new[] { "INV-2002", "INV-2003" }, Invoices(site));
        Assert.Equal(new[] { "Total", "", "", "$7,421.08", "556.58" }, site.Grid.Last());
        Assert.Equal("From 02/01/2026 to 03/31/2026", site.Text("lblreportsubtitle"));
        Assert.Equal("2", site.Fields()[site.Field("ddl_")]);
    }

    [Fact]
    public void DateBoxesGoBackToTheSameDatesFromTheirShownAndCalendarForms()
    {
        string url = "Report.aspx?ReportId=1&CompanyId=1&FromDate=02/01/2026&ToDate=03/31/2026";
        // With no CustomerId in the URL, View adds CustomerId=0.
        string expected = "/Report.aspx?ReportId=1&CompanyId=1&FromDate=02%2f01%2f2026&ToDate=03%2f31%2f2026&CustomerId=0";
        Site site = new Site().SignIn().Get(url);
        string from = site.Fields().Keys.First(k => k.StartsWith("dtpt_"));
        Assert.Equal("01/Feb/2026", site.Fields()[from]);

        Assert.Equal(expected, site.Click("btnView").Location);
        // 01/02/2026 read as day/month is 1 February, which becomes 02/01/2026, the same date the
        // shown form 01/Feb/2026 gives.
        Assert.Equal(expected, site.Get(url).Post((from, "01/02/2026"), ("btnView.x", "5"), ("btnView.y", "5")).Location);
    }

    [Fact]
    public void SearchShowsOnlyMatchingRowsWithTheirGroupsAndTotals()
    {
        Site site = new Site().SignIn().Get(ToJune);
        // Searching for amounts over 2000 keeps a group row and a group total for each customer
        // with a matching invoice.
        site.Post(("ddlSearchField", "amount"), ("txtSearch", ">2000"), ("btnSearch.x", "5"), ("btnSearch.y", "5"));

        Assert.Equal(new[] { "Alpha Stores", "Beta Mart", "Gamma Foods" }, site.Grid.Where(r => r.Length == 1).Select(r => r[0]));
        Assert.Equal(new[] { "INV-1002", "INV-1004", "INV-1005" }, Invoices(site));
        // Index 7 is the second customer's group total: two header rows, then a group row, one
        // invoice and a total for each of the first two customers.
        Assert.Equal(new[] { "Total", "", "", "$2,200.50", "165.04" }, site.Grid[7]);
        Assert.Equal(new[] { "Total", "", "", "$23,600.50", "1,770.04" }, site.Grid.Last());
        // The red conditional style still marks the cells over the limit among the rows found.
        Assert.Contains("color:Red", Cell(site, "INV-1005", 3));
        Assert.DoesNotContain("Red", Cell(site, "INV-1004", 3));
    }

    [Fact]
    public void SearchMatchesTextExactlyOrByLikeAndNumbersByComparison()
    {
        Site site = new Site().SignIn().Get(ToJune);
        // Each search posts the form of the page the previous search returned.
        Func<string, string, string[]> search = (field, text) =>
            Invoices(site.Post(("ddlSearchField", field), ("txtSearch", text), ("btnSearch.x", "5"), ("btnSearch.y", "5")));

        Assert.Equal(new[] { "INV-1003", "INV-1004" }, search("customer_name", "Beta Mart"));
        // Text without % must match the whole value; a % makes it a LIKE pattern.
        Assert.Empty(search("customer_name", "Beta"));
        Assert.Equal(new[] { "INV-1001", "INV-1002", "INV-1006" }, search("customer_name", "%Stores"));
        Assert.Equal(new[] { "INV-1005" }, search("invoice_no", "INV-1005%"));
        Assert.Equal(new[] { "INV-1002" }, search("amount", "6400"));
        // Rows come back in report order, grouped by customer, not sorted by amount.
        Assert.Equal(new[] { "INV-1006", "INV-1003" }, search("amount", "<1000"));
        Assert.Equal(6, search("amount", "").Length);

        int logged = Site.Log.Length;
        // Text that is not a number fails as a filter. The page alerts the message, logs an
        // EvaluateException, and shows all six rows.
        Assert.Equal(6, search("amount", "abc").Length);
        Assert.Contains("alert('Cannot find column [abc].')", site.Html);
        Assert.Contains("EvaluateException", Site.Log.Substring(logged));
        // A search after the failed one still works.
        Assert.Equal(new[] { "INV-1005" }, search("amount", ">10000"));
    }

    static string PdfText(Site site)
    {
        Assert.Equal("application/pdf", site.Response.Content.Headers.ContentType.MediaType);
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, site.Bytes);
        // Needs pdftotext on the PATH; -layout keeps each table row on one line, and - sends the
        // text to standard output.
        Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout " + file + " -") { RedirectStandardOutput = true });
        // The output is read to the end before waiting, so a full pipe cannot block the process.
        string text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        File.Delete(file);
        Assert.Equal(0, pdftotext.ExitCode);
        return text;
    }

    [Fact]
    public void PdfExportHoldsTheHeadingsAndEveryRow()
    {
        string text = PdfText(new Site().SignIn().Get(Site.Report1).Click("btnPDF"));

        // The PDF also holds the Notes, Discount and Remarks columns, which the first quarter's
        // grid leaves out. Its totals are unrounded, e.g. 7,650.456 and 812.3311.
        foreach (string expected in new[] { "Invoices by Customer", "Northwind Traders", "From Date : 01/01/2026", "To Date : 03/31/2026",
            "From 01/01/2026 to 03/31/2026", "Invoice", "Amounts", "Notes", "Customer", "Remarks", "Discount", "INV-1001", "INV-1004",
            "Beta Mart", "7,650.456", "3,180.625", "10,831.081", "812.3311" })
            Assert.Contains(expected, text);
        // The pattern needs a space after the name, so a line that holds the name alone does not
        // count.
        Assert.Equal(2, Regex.Matches(text, "^Alpha Stores ", RegexOptions.Multiline).Count);
    }

    [Fact]
    public void ExportAfterASearchHoldsTheRowsFound()
    {
        Site site = new Site().SignIn().Get(Site.Report1);
        string text = PdfText(site.Post(("ddlSearchField", "amount"), ("txtSearch", ">2000"), ("btnSearch.x", "5"), ("btnSearch.y", "5")).Click("btnPDF"));

        Assert.Contains("INV-1004", text);
        Assert.DoesNotContain("INV-1003", text);
        // Only the first-quarter invoices over 2000 are left: 6,400 + 2,200.500 = 8,600.500 as the
        // export's total.
        Assert.Contains("8,600.500", text);
    }

    [Fact]
    public void ExcelExportHoldsTheHeadingAndTheGridAsShown()
    {
        Site site = new Site().SignIn().Get(Site.Report1).Click("btnExcel");

        Assert.Equal("application/vnd.ms-excel", site.Response.Content.Headers.ContentType.MediaType);
        string disposition = site.Response.Content.Headers.NonValidated["Content-Disposition"].ToString();
        Assert.StartsWith("attachment;filename=Invoices by Customer-", disposition);
        Assert.EndsWith(".xls", disposition);
        Assert.Equal("Report Type:Invoices by Customer", site.Text("lblReportType"));
        Assert.Equal("Company Name:Northwind Traders", site.Text("lblCompany"));
        Assert.Equal("From Date:01/01/2026", site.Text("lblFromDate"));
        Assert.Equal(Company1FirstQuarter, site.Grid);
        // The export is the report's HTML without the page's form.
        Assert.DoesNotContain("<form", site.Html);
    }

    [Fact]
    public void LinkedCellOpensTheLinkedReportForThatRow()
    {
        Site site = new Site().SignIn().Get(Site.Report1);
        // Clicks the customer cell of one invoice row; the linked report gets CustomerId from that
        // row.
        site.PostBack("gvReportDetail", LinkArgument(Cell(site, "INV-1003", 0)));

        Assert.Equal("/Report.aspx?ReportId=2&CompanyId=1&FromDate=01%2f01%2f2026&ToDate=03%2f31%2f2026&CustomerId=2", site.Location);
        site.Follow();
        Assert.Equal("Customer Invoices", site.Text("lblreporttitle"));
        Assert.Equal(new[] { "INV-1003", "INV-1004" }, Invoices(site));
        // The linked report has four columns, with no Tax, so its total row has four cells.
        Assert.Equal(new[] { "Total", "", "", "$3,180.63" }, site.Grid.Last());
    }

    [Fact]
    public void LinkOnATotalRowLeadsNowhere()
    {
        Site site = new Site().SignIn().Get(Site.Report1);
        // Posts back with the argument found in the first cell of the report total row.
        site.PostBack("gvReportDetail", LinkArgument(site.GridCells.Last()[0]));

        Assert.Equal(HttpStatusCode.OK, site.Status);
        Assert.Null(site.Location);
        Assert.Equal(Company1FirstQuarter, site.Grid);
    }
}
