<%@ Page Language="C#" %>
<%-- Stand-in for the sign-in, which lies outside this program: it checks no password and only puts the name typed in
     into Session["UserID"], which Report.aspx asks for. --%>
<script runat="server">
    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        if (txtUserID.Text.Trim().Length == 0)
        {
            lblMessage.Text = "Enter a user name.";
            return;
        }
        Session["UserID"] = txtUserID.Text.Trim();
        lblMessage.Text = "Signed in as " + Server.HtmlEncode(txtUserID.Text.Trim()) + ". Open the report again.";
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        User <asp:TextBox ID="txtUserID" runat="server" />
        <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
        <p><asp:Label ID="lblMessage" runat="server" /></p>
    </form>
</body>
</html>
