/*
 * Checks the help-archive side of the viewer on a sample .mshc written to a temp folder. It covers
 * converting a topic against the raw entry text, the .hvidx topic cache beside the help file and
 * its rebuild once that file changes, and HTML-to-text extraction. OpenSample writes the sample
 * only when it is absent, so a second call reuses the same file and the cache the first load left.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EvteRio.HelpViewer.Tests
{
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, with no help
        /// file or cache from another test.
        /// </summary>
        readonly string fFolder = TestHelp.NewFolder();
        readonly HVMainForm fForm;

        public ArchiveTests()
        {
            // The slow topic load reports its progress through the main form.
            CommonUtils.CmdLineLibFolder = TestHelp.NewFolder();
            fForm = new HVMainForm();
        }

        public void Dispose()
        {
            fForm.Dispose();
        }

        MshcHelpArchive OpenSample(string name = "Sample.mshc")
        {
            string path = Path.Combine(fFolder, name);
            if (!File.Exists(path)) TestHelp.WriteSampleMshc(fFolder, name);
            MshcHelpArchive archive = new MshcHelpArchive(path);
            // Fails the test at once if the topics don't load, so the later asserts never run on
            // an empty archive.
            Assert.True(archive.LoadTopics());
            return archive;
        }

        [Fact]
        public void OpenConvertsATopicAndOpenUnconvertedGivesTheRawText()
        {
            MshcHelpArchive archive = OpenSample();
            // TopicHiddenClasses is static. Open applies it while converting, as the style on
            // class "secret" in the converted text shows, while OpenUnconverted returns the text
            // as stored.
            HVMainForm.TopicHiddenClasses.Assign(new[] { "secret" });
            IHVArchiveEntry entry = archive.Entries.Single(e => e.FullNameLower == "html/alpha.htm");
            string raw = new StreamReader(entry.OpenUnconverted()).ReadToEnd();
            string converted = new StreamReader(entry.Open()).ReadToEnd();
            Assert.Contains("<span class=\"copyCode\">", raw);
            Assert.DoesNotContain("display: none", raw);
            Assert.DoesNotContain("copyCode\"", converted);
            Assert.Contains("CopyCodeAnchor", converted);
            Assert.Contains("class=\"secret\" style=\"display: none", converted);
            // Cleared so the static list doesn't reach other tests.
            HVMainForm.TopicHiddenClasses.Clear();
            archive.Close();
        }

        [Fact]
        public void SecondLoadTakesTheCacheAndAChangedHelpFileRebuildsIt()
        {
            OpenSample().Close();
            string cache = Path.Combine(fFolder, "Sample.hvidx");
            Assert.True(File.Exists(cache));
            // Marks the cache so that a topic loaded from it can be told apart.
            File.WriteAllText(cache, File.ReadAllText(cache).Replace("F01Title=\"Beta\"", "F01Title=\"Beta cached\""));
            MshcHelpArchive archive = OpenSample();
            Assert.Contains(archive.GetAllTopics(), t => t.Title == "Beta cached");
            archive.Close();

            File.Delete(Path.Combine(fFolder, "Sample.mshc"));
            TestHelp.WriteSampleMshc(fFolder, "Sample.mshc");
            // The write time is pushed a minute ahead so it surely differs from the first file's,
            // even if both writes fall in the same clock tick.
            File.SetLastWriteTimeUtc(Path.Combine(fFolder, "Sample.mshc"), DateTime.UtcNow.AddMinutes(1));
            archive = OpenSample();
            Assert.DoesNotContain(archive.GetAllTopics(), t => t.Title == "Beta cached");
            Assert.Contains(archive.GetAllTopics(), t => t.Title == "Beta");
            archive.Close();
        }

        [Fact]
        public void HtmlToTextLeavesOutIgnoredClassesAndScripts()
        {
            HtmlToText.IgnoreClasses.Add("secret");
            string text = new HtmlToText().Convert(
                "<html><head><script>var hiddenScript;</script></head><body><p>Alpha   text</p><div class=\"note secret\">hidden words</div><p>end</p></body></html>");
            // Removed before the asserts, so the static set holds "secret" only for this one
            // conversion.
            HtmlToText.IgnoreClasses.Remove("secret");
            Assert.Contains("Alpha text", text);
            Assert.Contains("end", text);
            Assert.DoesNotContain("hidden", text);
            Assert.DoesNotContain("hiddenScript", text);
        }
    }
}
