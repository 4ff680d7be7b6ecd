// The controls of Report.aspx, as its code-behind uses them.
public partial class Report
{
    protected global::UniquePageIdControl UniquePageIdControl;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSetting;
    protected global::System.Web.UI.WebControls.Table tblReportFIlterSetting;
    protected global::System.Web.UI.WebControls.DropDownList ddlSearchField;
    protected global::System.Web.UI.WebControls.TextBox txtSearch;
    protected global::System.Web.UI.WebControls.ImageButton btnSearch;
    protected global::System.Web.UI.WebControls.ImageButton btnPDF;
    protected global::System.Web.UI.WebControls.ImageButton btnExcel;
    protected global::System.Web.UI.WebControls.Label lblreporttitle;
    protected global::System.Web.UI.WebControls.Label lblreportsubtitle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExport;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblReportType;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblFromDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblToDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblCompany;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblReportTo;
    protected global::System.Web.UI.WebControls.GridView gvReportDetail;
}
