using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvteRio.HelpViewer.Tests
{
    /// <summary>
    /// Writes small help files for the tests: XHTML topics with the meta tags the viewer reads.
    /// </summary>
    static class TestHelp
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hvtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Topic(string id, string title, string parent, int order, string body, params string[] keywords)
        {
            StringBuilder s = new StringBuilder();
            s.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + title + "</title>");
            s.Append("<meta name=\"Microsoft.Help.Id\" content=\"" + id + "\" />");
            s.Append("<meta name=\"Microsoft.Help.TocParent\" content=\"" + parent + "\" />");
            s.Append("<meta name=\"Microsoft.Help.TocOrder\" content=\"" + order + "\" />");
            s.Append("<meta name=\"Microsoft.Help.F1\" content=\"F1." + id + "\" />");
            foreach (string k in keywords) s.Append("<meta name=\"Microsoft.Help.Keywords\" content=\"" + k + "\" />");
            s.Append("</head><body><h1>H1 " + title + "</h1>" + body + "</body></html>");
            return s.ToString();
        }

        /// <summary>
        /// A help file with one root ("Root"), its children "Beta" (TocOrder 2) and "Alpha" (1),
        /// "Alpha child" under Alpha, and an image. A title prefix sets the file's topics apart from
        /// another sample's (titles and H1 text).
        /// </summary>
        public static string WriteSampleMshc(string folder, string fileName, string titlePrefix = "")
        {
            string path = Path.Combine(folder, fileName);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                void add(string name, string text)
                {
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text);
                }
                add("html/root.htm", Topic("root", titlePrefix + "Root", "-1", 0, "<p>Welcome to the root page</p>", "start"));
                add("html/beta.htm", Topic("beta", titlePrefix + "Beta", "root", 2, "<p>Beta text about grids and rows</p>", "letters", "beta"));
                add("html/alpha.htm", Topic("alpha", titlePrefix + "Alpha", "root", 1,
                    "<p>Alpha text about grids in the Café</p><div><span class=\"copyCode\">Copy Code</span><div class=\"secret\">hidden words</div></div><img src=\"../media/pic.png\" />",
                    "letters", "alpha"));
                add("html/alphachild.htm", Topic("alphachild", titlePrefix + "Alpha child", "alpha", 1, "<p>Child of alpha</p>", "alpha"));
                using (Stream s = zip.CreateEntry("media/pic.png").Open())
                {
                    byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
                    s.Write(png, 0, png.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// The .msha file beside a help file, with the title the viewer shows for it.
        /// </summary>
        public static void WriteMsha(string folder, string mshcFileName, string title)
        {
            File.WriteAllText(Path.Combine(folder, Path.ChangeExtension(mshcFileName, ".msha")),
                "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><div class=\"details\"><span class=\"name\">" + title + "</span></div></body></html>");
        }
    }
}
