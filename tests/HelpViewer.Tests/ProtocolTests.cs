using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace EvteRio.HelpViewer.Tests
{
    /// <summary>
    /// A main form with the sample help file loaded, shared by the protocol tests.
    /// </summary>
    public class ProtocolTestsFixture : IDisposable
    {
        public readonly string HelpFilePath;
        public readonly HVMainForm Form;

        public ProtocolTestsFixture()
        {
            // As Program.Main: the help file's data folder is made under the temp folder.
            CommonUtils.CreateTempFolder();
            CommonUtils.CmdLineLibFolder = TestHelp.NewFolder();
            HelpFilePath = TestHelp.WriteSampleMshc(TestHelp.NewFolder(), "Protocols.mshc");
            Form = new HVMainForm();
            Form.LoadHelpFile(HelpFilePath, true);
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    public class ProtocolTests : IClassFixture<ProtocolTestsFixture>
    {
        const int S_OK = 0;
        const int S_FALSE = 1;

        readonly ProtocolTestsFixture fFixture;

        public ProtocolTests(ProtocolTestsFixture fixture)
        {
            fFixture = fixture;
        }

        /// <summary>
        /// Stands in for the engine's sink: keeps what the protocol object reports.
        /// </summary>
        class RecordingSink : IInternetProtocolSink
        {
            public uint DataLength;
            public int? Result;

            public void Switch(ref PROTOCOLDATA pProtocolData) { }
            public void ReportProgress(uint ulStatusCode, string szStatusText) { }
            public void ReportData(uint grfBSCF, uint ulProgress, uint ulProgressMax) { DataLength = ulProgressMax; }
            public void ReportResult(int hrResult, uint dwError, string szResult) { Result = hrResult; }
        }

        /// <summary>
        /// Fetches a url the way the engine does: Start on a new protocol object, then Read in
        /// small chunks until S_FALSE.
        /// </summary>
        static byte[] Fetch(IProtocol protocol, string url)
        {
            IInternetProtocol p = new HVInternetProtocol(protocol);
            RecordingSink sink = new RecordingSink();
            Assert.Equal(S_OK, p.Start(url, sink, null, 0, IntPtr.Zero));
            Assert.Equal(S_OK, sink.Result);
            MemoryStream result = new MemoryStream();
            IntPtr buffer = Marshal.AllocHGlobal(64);
            try
            {
                int hr;
                do
                {
                    hr = p.Read(buffer, 64, out uint count);
                    byte[] chunk = new byte[count];
                    Marshal.Copy(buffer, chunk, 0, (int)count);
                    result.Write(chunk, 0, chunk.Length);
                } while (hr == S_OK);
                Assert.Equal(S_FALSE, hr);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            p.Terminate(0);
            Assert.Equal(sink.DataLength, (uint)result.Length);
            return result.ToArray();
        }

        [Fact]
        public void ArchiveProtocolGivesTheConvertedTopic()
        {
            string page = Encoding.UTF8.GetString(Fetch(new HVArchiveProtocol(), CommonUtils.AddHVArchiveProtocolPrefix("html/alpha.htm")));
            Assert.Contains("Alpha text about grids in the Café", page);
            // The bytes are UTF-8, so the page declares no other encoding.
            Assert.DoesNotContain("utf-16", page);
        }

        [Fact]
        public void ArchiveProtocolGivesTheImageBytes()
        {
            // The engine resolves the topic's "../media/pic.png" against its url.
            string topicUrl = CommonUtils.AddHVArchiveProtocolPrefix("html/alpha.htm");
            string imageUrl = new Uri(new Uri(topicUrl), "../media/pic.png").ToString();
            byte[] expected;
            using (ZipArchive zip = ZipFile.OpenRead(fFixture.HelpFilePath))
            using (Stream s = zip.GetEntry("media/pic.png").Open())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                expected = ms.ToArray();
            }
            Assert.Equal(expected, Fetch(new HVArchiveProtocol(), imageUrl));
            // A zoomed picture is looked up by its name resolved against the topic's folder.
            Assert.Equal("hvarc://html/sub/media/pic.png", CommonUtils.CombineUrl("hvarc://html/sub/alpha.htm", "media/pic.png"));
        }

        [Fact]
        public void AppResProtocolFillsThePageWithTheFieldsOfSetParams()
        {
            string guid = Guid.NewGuid().ToString();
            HVAppResProtocol.SetParams(guid, new HVExtendedProperties
            {
                ["HelpTitle"] = "Sample Help",
                ["TopicId"] = "no.such.id",
                ["UseDefaultStyles"] = ""
            });
            string page = Encoding.UTF8.GetString(Fetch(new HVAppResProtocol(), "rsrc://Html/error-notopic.html?localized=false&prm=" + guid));
            Assert.Contains("<title>Sample Help</title>", page);
            Assert.Contains("<b>no.such.id</b>", page);
            Assert.DoesNotContain("{", page);
        }
    }
}
