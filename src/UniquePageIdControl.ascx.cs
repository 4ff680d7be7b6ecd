/*
 * Each property below reads or writes a session entry keyed by this page's id plus the property's
 * own name, which CallerMemberName supplies, so two pages open in one session keep separate
 * values. The list properties create an empty list on their first read; the others return null
 * until set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.UI.WebControls;

// Keeps a page's state between its requests, apart for each open page: PageUniqueId is made on first use and carried
// in the page's view state; the properties live in the session under it.
public partial class UniquePageIdControl : System.Web.UI.UserControl
{
    public string PageUniqueId
    {
        get
        {
            // Made on first read and kept in ViewState, so postbacks of the same page reuse the
            // id.
            if (ViewState["PageUniqueId"] == null)
                ViewState["PageUniqueId"] = Guid.NewGuid().ToString("N");
            return ViewState["PageUniqueId"].ToString();
        }
    }

    private T get<T>([CallerMemberName] string name = null)
    {
        // Key example: id "ab12" and property ReportResultDataTable give the session key
        // "ab12ReportResultDataTable".
        return (T)Session[PageUniqueId + name];
    }

    private void set(object value, [CallerMemberName] string name = null)
    {
        Session[PageUniqueId + name] = value;
    }

    private T list<T>([CallerMemberName] string name = null) where T : new()
    {
        if (Session[PageUniqueId + name] == null)
            set(new T(), name);
        return get<T>(name);
    }

    /// <summary>
    /// No setters: callers fill the returned list in place.
    /// </summary>
    public List<Tuple<string, object>> ScreenVariable { get { return list<List<Tuple<string, object>>>(); } }
    public List<Tuple<string, object>> ScreenVariableWithFilterValue { get { return list<List<Tuple<string, object>>>(); } }
    public List<Tuple<string, string, object>> ReportFilterControl { get { return list<List<Tuple<string, string, object>>>(); } }

    public GridView OrginalPageGridView { get { return get<GridView>(); } set { set(value); } }
    public GridView PageGridView { get { return get<GridView>(); } set { set(value); } }

    public DataTable ReportHeaderDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportDetailDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportLinkPageDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportLinkPageGroupDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportGridColumnGroupHeaderDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportGridPropertiesDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportResultDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable OrgionalReportResultDataTable { get { return get<DataTable>(); } set { set(value); } }
    public DataTable ReportColumnStatementStyleColors { get { return get<DataTable>(); } set { set(value); } }

    // The value of a screen variable, its name matched without case; "" when it has none.
    public object getScreenVariableValue(string name)
    {
        // Gives "" both when no name matches and when the matched value is null; only the first
        // match counts when names repeat.
        return ScreenVariable.Where(t => t.Item1.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(t => t.Item2).FirstOrDefault() ?? "";
    }
}
