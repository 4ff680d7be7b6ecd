using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

// What the report pages share: the SQL of the report definition tables, running a report and making its group
// and total rows, the report's titles and URLs, and the formats of dates and numbers.
public static class webcommon
{
    public enum dateFormatSwitch { ChangeMonthAsMMM, ChangeAsInMDY }

    public const string webPageArgumentVaribaleNameListSelectQuery = "select wpavl_url_argument_name, wpavl_code_variable_name, wpavl_data_type from web_page_argument_variable_list order by wpavl_id";
    public const string reportHeaderFilterSelectQuery = "select * from web_report_filter";
    /// <summary>
    /// Ends in where 1=1 so reportHeader can append " and wrh_id=..." to it.
    /// </summary>
    public const string reportHeaderSelectQuery = "select * from web_report_header where 1=1";
    public const string reportDetailSelectQuery = "select * from web_report_detail";
    public const string linkReportSelectQuery = "select l.*, d.wrd_caption, d.wrd_field_name from web_link_report l join web_report_detail d on d.wrd_id=l.wlr_wrd_id";
    public const string reportColumnGroupHeaderSelectQuery = "select * from web_column_group_header";
    public const string reportGridPropertiesSettingSelectQuery = "select * from web_grid_properties where wgp_wrh_id=@reportid";

    const string currencySymbol = "$";
    const string shownDateFormat = "dd/MMM/yyyy";

    // Puts the screen variables into a report's text or SQL where it names them as $variable, as the filter scripts do;
    // into SQL escaped as a string literal's content.
    static string putScreenVariables(string text, List<Tuple<string, object>> screenVariables, bool sql = false)
    {
        // Names are replaced in list order by exact, case-sensitive match, so the text must use
        // lower-case names. A name that begins another ($from, $fromdate) must come after it in
        // the list, or it replaces the start of the longer one. In SQL mode O'Brien becomes
        // O''Brien and each backslash is doubled.
        foreach (Tuple<string, object> t in screenVariables)
        {
            text = text.Replace("$" + t.Item1.ToLower(), sql ? Convert.ToString(t.Item2).Replace("\\", "\\\\").Replace("'", "''") : Convert.ToString(t.Item2));
        }
        return text;
    }

    static DataRow reportHeader(long reportid)
    {
        // Throws IndexOutOfRangeException when no report has this id.
        return QueryExecuteObject.dataTable(reportHeaderSelectQuery + " and wrh_id=" + reportid).Rows[0];
    }

    public static string getReportTitle(long reportid)
    {
        return reportHeader(reportid)["wrh_name"].ToString();
    }

    public static string getReportSubTitle(long reportid, List<Tuple<string, object>> screenVariables)
    {
        return putScreenVariables(reportHeader(reportid)["wrh_subtitle"].ToString(), screenVariables);
    }

    public static string getBrowserTabTitle(long reportid, List<Tuple<string, object>> screenVariables)
    {
        return putScreenVariables(reportHeader(reportid)["wrh_tab_title"].ToString(), screenVariables);
    }

    public static string getCompanyName(long companyid)
    {
        DataTable dt = QueryExecuteObject.dataTable("select company_name from company where company_id=" + companyid);
        return dt.Rows.Count > 0 ? dt.Rows[0]["company_name"].ToString() : null;
    }

    public static DataTable ReportDataTableStatementStyleColors()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("rowid", typeof(int));
        dt.Columns.Add("fieldname", typeof(string));
        dt.Columns.Add("style", typeof(int));
        return dt;
    }

    // Runs the report's SQL: original gets its rows, numbered by rowid; statementStyles a row for each cell whose
    // conditional style (web_conditional_style) applies; the rows returned have the group and total rows too.
    public static DataTable executeReportQuery(long reportid, List<Tuple<string, object>> screenVariables, ref DataTable original, ref DataTable reportDetail, ref DataTable statementStyles)
    {
        DataTable rows = QueryExecuteObject.dataTable(putScreenVariables(reportHeader(reportid)["wrh_query"].ToString(), screenVariables, true));
        // The report's SQL must return no column named rowid, GroupColumn or one of the flags; Add
        // throws on a duplicate name.
        rows.Columns.Add(new DataColumn("rowid", typeof(int)));
        rows.Columns.Add(new DataColumn("GroupColumn", typeof(string)) { DefaultValue = "" });
        foreach (string flag in new[] { "IsGroupRow", "IsGroupTotalRow", "IsTotalRow" })
        {
            rows.Columns.Add(new DataColumn(flag, typeof(bool)) { DefaultValue = false });
        }
        for (int i = 0; i < rows.Rows.Count; i++)
        {
            rows.Rows[i]["rowid"] = i + 1;
        }
        foreach (DataRow style in QueryExecuteObject.dataTable("select * from web_conditional_style where wcs_wrh_id=" + reportid).Rows)
        {
            // wcs_condition is a DataTable filter expression, not SQL. It is tried before any
            // group row exists, so only data cells get a style. A bad expression throws
            // EvaluateException.
            foreach (DataRow dr in rows.Select(style["wcs_condition"].ToString()))
            {
                statementStyles.Rows.Add(dr["rowid"], style["wcs_field_name"], style["wcs_wgp_id"]);
            }
        }
        // Taken before grouping, so original holds only the data rows.
        original = rows.Copy();
        GenerateGroupRow(reportid, ref reportDetail, ref rows);
        return rows;
    }

    // Puts the rows back in the report's order (rowid; a search's Select may sort them otherwise), then a group row
    // before each run of rows with the same value of the report's group field (wrh_group_field),
    // with that value as its caption in the first column, a group total row after it, and a report total row at the
    // end. Total rows sum the double columns and show each column's total caption; they get negative rowids.
    public static void GenerateGroupRow(long reportid, ref DataTable reportDetail, ref DataTable rows)
    {
        DataTable result = rows.Clone();
        if (rows.Rows.Count > 0)
        {
            string groupfield = reportHeader(reportid)["wrh_group_field"].ToString();
            string firstfield = reportDetail.Select("wrd_visible=1")[0]["wrd_field_name"].ToString();
            string[] sumfields = reportDetail.Select("wrd_field_datatype='double' and wrd_total_caption=''").Select(d => d["wrd_field_name"].ToString()).ToArray();
            // Rowids count down: -1 is the report total, then -2 and -3 for the first group row
            // and its total, and so on. Data rows keep 1 and up.
            int rowid = 0;
            DataRow total = totalRow(result, reportDetail, "IsTotalRow", --rowid);
            DataRow grouptotal = null;
            foreach (DataRow dr in rows.Select("", "rowid"))
            {
                string group = groupfield.Equals("") ? null : dr[groupfield].ToString();
                // A group ends wherever the value changes, so the SQL must sort by the group
                // field, or a value that comes back starts a second group.
                if (group != null && (grouptotal == null || !group.Equals(grouptotal["GroupColumn"])))
                {
                    if (grouptotal != null)
                        result.Rows.Add(grouptotal);
                    // A copy of the group's first data row; only rowid, the group columns and the
                    // summed fields change.
                    DataRow grouprow = result.Rows.Add(dr.ItemArray);
                    grouprow["rowid"] = --rowid;
                    grouprow["GroupColumn"] = group;
                    grouprow[firstfield] = group;
                    grouprow["IsGroupRow"] = true;
                    foreach (string field in sumfields)
                        grouprow[field] = DBNull.Value;
                    grouptotal = totalRow(result, reportDetail, "IsGroupTotalRow", --rowid);
                    grouptotal["GroupColumn"] = group;
                }
                result.ImportRow(dr);
                // Null cells are skipped, since Convert.ToDecimal throws on DBNull. Sums run in
                // decimal: 1,250.456 + 6,400.00 = 7,650.456.
                foreach (string field in sumfields.Where(f => !dr.IsNull(f)))
                {
                    total[field] = Convert.ToDecimal(total[field]) + Convert.ToDecimal(dr[field]);
                    if (grouptotal != null)
                        grouptotal[field] = Convert.ToDecimal(grouptotal[field]) + Convert.ToDecimal(dr[field]);
                }
            }
            if (grouptotal != null)
                result.Rows.Add(grouptotal);
            result.Rows.Add(total);
        }
        rows = result;
    }

    /// <summary>
    /// Returns a detached row for the caller to add. Total captions go into their own columns,
    /// which must take text. Other double columns start at 0, and the rest stay empty.
    /// </summary>
    static DataRow totalRow(DataTable rows, DataTable reportDetail, string flag, int rowid)
    {
        DataRow total = rows.NewRow();
        total["rowid"] = rowid;
        total["GroupColumn"] = "";
        total["IsGroupRow"] = total["IsGroupTotalRow"] = total["IsTotalRow"] = false;
        total[flag] = true;
        foreach (DataRow d in reportDetail.Rows)
        {
            string field = d["wrd_field_name"].ToString();
            if (!d["wrd_total_caption"].ToString().Equals(""))
                total[field] = d["wrd_total_caption"];
            else if (d["wrd_field_datatype"].ToString().ToLower().Equals("double"))
                total[field] = 0;
        }
        return total;
    }

    // ChangeMonthAsMMM: MM/dd/yyyy to the date box's shown form; ChangeAsInMDY: what the box holds (its shown form, or
    // dd/MM/yyyy as the calendar writes it) back to MM/dd/yyyy. Text that is no such date comes back as it is.
    public static string dateSwitch(string text, dateFormatSwitch change)
    {
        bool toShown = change == dateFormatSwitch.ChangeMonthAsMMM;
        DateTime date;
        // M/d/yyyy takes 3/31/2026 and 03/31/2026, and both give 31/Mar/2026. Back, 31/Mar/2026
        // and 31/03/2026 both give 03/31/2026, and 01/02/2026 is read day first, as 1 February.
        // Null text throws.
        if (!DateTime.TryParseExact(text.Trim(), toShown ? new[] { "M/d/yyyy" } : new[] { "d/MMM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            return text;
        return date.ToString(toShown ? shownDateFormat : "MM/dd/yyyy", CultureInfo.InvariantCulture);
    }

    public static string roundoffNumber(string text, int decimals)
    {
        decimal number;
        // Sign, thousands separators and a point are allowed, but not a currency symbol:
        // "$1,250.46" comes back unchanged.
        if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            return text;
        // Midpoints go away from zero: 2.345 to 2 places gives 2.35. A decimals value outside 0 to
        // 28 throws.
        return Math.Round(number, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, CultureInfo.InvariantCulture);
    }

    // Thousands separators, keeping the decimals the text has; the currency symbol before it when asked.
    public static string numberWithCommaFormat(string text, bool currencysymbol)
    {
        decimal number;
        if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            return text;
        // "1250.456" keeps its 3 decimals and gives 1,250.456; "6400" gives 6,400; -5 with the
        // symbol gives $-5.
        int decimals = text.Contains(".") ? text.Trim().Length - text.Trim().IndexOf('.') - 1 : 0;
        return (currencysymbol ? currencySymbol : "") + number.ToString("N" + decimals, CultureInfo.InvariantCulture);
    }

    public static int GetGridViewColumnIndex(GridView gridView, string headerText)
    {
        for (int i = 0; i < gridView.Columns.Count; i++)
        {
            if (gridView.Columns[i].HeaderText.Equals(headerText))
                return i;
        }
        return -1;
    }

    // The page's own URL for these screen variables, each under its URL argument name (web_page_argument_variable_list);
    // without withScreenVariables, only the report's.
    public static string getOpenFromMenuReportURL(long reportid, List<Tuple<string, object>> screenVariables, bool withScreenVariables)
    {
        List<string> arguments = new List<string>();
        foreach (DataRow dr in QueryExecuteObject.dataTable(webPageArgumentVaribaleNameListSelectQuery).Rows)
        {
            string name = dr["wpavl_code_variable_name"].ToString();
            bool isReportId = name.Equals("ReportId", StringComparison.OrdinalIgnoreCase);
            // Names match case-insensitively and the first one wins. A missing variable still
            // gives its argument, with an empty value.
            object value = isReportId ? reportid : screenVariables.Where(t => t.Item1.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(t => t.Item2).FirstOrDefault();
            if (withScreenVariables || isReportId)
                arguments.Add(dr["wpavl_url_argument_name"] + "=" + HttpUtility.UrlEncode(Convert.ToString(value)));
        }
        return "Report.aspx?" + string.Join("&", arguments);
    }

    // What a click on a linked cell opens: the report of its web_link_report rows, with the screen variables and,
    // for each of those rows, the variable wlr_variable_name taken from the clicked row's field wlr_field_name.
    public static string getLinkReportURL(long reportid, string fieldname, DataRow row, List<Tuple<string, object>> screenVariables)
    {
        DataTable dt = QueryExecuteObject.dataTable(linkReportSelectQuery + " where wlr_wrh_id=" + reportid + " and d.wrd_field_name='" + fieldname.Replace("'", "''") + "' order by wlr_id");
        if (dt.Rows.Count == 0)
            return "";
        // A copy, so the caller's list is unchanged. A link variable replaces a screen variable of
        // the same name, whatever its case.
        List<Tuple<string, object>> variables = new List<Tuple<string, object>>(screenVariables);
        foreach (DataRow dr in dt.Rows)
        {
            string name = dr["wlr_variable_name"].ToString();
            variables.RemoveAll(t => t.Item1.Equals(name, StringComparison.OrdinalIgnoreCase));
            variables.Add(Tuple.Create(name, row[dr["wlr_field_name"].ToString()]));
        }
        return getOpenFromMenuReportURL(Convert.ToInt64(dt.Rows[0]["wlr_link_wrh_id"]), variables, true);
    }

    public static void showAlertMessage(Page page, Type type, string message)
    {
        // One startup script is kept per type and key, so a second alert of the same type in a
        // request is dropped.
        page.ClientScript.RegisterStartupScript(type, "alert", "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');", true);
    }
}
