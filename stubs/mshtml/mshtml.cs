// Stands in for the browser engine's COM interop assembly (Microsoft.mshtml), which this
// machine doesn't have: only the members of IHTMLDocument2, IHTMLSelectionObject and
// IHTMLTxtRange that the help viewer's page-search highlighting uses. Without an engine no
// document implements them, so the highlighting is skipped.

namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }

        void pasteHTML(string html);

        bool findText(string String, int count, int Flags);

        void scrollIntoView(bool fStart);
    }
}
