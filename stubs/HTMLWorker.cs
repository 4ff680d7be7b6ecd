// Adapter, not the original: iTextSharp's HTMLWorker is served here (iTextSharp.LGPLv2.Core) under the name HtmlWorker.
namespace iTextSharp.text.html.simpleparser
{
    public class HTMLWorker : HtmlWorker
    {
        public HTMLWorker(IDocListener document) : base(document)
        {
        }
    }
}
