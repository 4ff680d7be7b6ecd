using System.Text.RegularExpressions;
using System.util;

// Adapter, not the original: iTextSharp's HTMLWorker is served here (iTextSharp.LGPLv2.Core) under the name HtmlWorker,
// which takes a cell's background only from bgcolor; this hands the CSS background-color of the page's HTML on as that.
namespace iTextSharp.text.html.simpleparser
{
    public class HTMLWorker : HtmlWorker
    {
        public HTMLWorker(IDocListener document) : base(document)
        {
        }

        public override void StartElement(string tag, INullValueDictionary<string, string> h)
        {
            Match background = Regex.Match(h["style"] ?? "", @"background-color\s*:\s*([^;]+)");
            if (background.Success)
                h["bgcolor"] = background.Groups[1].Value.Trim();
            base.StartElement(tag, h);
        }
    }
}
