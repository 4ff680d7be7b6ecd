/*
 * Builds a configurable report page whose filters, grid columns, styling, grouping, links and
 * exports all come from definition tables read through QueryExecuteObject and webcommon. On the
 * first GET, query-string arguments become screen variables held in UniquePageIdControl, and every
 * later step reads them from there. Page_Load then calls loadFilterControls and BindGrid, and
 * BindGrid calls GridViewColumnAdded and setGridViewRowColor. UniquePageIdControl also keeps the
 * result tables and three grids across postbacks: the displayed gvReportDetail, PageGridView, and
 * OrginalPageGridView, which carries extra helper columns. ImageButton_Click dispatches on the
 * clicked button: search filters the kept result in place, View redirects with the filter values,
 * and PDF or Excel streams an export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using System.Text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text;
using AjaxControlToolkit;
using System.Web.UI.HtmlControls;

public partial class Report : System.Web.UI.Page
{
    /// <summary>
    /// Runs before Load: a request whose session has no UserID is sent to the login page, and an
    /// authenticated first GET may be diverted by the auto-load setting.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // Every request, postbacks included, needs UserID in the session to go further.
        if (Session["UserID"] == null)
        {
            // Passing true ends the response here, so nothing below runs for an anonymous request.
            Response.Redirect("Login.aspx", true);
        }
        else { 
            if (!IsPostBack)
            {
                // The setting is compared as a string, so only the exact text "1" turns auto-load
                // on; "true" or " 1" leave it off.
                string sessionautoload = WebConfigINI.value(WebConfigINI.SectionName.CONSTANT, WebConfigINI.SettingName.ReportSessionAutoLoad);
                if (sessionautoload.Equals("1"))
                {
                    // On DOM ready, clicks any element whose id contains btnView, which is the
                    // View button that loadFilterControls creates with that ID.
                    string script = @"$(document).ready(function () { $('[id*=btnView]').click(); });";
                    ClientScript.RegisterStartupScript(this.GetType(), "load", script, true);
                    // With auto-load on, the first GET is sent on to Maintenance.aspx.
                    Response.Redirect("Maintenance.aspx");
                }

                // Base initialization is called from inside the first-request branch.
                base.OnInit(e);
            }
        }
    }
    /// <summary>
    /// First GET: turns the query string into screen variables, then builds filters and binds the
    /// grid. Postback: only rebuilds the filter controls. Both paths then set the browser tab
    /// title.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // Reading PageUniqueId here happens before any dynamic control ID is built from it
                // in loadFilterControls.
                string pageUniqueId = UniquePageIdControl.PageUniqueId;
                // Each row of this list names a URL argument, the code variable it becomes, and
                // its data type.
                DataTable l_dtpagevaribale = QueryExecuteObject.dataTable(webcommon.webPageArgumentVaribaleNameListSelectQuery);
                foreach (DataRow dtr in l_dtpagevaribale.Rows)
                {
                    // Lower-cased so "Integer" and "INTEGER" both count as integer.
                    string datatype = dtr["wpavl_data_type"].ToString().ToLower();
                    // Request.QueryString returns null for an argument that is absent, so
                    // non-integer variables may hold null.
                    string value = Request.QueryString[dtr["wpavl_url_argument_name"].ToString()];
                    if (datatype.Equals("integer"))
                    {
                        // TryParse leaves 0 on failure, so integer variables are never null.
                        // Example: "?ReportId=abc" or no ReportId gives "0", and "?ReportId=12"
                        // gives "12".
                        long intvalue=0;
                        Int64.TryParse(value, out intvalue);
                        value = intvalue.ToString();
                    }
                    // Appends a (variable name, value) pair. getScreenVariableValue reads it
                    // later, and the View button merges it into the next URL.
                    UniquePageIdControl.ScreenVariable.Add(Tuple.Create(dtr["wpavl_code_variable_name"].ToString(), (object)value));
                }
                // Must follow the loop, because loadFilterControls parses ReportId and CompanyId
                // from the screen variables just added.
                loadFilterControls();
               
                BindGrid();
            }
            else
            {
                // Dynamically added controls are not part of the page markup, so they are
                // recreated on every postback. Their posted values and the View button's Click
                // handler only reach them once they exist again, with the same IDs.
                loadFilterControls();
            }
            // Parsing ReportId throws if the variable is missing or not numeric; the catch below
            // then leaves the title unchanged.
            Title = webcommon.getBrowserTabTitle(Int64.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString()), UniquePageIdControl.ScreenVariable);
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the page still renders with whatever was built
            // before the failure.
            Log.writeLog(ex);
        }
    }


    /// <summary>
    /// Builds one table row per distinct wrf_row value in tblReportFIlterSetting, with every filter
    /// of that row in a single cell. Each dropdown or date box is registered in ReportFilterControl
    /// so the View button can read its value back. Control IDs are derived only from report id,
    /// row, position and PageUniqueId, so they come out the same on every request.
    /// </summary>
    protected void loadFilterControls()
    {
        try
        {
            // CompanyId is parsed too, so a missing CompanyId sends the whole method to the catch.
            long reportid =long.Parse( UniquePageIdControl.getScreenVariableValue("ReportId").ToString());
            long companyid = long.Parse(UniquePageIdControl.getScreenVariableValue("CompanyId").ToString());

            // Ordering by wrf_row lets the loop below close one table row when the row number
            // changes.
            DataTable dt = QueryExecuteObject.dataTable(webcommon.reportHeaderFilterSelectQuery + " where wrf_wrh_id=" + reportid + " order by wrf_row");

            // Cleared because this method runs on every request, and the list must hold only the
            // controls created in this pass.
            UniquePageIdControl.ReportFilterControl.Clear();

            // With no filter definitions at all, no table rows are built and btnSetting is hidden.
            if (dt.Rows.Count > 0)
            {
                // Keeps one representative per distinct wrf_row (the one with the lowest wrf_id).
                // Example: definitions on rows 1,1,2 give two representatives, so the loop runs
                // once per table row, not once per filter.
                var dtFilter = dt.AsEnumerable().GroupBy(x => new { rowno = x.Field<object>("wrf_row") }).Select(g => g.OrderBy(r => r.Field<object>("wrf_id")).First());
                DataTable dtRow = dtFilter.CopyToDataTable();

                int rowno = 0;
                TableRow tr = null;
                TableCell tc = null;
                foreach (DataRow drfilterrow in dtRow.Rows)
                {
                    // Convert.ToInt32 throws on a non-numeric wrf_row, which aborts building
                    // through the catch.
                    int itrow = Convert.ToInt32(drfilterrow["wrf_row"].ToString());

                    // Fetches every filter definition sharing this row number from the full table,
                    // in its row order.
                    DataRow[] drFilterColoumn = dt.Select("wrf_row=" + itrow);

                    // rowno starts at 0, so the first representative with a non-zero row number
                    // opens the first TableRow. The finished previous row is added only at this
                    // point, and the last row is added after the loop.
                    if (itrow != rowno)
                    {
                        if (tr != null)
                        {
                            tblReportFIlterSetting.Rows.Add(tr);
                        }
                        tr = new TableRow();
                    }

                    // A single cell receives all the controls of this row, laid out inline.
                    tc = new TableCell();

                    // colNo increases for every definition and every created control within the
                    // row, so the IDs in one row never repeat.
                    int colNo = 0;
                    foreach (DataRow datarow in drFilterColoumn)
                    {
                        #region Initial->
                        string caption = datarow["wrf_caption"].ToString();
                        string type = datarow["wrf_type"].ToString();
                        string script = datarow["wrf_script"].ToString();
                        string Display_Field_name = datarow["wrf_display_field_name"].ToString();
                        string Value_Field_Name = datarow["wrf_value_field_name"].ToString();
                        string LocalVaribaleName = datarow["wrf_local_variable_name"].ToString();

                        int width = Convert.ToInt32(datarow["wrf_control_width"].ToString());
                        int suffix_space_count = Convert.ToInt32(datarow["wrf_suffics_space_count"].ToString());
                        colNo += 1;
                        // Example: report 12, row 3, PageUniqueId "p7" give "12_3p7", and a
                        // dropdown created at colNo 3 gets the ID "ddl_12_3p7_3".
                        string controlID= reportid.ToString() + "_"+ itrow.ToString()+UniquePageIdControl.PageUniqueId;
                        // Defaults to an empty table, so a definition without a script yields a
                        // dropdown with no bound items.
                        DataTable dtfiltervalue = new DataTable();                        
                        

                        // Each "$name" placeholder (variable name in lower case) is replaced by
                        // that variable's value, with backslashes doubled and single quotes
                        // doubled. Example: "where c_id=$companyid" with CompanyId=5 becomes
                        // "where c_id=5".
                        if (script.Trim().Length > 0)
                        {
                            foreach (Tuple<string, object> t in UniquePageIdControl.ScreenVariable)
                            {
                                // Contains is case-sensitive, so only lower-case placeholders in
                                // the script are substituted.
                                if (script.Contains("$" + t.Item1.ToLower()))
                                {
                                        script = script.Replace("$" + t.Item1.ToLower(), t.Item2.ToString().Replace("\\", "\\\\").Replace("'", "''"));                                    
                                }
                            }
                            // The substituted script runs as a query whose result feeds the
                            // dropdown items.
                            dtfiltervalue = QueryExecuteObject.dataTable(script);
                        }
                        #endregion ->Initial                        
                        #region Caption -> Label
                        // A caption adds a label before the control and uses up one colNo.
                        if (!caption.Trim().Equals(""))
                        {
                            colNo += 1;
                            Label lbl = new Label();
                            // Labels share the "lbl_" prefix with spacers; they differ only by
                            // colNo.
                            lbl.ID = "lbl_" + controlID + "_" + colNo.ToString();
                            lbl.Visible = true;
                            lbl.Text = caption;
                            lbl.CssClass = "marginval";
                            tc.Controls.Add(lbl);
                        }
                        #endregion ->Caption
                        #region type=DDL ->DropDownList
                        // The type is matched case-insensitively: "ddl" makes a dropdown, "dtp" a
                        // date box with a calendar, and any other type shows only the caption and
                        // spacer.
                        if (type.ToLower().Equals("ddl"))
                        {
                            colNo += 1;
                            DropDownList ddl = new DropDownList();
                            ddl.ID = "ddl_" + controlID + "_" + colNo.ToString();
                            ddl.Width = width;
                            ddl.Height = 30;
                            ddl.CssClass = "btn btn-default dropdown-toggle marginval";

                            // Binds only when the script returned a result with columns; the
                            // display and value field names must be columns of that result, or
                            // DataBind throws.
                            if (dtfiltervalue.Columns.Count > 0)
                            {
                                ddl.AppendDataBoundItems = true;
                                ddl.DataTextField = Display_Field_name;
                                ddl.DataValueField = Value_Field_Name;
                                ddl.DataSource = dtfiltervalue;
                                ddl.DataBind();

                                // Preselects the item whose value equals the current screen
                                // variable. If none matches, FindByValue returns null, IndexOf
                                // returns -1, and setting -1 clears the selection.
                                ddl.SelectedIndex = ddl.Items.IndexOf(ddl.Items.FindByValue(UniquePageIdControl.getScreenVariableValue(LocalVaribaleName).ToString()));
                            
                            }
                            // Stores (screen variable name, control ID, control);
                            // ImageButton_Click finds the control by this ID and writes its value
                            // back under this variable name.
                            UniquePageIdControl.ReportFilterControl.Add(Tuple.Create(LocalVaribaleName, ddl.ID, (object)ddl));
                            tc.Controls.Add(ddl);
                        }
                        else if (type.ToLower().Equals("dtp"))
                        {
                            // A date filter uses two colNo slots, one for the text box and one for
                            // its calendar extender.
                            colNo += 1;

                            TextBox txt = new TextBox();
                            txt.Width = width ;
                            // The "dtpt" prefix is what ImageButton_Click checks to convert the
                            // text back to a query date.
                            txt.ID = "dtpt_" + controlID + "_" + colNo.ToString();
                            txt.CssClass = "marginval txtstyle1 black";
                            // Shows the stored date with the month as a name; the View button
                            // converts it back with ChangeAsInMDY.
                            txt.Text = webcommon.dateSwitch(UniquePageIdControl.getScreenVariableValue(LocalVaribaleName).ToString(), webcommon.dateFormatSwitch.ChangeMonthAsMMM);
                            tc.Controls.Add(txt);
                            UniquePageIdControl.ReportFilterControl.Add(Tuple.Create(LocalVaribaleName, txt.ID, (object)txt));

                            colNo += 1;
                            CalendarExtender calExtender = new CalendarExtender();
                            calExtender.ID = "dtp_" + controlID + "_" + colNo.ToString();
                            // The calendar writes picked dates as day/month/year into the text
                            // box.
                            calExtender.Format = "dd/MM/yyyy";
                            calExtender.CssClass = "red";
                            // Attaches the popup calendar to the text box by its server ID, so the
                            // box must be added to the same container first.
                            calExtender.TargetControlID = txt.ID;
                            tc.Controls.Add(calExtender);
                        }
                        #endregion Type=DDL
                        #region Space
                        // Spacer example: a count of 3 produces "&emsp;&emsp;&emsp;", which
                        // renders as three wide spaces after the control.
                        if (suffix_space_count > 0)
                        {
                            colNo += 1;
                            Label lblspaceseperator = new Label();
                            lblspaceseperator.ID = "lbl_" + controlID + "_" + colNo.ToString();
                            lblspaceseperator.CssClass = "marginval";
                            lblspaceseperator.Text = string.Concat(Enumerable.Repeat("&emsp;", suffix_space_count));
                            tc.Controls.Add(lblspaceseperator);
                        }
                        #endregion
                    }

                    // The cell is attached after all of the row's controls have been added to it.
                    tr.Cells.Add(tc);

                    // Remembers the row just built so the next representative opens a new
                    // TableRow.
                    rowno = itrow;
                }
                
                    //View Button
                    if(tc != null) {
                        // The View button goes into the last cell built, that is, the cell of the
                        // last filter row.
                        ImageButton btn = new ImageButton();
                        btn.Height = 30;
                        btn.AlternateText = "View";
                        btn.CssClass = "btn btn-warning pull-right marginval";
                        btn.ImageUrl = "~/assets/img/filtertext.png";
                        // Kept as the fixed ID "btnView" because the auto-load script matches it
                        // and ImageButton_Click dispatches on it.
                        btn.ID = "btnView";
                        // The handler is attached on every request as the button is recreated,
                        // which is what lets its postback click be raised.
                        btn.Click += new ImageClickEventHandler(ImageButton_Click);
                        tc.Controls.Add(btn);
                        tr.Cells.Add(tc);
                    }

                    // The loop adds each row only when the next one starts, so the final row is
                    // added here.
                    if (tr != null)
                    {
                        tblReportFIlterSetting.Rows.Add(tr);
                    }

                
            }
            else { btnSetting.Visible = false; }
        }
        catch (Exception Ex)
        {
            // A parsing or query failure leaves the filter table partly built; the error is only
            // logged.
            Log.writeLog(Ex);
        }
    }

    /// <summary>
    /// Loads every definition table for the report, runs the report query, builds the columns,
    /// binds the three grids, applies styling, then hides columns. All results are kept in
    /// UniquePageIdControl for later postbacks.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            // Runs only on the first request; on postbacks the grids and tables are reused from
            // UniquePageIdControl.
            if (!this.Page.IsPostBack)
            {
                long reportid= long.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString());

                // Fresh grids are created per report load; they are never rendered here and serve
                // as parallel copies whose rows line up with gvReportDetail.
                UniquePageIdControl.OrginalPageGridView = new GridView();
                UniquePageIdControl.PageGridView = new GridView();

                UniquePageIdControl.ReportHeaderDataTable = QueryExecuteObject.dataTable(webcommon.reportHeaderSelectQuery+ " and wrh_id="+reportid);
                // Ordered by display order, so columns built from it follow that order within each
                // visibility group.
                UniquePageIdControl.ReportDetailDataTable = QueryExecuteObject.dataTable(webcommon.reportDetailSelectQuery + " where wrd_wrh_id=" + reportid+" order by wrd_display_order");
                // A copy is passed by ref into the report query, which may change it; the result
                // is then stored back as the detail table.
                DataTable dt_ReportDetailValue = UniquePageIdControl.ReportDetailDataTable.Copy();
                UniquePageIdControl.ReportLinkPageDataTable = QueryExecuteObject.dataTable(webcommon.linkReportSelectQuery + " where wlr_wrh_id=" + reportid + " order by wlr_id");
                UniquePageIdControl.ReportGridColumnGroupHeaderDataTable = QueryExecuteObject.dataTable(webcommon.reportColumnGroupHeaderSelectQuery + " where wcgh_wrh_id=" + reportid + " order by wcgh_order");
                // The report id is substituted for the "@reportid" token in the query text.
                UniquePageIdControl.ReportGridPropertiesDataTable  = QueryExecuteObject.dataTable(webcommon.reportGridPropertiesSettingSelectQuery.Replace("@reportid", UniquePageIdControl.getScreenVariableValue("ReportId").ToString()));

                DataTable dt_ReportColumnValueStatementStyle = webcommon.ReportDataTableStatementStyleColors();
                DataTable dt_OrgionalReportResult = new DataTable();

                // Returns the table shown in the grid and fills, by ref, the original result, the
                // adjusted column details and the per-cell style rows.
                UniquePageIdControl.ReportResultDataTable = webcommon.executeReportQuery(reportid, 
                     UniquePageIdControl.ScreenVariable, 
                     ref dt_OrgionalReportResult,
                     ref dt_ReportDetailValue,
                     ref dt_ReportColumnValueStatementStyle                                          
                    );

                UniquePageIdControl.ReportColumnStatementStyleColors=dt_ReportColumnValueStatementStyle;
                UniquePageIdControl.ReportDetailDataTable=dt_ReportDetailValue;
                
                

                // Clone copies the structure and Merge copies the rows, giving a separate table
                // that search always starts from, whatever ReportResultDataTable later becomes.
                UniquePageIdControl.OrgionalReportResultDataTable    = dt_OrgionalReportResult.Clone();
                UniquePageIdControl.OrgionalReportResultDataTable.Merge(dt_OrgionalReportResult);
                // Starts as an empty clone, so GridViewColumnAdded can query it even when the
                // report has no links.
                UniquePageIdControl.ReportLinkPageGroupDataTable = UniquePageIdControl.ReportLinkPageDataTable.Clone();
                if (UniquePageIdControl.ReportLinkPageDataTable.Rows.Count > 0)
                {
                    // One row per linked column (same column id, caption and field name), keeping
                    // the lowest wlr_id. A column with several link targets therefore appears
                    // once, and GridViewColumnAdded only asks whether a column links at all.
                    var distinctrows = from row in UniquePageIdControl.ReportLinkPageDataTable.AsEnumerable() group row by new { wrdid = row.Field<Object>("wlr_wrd_id"), caption= row.Field<Object>("wrd_caption"), fieldname= row.Field<Object>("wrd_field_name") } into grows select grows.OrderBy(r => r.Field<object>("wlr_id")).First() ;
                    UniquePageIdControl.ReportLinkPageGroupDataTable= distinctrows.CopyToDataTable();
                }
                
                // Only visible columns can be searched. If no column is visible, CopyToDataTable
                // throws on the empty selection and the catch skips the rest of binding.
                DataTable dt_ReportDetail = UniquePageIdControl.ReportDetailDataTable.Select("wrd_visible=1").CopyToDataTable();
                ddlSearchField.DataSource = dt_ReportDetail;
                ddlSearchField.DataTextField = "wrd_caption";
                ddlSearchField.DataValueField = "wrd_field_name";
                ddlSearchField.DataBind();

                
                // Must run before binding, since it defines the columns of all three grids and
                // returns the indexes to hide afterwards.
                List<int> hiddencolumnindexes = GridViewColumnAdded();

                
                // The original grid carries the extra rowid and row-flag columns, so its cells can
                // be read by index for any displayed row.
                UniquePageIdControl.OrginalPageGridView.DataSource = UniquePageIdControl.ReportResultDataTable;
                UniquePageIdControl.OrginalPageGridView.DataBind();
                
                gvReportDetail.DataSource = UniquePageIdControl.ReportResultDataTable;
                gvReportDetail.DataBind();


                UniquePageIdControl.PageGridView.DataSource  = UniquePageIdControl.ReportResultDataTable;
                UniquePageIdControl.PageGridView.DataBind();


                // Styling reads helper cells from OrginalPageGridView row by row, so all grids
                // must be bound to the same data first.
                setGridViewRowColor();

                // Hidden indexes were taken from OrginalPageGridView. They line up with the other
                // two grids because its extra columns come only at the end.
                foreach(int index in hiddencolumnindexes)
                {
                    gvReportDetail.Columns[index].Visible = false;
                    UniquePageIdControl.PageGridView.Columns[index].Visible = false;
                }

                // Row 0 of the header table is read, so a report id without a header row throws
                // here and the title stays empty.
                lblreporttitle.Text = UniquePageIdControl.ReportHeaderDataTable.Rows[0]["wrh_name"].ToString();
                lblreportsubtitle.Text = webcommon.getReportSubTitle(Int64.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString()), 
                    UniquePageIdControl.ScreenVariable);
            }
        }
        catch (Exception Ex) { Log.writeLog(Ex); 
        }
    }

    /// <summary>
    /// Rebuilds the column set of all three grids from the detail table and returns the column
    /// indexes to hide. Visible columns come first; the first column is followed by GroupColumn and
    /// IsGroupRow. Only the original grid gets rowid, IsGroupTotalRow and IsTotalRow at the end.
    /// Also sets the grid's minimum width from the visible column widths.
    /// </summary>
    private List<int> GridViewColumnAdded()
    {
        
        gvReportDetail.Columns.Clear();
        UniquePageIdControl.PageGridView.Columns.Clear();
        UniquePageIdControl.OrginalPageGridView.Columns.Clear();

        // blactgroup records whether any grouping rows exist; without them the GroupColumn is
        // hidden.
        DataRow[] drgroup = UniquePageIdControl.ReportResultDataTable.Select("IsGroupRow=1");
        bool blactgroup = drgroup.Length > 0;
        int gridviewpixellengths =0;
        List<int> hiddencolumnindexes = new List<int>();
        // Sorting by wrd_visible descending puts visible columns before hidden ones, so the hidden
        // ones end up at the tail of the grid.
        DataRow[] drSortVisibleGrid = UniquePageIdControl.ReportDetailDataTable.Select("", "wrd_visible desc");
        foreach (DataRow dr in drSortVisibleGrid)
        {
            bool blGridLink = false;
            string celltype = dr["wrd_field_datatype"].ToString();
            string fieldname = dr["wrd_field_name"].ToString();
            string caption = dr["wrd_caption"].ToString();
            int cellwidth = Convert.ToInt32(dr["wrd_column_width"].ToString());
            // Convert.ToBoolean on these strings accepts only true/false text, not 1/0.
            bool blVisible = Convert.ToBoolean(dr["wrd_visible"].ToString());
            bool blHideEmptyZero = Convert.ToBoolean(dr["wrd_hide_empty_zero"].ToString());

            if (blVisible)
            {
                // Only visible columns count toward the width used for the grid's minimum width
                // below.
                gridviewpixellengths += cellwidth;
            }

            // Check Hyper Linking
            if (UniquePageIdControl.ReportLinkPageGroupDataTable != null)
            {
                // A column is a link when its field name appears among the grouped link
                // definitions.
                DataRow[] drLinkReport = UniquePageIdControl.ReportLinkPageGroupDataTable.Select("wrd_field_name='" + fieldname + "'");
                if (drLinkReport.Length > 0)
                {
                    blGridLink = true;
                }
            }
            bool blAdd = true;
            //Hide Empty if empty set true
            if (blHideEmptyZero)
            {
                DataRow[] drfind = null;
                if (celltype.ToLower().Equals("string"))
                {
                    // String columns are kept only if some row is non-blank after trimming.
                    drfind = UniquePageIdControl.ReportResultDataTable.Select("trim(" + fieldname + ")<>''");
                }
                else
                {
                    // Other columns are kept only if some value is greater than zero. Example:
                    // values 0, -3 and 0 drop the column, while 0 and 2 keep it.
                    drfind = UniquePageIdControl.ReportResultDataTable.Select(fieldname + ">0");
                }
               
                // When the column is dropped, no field is added for it.
                blAdd = drfind.Length>0;
            }

            if (blAdd)
            {
                if (blGridLink)
                 {
                // A link column becomes a ButtonField; its CommandName is the field name, which
                // gvReportDetail_RowCommand passes on to pick the link target.
                ButtonField buttonField = new ButtonField();
                buttonField.ButtonType = ButtonType.Link;
                buttonField.DataTextField = fieldname;
                if (celltype.ToLower().Equals("double"))
                {
                    // Double columns are right-aligned, in both link and plain form.
                    buttonField.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                }
                buttonField.HeaderText = caption;
                buttonField.ItemStyle.Width = Unit.Pixel(cellwidth);
                buttonField.HeaderStyle.CssClass = "gridcaption-align";
                buttonField.CommandName = fieldname;
                gvReportDetail.Columns.Add(buttonField);

                // The same field object is added to all three grids, so their column positions
                // match.
                UniquePageIdControl.PageGridView.Columns.Add(buttonField);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(buttonField);
                }
                else
                {
                BoundField boundField = new BoundField();
                boundField.DataField = fieldname;
                if (celltype.ToLower().Equals("double"))
                {
                    boundField.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                }
                boundField.HeaderText = caption;
                boundField.ItemStyle.Width = Unit.Pixel(cellwidth);
                boundField.HeaderStyle.CssClass = "gridcaption-align";
                gvReportDetail.Columns.Add(boundField);

                UniquePageIdControl.PageGridView.Columns.Add(boundField);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(boundField);
               }
            }
            // The index of the column just added, counted in the original grid, which is also the
            // index in the other two.
            int visibleindex = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
            if (!blVisible)
            {
                hiddencolumnindexes.Add(visibleindex);
            }
            // Right after the first column is added, GroupColumn and IsGroupRow are inserted at
            // indexes 1 and 2. setGridViewRowColor relies on this when it hides cell 1 and spans
            // cell 0.
            if (visibleindex.Equals(0))
            {
                BoundField boundField = new BoundField();
                boundField.DataField = "GroupColumn";
                boundField.HeaderText = "GroupColumn";
                gvReportDetail.Columns.Add(boundField);
                UniquePageIdControl.PageGridView.Columns.Add(boundField);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(boundField);
                visibleindex = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
                // The group caption column stays visible only when the result holds grouping rows.
                if (!blactgroup)
                {
                    hiddencolumnindexes.Add(visibleindex);
                }
               
                boundField = new BoundField();
                boundField.DataField = "IsGroupRow";
                boundField.HeaderText = "IsGroupRow";
                gvReportDetail.Columns.Add(boundField);
                UniquePageIdControl.PageGridView.Columns.Add(boundField);
                UniquePageIdControl.OrginalPageGridView.Columns.Add(boundField);
                visibleindex = UniquePageIdControl.OrginalPageGridView.Columns.Count - 1;
                // IsGroupRow is always hidden; it is only read as a flag.
                hiddencolumnindexes.Add(visibleindex);
            }
        }

        // Example: visible widths totalling 1200 px on a 640 px screen give 1200*100/1280 = 93
        // with integer division, plus 3.5, so min-width is 96.5%.
        int screenpixelwidth = Request.Browser.ScreenPixelsWidth*2 ;
        double gridviewpercentwidth = ((gridviewpixellengths * 100) / screenpixelwidth) + 3.5; // added 3.5 extra to align V GridlinesDiv's header of grid panel

        gvReportDetail.CssClass = "table table-striped table-bordered vertical dashboardgridviewwidth";
        gvReportDetail.Style.Add("min-width", gridviewpercentwidth + "%");

        // These helper columns go only into the original grid, after all others, and are found by
        // header name with GetGridViewColumnIndex.
        BoundField rowid = new BoundField();
        rowid.HeaderText = "rowid";
        rowid.DataField = "rowid";
        UniquePageIdControl.OrginalPageGridView.Columns.Add(rowid);

        BoundField IsGroupTotalRow = new BoundField();
        IsGroupTotalRow.HeaderText = "IsGroupTotalRow";
        IsGroupTotalRow.DataField = "IsGroupTotalRow";
        UniquePageIdControl.OrginalPageGridView.Columns.Add(IsGroupTotalRow);

        BoundField IsTotalRow = new BoundField();
        IsTotalRow.HeaderText = "IsTotalRow";
        IsTotalRow.DataField = "IsTotalRow";
        UniquePageIdControl.OrginalPageGridView.Columns.Add(IsTotalRow);

        return hiddencolumnindexes;
    
    }


    /// <summary>
    /// Applies header colours from the grid properties, then for each displayed row reads the group
    /// and total flags from the same row index of OrginalPageGridView. It picks the matching
    /// GridProperties set for every cell and reformats double values with rounding, thousands
    /// separators and an optional currency symbol.
    /// </summary>
    private void setGridViewRowColor()
    {
        try
        {
            // The original and page grids are styled at the same index i, relying on the column
            // order GridViewColumnAdded built. Bold and italic are set only on the displayed grid.
            for (int i = 0; i < gvReportDetail.Columns.Count; i++)
            {
                string columnheadertext = gvReportDetail.Columns[i].HeaderText;
                // Columns are matched to detail rows by caption; if two detail rows share a
                // caption, the first one found styles both. Helper columns such as GroupColumn
                // match nothing and stay unstyled.
                DataRow[] drcolumn = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + columnheadertext + "'");
                if (drcolumn.Length > 0)
                {
                    // "CH" selects the header property set for this column id.
                    GridProperties gp = new GridProperties("CH", Convert.ToInt32(drcolumn[0]["wrd_id"].ToString()), UniquePageIdControl.ReportGridPropertiesDataTable);
                    
                    UniquePageIdControl.OrginalPageGridView.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(gp.ForeColor);
                    UniquePageIdControl.PageGridView.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(gp.ForeColor);
                    gvReportDetail.Columns[i].HeaderStyle.ForeColor = ColorTranslator.FromHtml(gp.ForeColor);

                    UniquePageIdControl.OrginalPageGridView.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(gp.BackColor);
                    UniquePageIdControl.PageGridView.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(gp.BackColor);
                    gvReportDetail.Columns[i].HeaderStyle.BackColor = ColorTranslator.FromHtml(gp.BackColor);

                    gvReportDetail.Columns[i].HeaderStyle.Font.Bold = gp.FontBold;
                    gvReportDetail.Columns[i].HeaderStyle.Font.Italic = gp.FontItalic;
                }
            }

            foreach (GridViewRow gvr in gvReportDetail.Rows)
            {
                string grouptext = "";
                string groupcaption = "";
                bool grouprow = false;
                bool isgrouptotalrow = false;
                bool istotalrow = false;
                //Group Row
                int columnindex = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView,"GroupColumn");

                grouptext = UniquePageIdControl.OrginalPageGridView.Rows[gvr.RowIndex].Cells[columnindex].Text;
                // An empty value renders as "&nbsp;" in a GridView cell, so it is mapped back to
                // an empty string.
                grouptext = grouptext.Equals("&nbsp;") ? "" : grouptext;
                groupcaption = (grouptext.Trim().Length > 0) ? grouptext : "";

                columnindex = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView, "IsGroupRow");
                grouptext = UniquePageIdControl.OrginalPageGridView.Rows[gvr.RowIndex].Cells[columnindex].Text;
                grouptext = grouptext.Equals("&nbsp;") ? "" : grouptext;
                // An empty flag counts as "false", so Convert.ToBoolean gets a value it accepts.
                grouptext = grouptext.Trim().Length.Equals(0) ? "false" : grouptext;
                grouprow = Convert.ToBoolean(grouptext);

                

                columnindex = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView, "IsGroupTotalRow");
                grouptext = UniquePageIdControl.OrginalPageGridView.Rows[gvr.RowIndex].Cells[columnindex].Text;
                grouptext = grouptext.Equals("&nbsp;") ? "" : grouptext;
                grouptext = grouptext.Trim().Length.Equals(0) ? "false" : grouptext;
                isgrouptotalrow = Convert.ToBoolean(grouptext);
                

                columnindex = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView, "IsTotalRow");
                grouptext = UniquePageIdControl.OrginalPageGridView.Rows[gvr.RowIndex].Cells[columnindex].Text;
                grouptext = grouptext.Equals("&nbsp;") ? "" : grouptext;
                grouptext = grouptext.Trim().Length.Equals(0) ? "false" : grouptext;
                istotalrow = Convert.ToBoolean(grouptext);

                // A caption on a row that is not a grouping row leaves cell 0 single-width and
                // hides cell 1, the GroupColumn cell.
                if (!groupcaption.Trim().Equals("") && !grouprow)
                {
                    gvr.Cells[0].ColumnSpan = 1;
                    gvr.Cells[1].Visible = false;
                    groupcaption = "";
                }
                else if (!groupcaption.Trim().Equals(""))
                {                    
                    if (grouprow)
                    {
                        // Row-wide group style uses property set "GRP" with column id 0.
                        GridProperties group = new GridProperties("GRP", 0, UniquePageIdControl.ReportGridPropertiesDataTable);
                        
                        // A grouping row's first cell spans the whole row, or only itself when the
                        // row is also a group total, so the total's value cells stay visible
                        // beside it.
                        gvr.Cells[0].ColumnSpan = (isgrouptotalrow ? 1 : gvr.Cells.Count);
                        gvr.Cells[0].ForeColor = ColorTranslator.FromHtml(group.ForeColor);
                        gvr.Cells[0].Font.Bold = group.FontBold;
                        gvr.Cells[0].Font.Italic = group.FontItalic;
                        gvr.Cells[0].Font.Underline = false;
                        gvr.Cells[0].BackColor = ColorTranslator.FromHtml(group.BackColor);

                        for (int i = 1; i < gvr.Cells.Count; i++)
                        {
                            gvr.Cells[i].Visible = isgrouptotalrow;
                        }

                        // Hides the GroupColumn on the displayed grid once any grouping row is
                        // styled.
                        gvReportDetail.Columns[1].Visible = false;
                    }
                }

                int icolindex = -1;
                columnindex = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView, "rowid");
                grouptext = UniquePageIdControl.OrginalPageGridView.Rows[gvr.RowIndex].Cells[columnindex].Text;
                int Rowid = 0;
                // rowid ties the displayed row to the per-cell style rows; TryParse leaves 0 when
                // the cell is empty or not numeric.
                Int32.TryParse(grouptext, out Rowid);
                // icolindex runs in step with the row's cells, so cell n is styled by the
                // definition of column n.
                foreach (DataControlFieldCell cell in gvr.Cells)
                {
                    icolindex += 1;
                    string columnheadertext = gvReportDetail.Columns[icolindex].HeaderText;
                    DataRow[] drcolumn = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + columnheadertext + "'");
                    if (drcolumn.Length > 0)
                    {
                        int colid= Convert.ToInt32(drcolumn[0]["wrd_id"].ToString());
                        string fieldname = drcolumn[0]["wrd_field_name"].ToString();
                        bool visible = Convert.ToBoolean(drcolumn[0]["wrd_visible"].ToString());
                        bool blHyper = false;
                        
                        GridProperties gp=null;
                        // Property set by row kind: grouping rows use "GRP", group totals "GRPT"
                        // (or "GRP" when also a grouping row), report totals "RPT", and ordinary
                        // rows "RW".
                        if (grouprow && !isgrouptotalrow)
                        {
                            gp = new GridProperties("GRP", colid, UniquePageIdControl.ReportGridPropertiesDataTable);
                        }
                        else if (isgrouptotalrow)
                        {
                            if (grouprow)
                            {
                                gp = new GridProperties("GRP", colid, UniquePageIdControl.ReportGridPropertiesDataTable);
                            }
                            else
                            {
                                gp = new GridProperties("GRPT", colid, UniquePageIdControl.ReportGridPropertiesDataTable);
                            }

                        }
                        else if(istotalrow)
                        {
                            gp = new GridProperties("RPT", colid, UniquePageIdControl.ReportGridPropertiesDataTable);
                        }
                        else
                        {
                            // Ordinary rows also get the conditional style rows matching this
                            // rowid and field, which "RW" properties combine with the column's
                            // settings.
                            DataRow[] drConditioanlSetting = UniquePageIdControl.ReportColumnStatementStyleColors.Select("rowid="+ Rowid+" and fieldname='"+ fieldname + "'");
                            gp = new GridProperties("RW", colid, UniquePageIdControl.ReportGridPropertiesDataTable, drConditioanlSetting);
                            DataRow[] drLinkReport = UniquePageIdControl.ReportLinkPageDataTable.Select("wlr_wrd_id=" + colid);
                            // Link cells keep their own fore colour, so the link colour is not
                            // overridden below.
                            if (drLinkReport.Length > 0)
                                blHyper = true;
                        }

                        if (gp!=null)
                        {

                            if(!blHyper)
                            {
                                cell.ForeColor = ColorTranslator.FromHtml(gp.ForeColor);
                            }
                            cell.Font.Bold = gp.FontBold;
                            cell.Font.Italic = gp.FontItalic;
                            cell.Font.Underline = false;
                            cell.BackColor = ColorTranslator.FromHtml(gp.BackColor);
                            
                            
                            // Example: tooltip "Over limit" on column "Amount" gives "Over limit
                            // [Amount]"; with no tooltip, the caption alone is shown.
                            cell.ToolTip = (gp.CellToolTip.Trim().Length>0 ? gp.CellToolTip+" ["+ columnheadertext+"]":columnheadertext);
                            // Blinking wraps the cell text in markup, with strike-through folded
                            // into the markup; otherwise strike-through is set as a font property.
                            if (gp.Blink.Equals(1))
                            {
                                if (gp.FontStrikeout)
                                {
                                    cell.Text = "<blink> <strike> " + cell.Text + "</strike> </blink>";
                                }
                                else
                                {
                                    cell.Text = "<blink>" + cell.Text + "</blink>";
                                }

                            }
                            else
                            {
                                if (gp.FontStrikeout)
                                {
                                    cell.Font.Strikeout = gp.FontStrikeout;
                                }
                            }
                        }
                    }
                    // The caption is taken from the rendered header cell at the same index, and it
                    // finds the number-format settings of this column.
                    string headertext = gvReportDetail.HeaderRow.Cells[icolindex].Text;
                    DataRow[] drheader = UniquePageIdControl.ReportDetailDataTable.Select("wrd_caption='" + headertext + "'");
                    if (drheader.Length > 0)
                    {
                        string datatype = drheader[0]["wrd_field_datatype"].ToString();
                        bool currencysymbol = Convert.ToBoolean(drheader[0]["wrd_currency_symbol"].ToString());
                        bool useroundoff =Convert.ToBoolean(drheader[0]["wrd_use_roundoff"].ToString());
                        int roundoff_decimal = Convert.ToInt32(drheader[0]["wrd_roundoff_decimal"].ToString());
                        
                        if (datatype.ToLower().Equals("double"))
                        {
                            grouptext = cell.Text;
                            bool bblink = grouptext.Contains("<blink>");
                            bool bstrike = grouptext.Contains("<strike>");

                            // Wrapping tags added above are removed first, so the round-off and
                            // comma helpers receive only the number.
                            if (bblink)
                            {
                                grouptext = grouptext.Replace("<blink>","").Replace("</blink>", "").Trim();
                            }

                            if (bstrike)
                            {
                                grouptext = grouptext.Replace("<strike>", "").Replace("</strike>", "").Trim();
                            }

                            
                            if (useroundoff)
                            {
                                // Example: "1234.567" with 2 decimals is rounded before the
                                // separators are added.
                                grouptext = webcommon.roundoffNumber(grouptext, roundoff_decimal);
                            }
                            grouptext = webcommon.numberWithCommaFormat(grouptext, currencysymbol);

                            // If formatting returns an empty string, the cell keeps its earlier
                            // text; otherwise the blink and strike markup is put back around the
                            // formatted number.
                            if (grouptext.Length > 0)
                            {
                                if (bblink && bstrike)
                                    {
                                        grouptext = "<blink> <strike> " + grouptext + "</strike> </blink>";
                                    }
                                if (bblink && !bstrike)
                                    {
                                        grouptext = "<blink>" + grouptext + "</blink>";
                                    }
                                cell.Text = grouptext;
                            }
                        }

                    }

                }
            }
        }
        catch (Exception ex) {
            Log.writeLog(ex);
        }
        

    }

    /// <summary>
    /// Handles a click on a link column. It finds the result row behind the clicked grid row
    /// through its rowid and redirects to the link target chosen by the column's field name.
    /// </summary>
    protected void gvReportDetail_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            // For a ButtonField, CommandArgument carries the index of the clicked grid row.
            int SelectedRow = Convert.ToInt32(e.CommandArgument);
            int colnorowid = webcommon.GetGridViewColumnIndex(this.UniquePageIdControl.OrginalPageGridView, "rowid");
            // The rowid is read from the original grid at that index, since only that grid has the
            // rowid column.
            int rowid = Convert.ToInt32(UniquePageIdControl.OrginalPageGridView.Rows[SelectedRow].Cells[colnorowid].Text);

            DataRow[] drfindrow = UniquePageIdControl.ReportResultDataTable.Select("rowid=" + rowid);
            // A rowid with no matching result row ends the click without navigating.
            if (drfindrow.Length.Equals(0))
                return;
            DataRow dr = drfindrow[0];
            // Group total and report total rows never navigate; only ordinary and grouping rows
            // build a link.
            if(!Convert.ToBoolean(dr["IsGroupTotalRow"].ToString())&& !Convert.ToBoolean(dr["IsTotalRow"].ToString()))
                {
                // e.CommandName is the clicked column's field name, set on the ButtonField in
                // GridViewColumnAdded.
                string navigateurl = webcommon.getLinkReportURL(Int64.Parse(UniquePageIdControl.getScreenVariableValue("reportid").ToString()), e.CommandName, dr,
                    UniquePageIdControl.ScreenVariable);
                // false lets the page finish its lifecycle instead of ending the response at once.
                Response.Redirect(navigateurl, false);
            }

        }
        catch(Exception ex)
        {
            Log.writeLog(ex);
        }
    }

    /// <summary>
    /// Leaves the page index as it is; no rebinding happens here.
    /// </summary>
    protected void gvReportDetail_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        
    }

    /// <summary>
    /// Left empty so that divExport.RenderControl in ExcelExport can render grid controls outside
    /// the form without raising an error.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    /// <summary>
    /// Dispatches on the clicked button: btnSearch filters the kept result in place, btnView
    /// redirects with the filter values, and btnPDF or btnExcel stream an export.
    /// </summary>
    protected void ImageButton_Click(object sender, EventArgs e)
    {
        try {

            ImageButton btn = (ImageButton)sender;
            // btnSearch is compared by reference, while btnView is found by ID, because it is
            // created dynamically on each request.
            if (btn == btnSearch)
            {
                string tosearchvalue = txtSearch.Text;
                // Search always starts from the unfiltered original result, so each new search
                // replaces the last one instead of narrowing it.
                DataTable dtresult = UniquePageIdControl.OrgionalReportResultDataTable.Clone();
                DataRow[] drsearchresult;
                if (!tosearchvalue.Equals(""))
                {
                    // The column to search is the field name chosen in ddlSearchField, which lists
                    // only visible columns.
                    DataColumn dtc = UniquePageIdControl.OrgionalReportResultDataTable.Columns[ddlSearchField.SelectedItem.Value];

                    string firstcharacter = tosearchvalue.Substring(0, 1);
                    string lastcharacter = tosearchvalue.Substring(tosearchvalue.Length - 1, 1);

                    if (dtc.DataType == typeof(string))
                    {
                        // For text columns, a value starting or ending with % becomes a LIKE
                        // pattern. Example: "Smi%" matches values that begin with Smi, while
                        // "Smith" alone matches only an exact value. Single quotes are doubled for
                        // the filter syntax.
                        if (firstcharacter.Equals("%") || lastcharacter.Equals("%"))
                        {
                            drsearchresult = UniquePageIdControl.OrgionalReportResultDataTable.Select(ddlSearchField.SelectedItem.Value + " like '" + tosearchvalue.Replace("'", "''") + "'");

                        }
                        else
                        {
                            drsearchresult = UniquePageIdControl.OrgionalReportResultDataTable.Select(ddlSearchField.SelectedItem.Value + "='" + tosearchvalue.Replace("'", "''") + "'");
                        }
                    }
                    else
                    {
                        // Non-text values without a leading =, < or > get "=" prepended. Example:
                        // Amount with "100" gives "Amount=100", and ">=500" gives "Amount>=500".
                        if (!("=<>".Contains(firstcharacter)))
                        {
                            tosearchvalue = "=" + txtSearch.Text;

                        }
                        drsearchresult = UniquePageIdControl.OrgionalReportResultDataTable.Select(ddlSearchField.SelectedItem.Value + tosearchvalue);
                    }

                }
                else
                    drsearchresult = UniquePageIdControl.OrgionalReportResultDataTable.Select("");

                // With no match, dtresult stays as the empty clone, because CopyToDataTable throws
                // on an empty array.
                if (drsearchresult.Length > 0)
                {
                    dtresult = drsearchresult.CopyToDataTable();
                }

                DataTable dtReportDetails = UniquePageIdControl.ReportDetailDataTable;

                // Group rows are generated again for the filtered rows; dtresult is passed by ref
                // and replaced with the grouped table.
                webcommon.GenerateGroupRow(Int64.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString()), ref dtReportDetails, ref dtresult);

                // Search then repeats BindGrid's order: columns, binding of all three grids,
                // styling, and hiding columns last.
                UniquePageIdControl.ReportResultDataTable = dtresult;

                List<int> hiddencolumnindexes= GridViewColumnAdded();
                
                UniquePageIdControl.OrginalPageGridView.DataSource = dtresult;
                UniquePageIdControl.OrginalPageGridView.DataBind();

                UniquePageIdControl.PageGridView.DataSource = dtresult;
                UniquePageIdControl.PageGridView.DataBind();

                gvReportDetail.DataSource = dtresult;
                gvReportDetail.DataBind();

                setGridViewRowColor();

                foreach (int index in hiddencolumnindexes)
                {
                    gvReportDetail.Columns[index].Visible = false;
                    UniquePageIdControl.PageGridView.Columns[index].Visible = false;
                }

            }
            else if(btn.ID.Equals("btnView"))
            {
                // Rebuilds the variable list sent to the next page: values of the filter controls
                // first, then every remaining screen variable.
                UniquePageIdControl.ScreenVariableWithFilterValue.Clear();
                foreach (Tuple<string, string, object> t in UniquePageIdControl.ReportFilterControl)
                {
                    // FindControl locates the recreated filter control by the ID stored when it
                    // was built on this request.
                    var wc = tblReportFIlterSetting.FindControl(t.Item2);
                    if (wc.ID.Equals(t.Item2))
                    {
                        if (wc is DropDownList)
                        {
                            DropDownList ddl = (DropDownList)wc;
                            UniquePageIdControl.ScreenVariableWithFilterValue.Add(Tuple.Create(t.Item1, (object)ddl.SelectedValue));
                        }
                        else if (wc is TextBox && (wc.ID.ToLower().Contains("dtpt")))
                        {
                            TextBox dtp = (TextBox)wc;
                            // Converts the displayed date back to month-day-year text for the
                            // query string.
                            string value = webcommon.dateSwitch(dtp.Text, webcommon.dateFormatSwitch.ChangeAsInMDY);
                            UniquePageIdControl.ScreenVariableWithFilterValue.Add(Tuple.Create(t.Item1,(object)value));
                        }
                        else if (wc is TextBox)
                        {
                            TextBox txt = (TextBox)wc;
                            UniquePageIdControl.ScreenVariableWithFilterValue.Add(Tuple.Create(t.Item1, (object)txt.Text));
                        }
                    }
                }

                // Screen variables with no filter control are carried over unchanged. Example:
                // ScreenVariable {ReportId=7, CompanyId=2} and filter {CompanyId=5} give
                // CompanyId=5 and ReportId=7.
                foreach (Tuple<string, object> fs in UniquePageIdControl.ScreenVariable)
                {
                    bool blfind = false;
                    foreach (Tuple<string, object> fsv in UniquePageIdControl.ScreenVariableWithFilterValue) {
                        if (fsv.Item1.Equals(fs.Item1))
                        {
                            blfind = true;
                            break;
                        }

                    }

                    if (!blfind)
                    {
                        UniquePageIdControl.ScreenVariableWithFilterValue.Add(Tuple.Create(fs.Item1, fs.Item2));
                    }
                }

                // The new values reach the report through the URL; on that GET, Page_Load reads
                // them back as screen variables.
                string reportpageopenurl = webcommon.getOpenFromMenuReportURL(Int64.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString()),
                    UniquePageIdControl.ScreenVariableWithFilterValue, true
                    );

                // An empty URL leaves the user on the current page.
                if(reportpageopenurl.Trim().Length>0)
                {
                    Response.Redirect(reportpageopenurl, false);
                }

            }
            else if (btn.ID.Equals("btnPDF") || btn.ID.Equals("btnExcel"))
            {
                // The export needs a grid from an earlier first-request load; if it is missing,
                // the export stops here.
                GridView grdReport = UniquePageIdControl.PageGridView;

                if (grdReport == null)
                {
                    return;
                }
                long reportid = Int64.Parse(UniquePageIdControl.getScreenVariableValue("ReportId").ToString());
                long companyid =long.Parse(UniquePageIdControl.getScreenVariableValue("CompanyId").ToString());
                string dtpFromDate = UniquePageIdControl.getScreenVariableValue("FromDate").ToString();
                string dtpToDate = UniquePageIdControl.getScreenVariableValue("ToDate").ToString();
                // The exported rows come from the current result table, so a search applied
                // beforehand also shapes the export.
                DataTable dtReportInformation = UniquePageIdControl.ReportResultDataTable;
                
                // Only visible columns are exported, in display order; their count sets the
                // colspan of the title row.
                DataTable dt = QueryExecuteObject.dataTable(webcommon.reportDetailSelectQuery + " where wrd_visible=1 and wrd_wrh_id=" + reportid + " order by wrd_display_order");
                
                StringBuilder sb = new StringBuilder();
                sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                sb.Append("<tr><td align='center' style='background-color: #2262a5;color:#fff; font-size:17px;font-weight:bold;' colspan ='"+dt.Rows.Count+"'><b>" + webcommon.getReportTitle(reportid) + "</b></td></tr>");
                sb.Append("</table>");
                string companyname = webcommon.getCompanyName(companyid);
                if (companyname == null)
                    companyname = "";
                if (dtpFromDate == null)
                    dtpFromDate = "";
                if (dtpToDate == null)
                    dtpToDate = "";

                // The company and date line appears only when at least one of the three values is
                // non-empty.
                if (!companyname.Trim().Equals("") || !dtpFromDate.Trim().Equals("") || !dtpToDate.Trim().Equals(""))
                {
                    sb.Append("<table>");
                    sb.Append("<tr>");
                    if (!(companyname.Trim().Equals("")))
                    {
                        sb.Append("<td colspan='2'><b> Company Name : </b></td>");
                        sb.Append("<td colspan='5'>" + webcommon.getCompanyName(companyid) + "</td>");
                    }
                    if (!(dtpFromDate.Trim().Equals("")))
                    {
                        sb.Append("<td colspan='2'><b> From Date : </b>" + dtpFromDate + "</td>");
                    }
                    if (!(dtpToDate.Trim().Equals("")))
                    {
                        sb.Append("<td colspan='2'><b> To Date : </b>" + dtpToDate + "</td>");
                    }
                    sb.Append("</tr>");
                    sb.Append("</table>");
                }
                if (!(lblreportsubtitle.Text.Equals("")))
                {
                    sb.Append("<table>");
                    sb.Append("<tr>");
                    sb.Append("<td colspan = '5'><b>" + lblreportsubtitle.Text + "</b></td>");
                    sb.Append("</tr>");
                    sb.Append("</table>");
                }
                sb.Append("<table border = '1'>");

                string headercellsetting = UniquePageIdControl.ReportHeaderDataTable.Rows[0]["wrh_header_cell_setting"].ToString();
                if(!headercellsetting.Equals(""))
                {
                    // The header setting is a comma-separated list of "colspan~caption" entries.
                    // Example: "2~Sales,3~Costs" gives one cell spanning 2 columns and one
                    // spanning 3.
                    string[] pdfcellwidthsetting = headercellsetting.Split(',');
                    sb.Append("<tr>");
                    for(int i=0;i< pdfcellwidthsetting.Length; i++)
                    {
                        string[] cellwidthsetting = pdfcellwidthsetting[i].Split('~');
                        string colspan = cellwidthsetting[0];
                        string caption = cellwidthsetting[1];

                        sb.Append("<td align='center' style='background-color: #2262a5; color:#fff; font-size:17px;font-weight:bold;' colspan ='" + colspan + "'><b>" + caption + "</b></td>");
                    }
                    sb.Append("</tr>");
                }

                sb.Append("<tr>");
                foreach (DataRow dtCaptions in dt.Rows)
                {
                    sb.Append("<th style = 'background-color: #4e6893;color:#ffffff;font-weight:bold'>");
                    sb.Append(dtCaptions["wrd_caption"].ToString());
                    sb.Append("</th>");
                }
                sb.Append("</tr>");
                bool boldrow = false;
                bool istotalrow = false;
                bool isgrouptotalrow = false;

                // Each result row becomes one table row, styled by its group, group-total and
                // report-total flags.
                foreach (DataRow dtRow in dtReportInformation.Rows)
                {
                    boldrow = Convert.ToBoolean(dtRow["IsGroupRow"].ToString());
                    string groupingcaption = dtRow["GroupColumn"].ToString();
                    isgrouptotalrow = Convert.ToBoolean(dtRow["IsGroupTotalRow"].ToString());
                    // DataRow lookups by column name ignore case, so "istotalrow" finds
                    // IsTotalRow.
                    istotalrow = Convert.ToBoolean(dtRow["istotalrow"].ToString());
                        sb.Append("<tr>");
                    // A grouping row with a caption gets one caption cell spanning every visible
                    // column, or only one column when it is also a group total.
                    if (boldrow && groupingcaption.Trim().Length>0)
                    {
                        
                        
                        DataRow[] drvisible = dt.Select("wrd_visible=1");
                        sb.Append("<td style = 'background-color: #C0C0C0;color:#fff;font-weight:bold' colspan = '" + (isgrouptotalrow ? 1 : drvisible.Length) + "'><b>" + groupingcaption + "</b></td>");
                        if (isgrouptotalrow)
                        {
                            foreach (DataRow dtCaptions in dt.Rows)
                            {


                                string totalcaption = dtCaptions["wrd_total_caption"].ToString().Trim();
                                string datatype = dtCaptions["wrd_field_datatype"].ToString();
                                bool currencysymbol = Convert.ToBoolean(dtCaptions["wrd_currency_symbol"].ToString());
                                
                                // In a group total row, only columns without a total caption get a
                                // value cell after the caption.
                                if (totalcaption.Equals(""))
                                {
                                    string value = dtRow[dtCaptions["wrd_field_name"].ToString()].ToString();
                                    sb.Append("<th style = 'background-color: #2262a5;color:#fff;font-weight:bold'>");
                                    if (datatype.ToLower().Equals("double"))
                                    {
                                        value = webcommon.numberWithCommaFormat(value, false);
                                    }
                                    sb.Append(value);
                                    sb.Append("</th>");
                                }

                            }
                        }
                        
                    }
                    else
                    {

                        foreach (DataRow dtCaptions in dt.Rows)
                        {
                            string totalcaption = dtCaptions["wrd_total_caption"].ToString().Trim();
                            string datatype = dtCaptions["wrd_field_datatype"].ToString();
                            bool currencysymbol = Convert.ToBoolean(dtCaptions["wrd_currency_symbol"].ToString());

                            string value = dtRow[dtCaptions["wrd_field_name"].ToString()].ToString();
                             if (datatype.ToLower().Equals("double"))
                            {
                                // Double values get thousands separators without a currency
                                // symbol, whatever the column's currency flag.
                                value = webcommon.numberWithCommaFormat(value, false);
                            }
                            
                                if (isgrouptotalrow)
                                {
                                    sb.Append("<th style = 'background-color: #2262a5;color:#fff;font-weight:bold'>");
                                    sb.Append(value);
                                    sb.Append("</th>");
                                }
                                else if (istotalrow)
                                {
                                    sb.Append("<th style = 'background-color: #1c4877;color:#fff;font-weight:bold'>");
                                    sb.Append(value);
                                    sb.Append("</th>");
                                }
                                else
                                {
                                    sb.Append("<td>");
                                    sb.Append(value);
                                    sb.Append("</td>");
                                }
                            
                        }
                    }
                    sb.Append("</tr>");
                }
                sb.Append("</table>");

                // The file name is the report title plus the current date and time in the server's
                // culture format.
                string filename = lblreporttitle.Text + "-" + DateTime.Now;

                if (btn == btnPDF)
                {
                    StringReader sr = new StringReader(sb.ToString());
                    // A2 paper with 10-point margins; the HTML built above is parsed into PDF
                    // elements by HTMLWorker.
                    Document pdfDoc = new Document(PageSize.A2, 10f, 10f, 10f, 10f);
                    HTMLWorker htmlparser = new HTMLWorker(pdfDoc);
                    // The writer streams the PDF directly into the response output as the document
                    // is written and closed.
                    PdfWriter.GetInstance(pdfDoc, Response.OutputStream);
                    pdfDoc.Open();
                    htmlparser.Parse(sr);
                    pdfDoc.Close();
                    Response.ContentType = "application/pdf";
                    Response.AddHeader("content-disposition", "attachment;filename=" + filename + ".pdf");
                    Response.Cache.SetCacheability(HttpCacheability.NoCache);
                    Response.Flush();
                    // Suppresses the page's own markup after the flushed PDF, so the download
                    // contains only the document.
                    Response.SuppressContent = true;
                }
                else if (btn == btnExcel)
                {
                    ExcelExport();
                }
            }
        }
        catch (Exception Ex)
        {
            Log.writeLog(Ex);
            webcommon.showAlertMessage(this, this.GetType(), Ex.Message);
        }
    }
    /// <summary>
    /// Fills the export header labels, clears the response, and streams divExport rendered as HTML
    /// under an Excel content type and .xls file name.
    /// </summary>
    public void ExcelExport()
    {
            long companyid = long.Parse( UniquePageIdControl.getScreenVariableValue("CompanyId").ToString());
            string companyname = webcommon.getCompanyName(companyid);
            string fromdate = UniquePageIdControl.getScreenVariableValue("FromDate").ToString();
            string todate = UniquePageIdControl.getScreenVariableValue("ToDate").ToString();
            lblReportType.InnerText = "Report Type:" + lblreporttitle.Text;
            lblFromDate.InnerText = "From Date:" + fromdate;
            lblToDate.InnerText = "To Date:" + todate;
            lblCompany.InnerText = "Company Name:" + companyname;
            lblReportTo.InnerText = lblreportsubtitle.Text;
            string filename = lblreporttitle.Text + "-" + DateTime.Now;
            // Clearing discards output and headers buffered so far, so only the rendered export
            // reaches the client.
            Response.Clear();
            Response.Buffer = true;
            Response.ClearContent();
            Response.ClearHeaders();
            Response.Charset = "";
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "attachment;filename=" + filename + ".xls");
            // Grid lines and a bold header are set on the displayed grid just before it is
            // rendered into the file.
            gvReportDetail.GridLines = GridLines.Both;
            gvReportDetail.HeaderStyle.Font.Bold = true;
            // Rendering divExport outside the page's normal render pass relies on the empty
            // VerifyRenderingInServerForm override.
            divExport.RenderControl(htw);
            Response.Write(sw.ToString());
            Response.Flush();
            Response.SuppressContent = true;
            // Ends the response after the flush, so none of the page's normal markup follows the
            // file.
            Response.End();
    }
    /// <summary>
    /// When the header row is created, adds one extra row of grouped captions above it, taken from
    /// the column group header definitions.
    /// </summary>
    protected void gvReportDetail_RowCreated(object sender, GridViewRowEventArgs e)
    {
        try {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Returns all rows in the table's own order, which the loading query sorted by
                // wcgh_order.
                DataRow[] drcgh = UniquePageIdControl.ReportGridColumnGroupHeaderDataTable.Select("", "");
                if (drcgh.Length > 0)
                {
                    GridViewRow gvHeaderRow = new GridViewRow(0, 0, DataControlRowType.Separator, DataControlRowState.Insert);
                    foreach (DataRow drgh in drcgh)
                    {
                        // GridProperties setting from table
                        int colid = Convert.ToInt32(drgh["wcgh_id"].ToString());
                        // Each caption spans this many columns. Example: spans 2 and 3 cover the
                        // first five columns.
                        int colspan = Convert.ToInt32(drgh["wcgh_column_span_count"].ToString());
                        string caption = drgh["wcgh_caption"].ToString();
                        
                        // "CGH" selects the property set for this group header id; its colours and
                        // font flags become inline CSS.
                        GridProperties gp = new GridProperties("CGH", colid, UniquePageIdControl.ReportGridPropertiesDataTable);
                        TableCell tc = new TableCell();
                        tc.Text = caption;
                        tc.Attributes.CssStyle["text-align"] = "center";
                        tc.Attributes.CssStyle["Border"] = "1px solid #6881c9";
                        tc.Attributes.CssStyle["font-weight"] = (gp.FontBold ? "bold" : "normal");
                        tc.Attributes.CssStyle["font-style"] = (gp.FontItalic ? "italic" : "normal");
                        tc.Attributes.CssStyle["background-color"] = gp.BackColor;
                        tc.Attributes.CssStyle["position"] = "static";
                        tc.Attributes.CssStyle["line-height"] = "0.5";
                        tc.Attributes.CssStyle["color"] = gp.ForeColor;
                        tc.ColumnSpan = colspan;
                        gvHeaderRow.Cells.Add(tc);

                        
                    }
                    // Inserted at index 0 of the grid's inner table, so the group captions appear
                    // above the normal header row.
                    gvReportDetail.Controls[0].Controls.AddAt(0, gvHeaderRow);
                }
            }
        }
        catch (Exception ex)
        {
            Log.writeLog(ex);
        }

    }

    private void ShowErrorMessageBox(string msg)
    {
        // Adds an inline alert script to the page; single quotes in the message are escaped with a
        // backslash so the JavaScript string stays intact.
        Page.Controls.Add(new LiteralControl("<script language='javascript'> window.alert(' Error : " + msg.Replace("'", "\\'") + "')</script>"));
    }
}
