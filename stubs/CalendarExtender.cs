using System.Web.UI;

// Stand-in for AjaxControlToolkit's CalendarExtender, which no registry here serves: it renders the browser's own date
// picker beside its target box, and a picked date is written into that box in Format (dd, MM, yyyy).
namespace AjaxControlToolkit
{
    public class CalendarExtender : Control
    {
        public string Format { get; set; }
        public string CssClass { get; set; }
        public string TargetControlID { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            string target = NamingContainer.FindControl(TargetControlID).ClientID;
            // Fills only yyyy, MM and dd; the toolkit takes any Format.
            writer.Write("<input type=\"date\" id=\"" + ClientID + "\" class=\"" + CssClass + "\" onchange=\"var d = this.value.split('-'); "
                + "if (d.length == 3) document.getElementById('" + target + "').value = '" + Format + "'.replace('yyyy', d[0]).replace('MM', d[1]).replace('dd', d[2]);\" />");
        }
    }
}
