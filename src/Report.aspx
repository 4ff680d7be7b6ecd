<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Report.aspx.cs" Inherits="Report" EnableEventValidation="false" %>
<%@ Register Src="~/UniquePageIdControl.ascx" TagPrefix="uc" TagName="UniquePageIdControl" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report</title>
    <style>
        body { font-family: sans-serif; font-size: 13px; }
        .marginval { margin: 0 4px; }
        .gridcaption-align { text-align: center; }
        .table { border-collapse: collapse; margin-top: 8px; }
        .table td, .table th { border: 1px solid #ccc; padding: 3px 6px; }
        blink { animation: blink 1s steps(1) infinite; }
        @keyframes blink { 50% { visibility: hidden; } }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <uc:UniquePageIdControl ID="UniquePageIdControl" runat="server" />
        <input type="button" id="btnSetting" runat="server" value="Filters" onclick="var t = document.getElementById('tblReportFIlterSetting'); t.style.display = t.style.display == 'none' ? '' : 'none';" />
        <asp:Table ID="tblReportFIlterSetting" runat="server" />
        <div>
            Search <asp:DropDownList ID="ddlSearchField" runat="server" />
            <asp:TextBox ID="txtSearch" runat="server" />
            <asp:ImageButton ID="btnSearch" runat="server" AlternateText="Search" ToolTip="Search" ImageUrl="~/assets/img/search.png" OnClick="ImageButton_Click" />
            <asp:ImageButton ID="btnPDF" runat="server" AlternateText="PDF" ToolTip="PDF" ImageUrl="~/assets/img/pdf.png" OnClick="ImageButton_Click" />
            <asp:ImageButton ID="btnExcel" runat="server" AlternateText="Excel" ToolTip="Excel" ImageUrl="~/assets/img/excel.png" OnClick="ImageButton_Click" />
        </div>
        <h2><asp:Label ID="lblreporttitle" runat="server" /></h2>
        <h4><asp:Label ID="lblreportsubtitle" runat="server" /></h4>
        <div id="divExport" runat="server">
            <div id="lblReportType" runat="server"></div>
            <div id="lblFromDate" runat="server"></div>
            <div id="lblToDate" runat="server"></div>
            <div id="lblCompany" runat="server"></div>
            <div id="lblReportTo" runat="server"></div>
            <asp:GridView ID="gvReportDetail" runat="server" AutoGenerateColumns="false" OnRowCommand="gvReportDetail_RowCommand" OnRowCreated="gvReportDetail_RowCreated" OnPageIndexChanging="gvReportDetail_PageIndexChanging" />
        </div>
    </form>
</body>
</html>
