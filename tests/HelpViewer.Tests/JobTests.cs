/*
 * UI tests that start the viewer's main form the way the program does and act on it as a user
 * would, reaching its private fields and protected methods through reflection and running the
 * message loop by polling. Start clears the static command-line state, parses the arguments, makes
 * the temp folder, shows a new form and waits for its Shown event. Dispose closes the form and
 * resets the settings and the static last-viewed name. The tests share this static state, so each
 * one depends on that reset. Each test writes its sample help files into a fresh library folder,
 * then asserts on grid rows, menu items, saved files, settings and the pages the viewer asks its
 * browser for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using EvteRio.Windows.iGridLib;
using Microsoft.Win32;
using Xunit;

namespace EvteRio.HelpViewer.Tests
{
    /// <summary>
    /// One test per job of the viewer, each on a main form started as Program.Main starts it and
    /// driven as a user would: rows, keys, menu items, buttons, command files.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Flags that reach public, private, instance and static members alike; every reflection
        /// lookup below uses them.
        /// </summary>
        const BindingFlags cAll = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own empty
        /// library folder here.
        /// </summary>
        readonly string fLib = TestHelp.NewFolder();
        /// <summary>
        /// The form shown by the last Start, or null once CloseViewer has run.
        /// </summary>
        HVMainForm fForm;

        public void Dispose()
        {
            // The form is closed before Reset, so the values it saves while closing are the ones
            // Reset discards.
            CloseViewer();
            // Closing saves the window bounds, the pane width and the recent queries.
            Properties.Settings.Default.Reset();
            // This static value outlives the form, so it is cleared here to keep it from reaching
            // the next test.
            HVMainForm.LastViewedHelpFileName = null;
        }

        #region Helpers

        /// <summary>
        /// As Program.Main: parses the command line, makes the temp folder, then shows the main
        /// form and waits until its Shown handler has run.
        /// </summary>
        HVMainForm Start(params string[] args)
        {
            // Any earlier form is closed first, which saves its settings. Tests that restart the
            // viewer rely on the new form reading those saved values.
            CloseViewer();
            // ParseCommandLine sets only the options it finds, so each static is cleared first.
            // Otherwise an option from an earlier start, such as -WatchNoDel, would carry over.
            CommonUtils.CmdLineWatchFolder = null;
            CommonUtils.CmdLineWatchNoDel = false;
            CommonUtils.CmdLineExecCommands = null;
            CommonUtils.CmdLineHelpFileName = null;
            CommonUtils.CmdLineLibFolder = null;
            HVMainForm.LastViewedHelpFileName = null;
            Program.ParseCommandLine(args);
            CommonUtils.CreateTempFolder();
            // An empty watch folder is replaced by the temp folder, so CreateTempFolder has to run
            // before this line.
            if (CommonUtils.CmdLineWatchFolder == "") CommonUtils.CmdLineWatchFolder = CommonUtils.MyTempFolder;
            fForm = new HVMainForm();
            bool shown = false;
            // The handler is attached before Show so that the Shown event cannot be missed.
            fForm.Shown += (s, e) => shown = true;
            fForm.Show();
            // Pumps until Shown has run, or fails after the default 20 seconds.
            Pump(() => shown);
            return fForm;
        }

        void CloseViewer()
        {
            if (fForm == null) return;
            fForm.Close();
            fForm.Dispose();
            fForm = null;
        }

        /// <summary>
        /// Processes pending window messages every 10 ms until done returns true or timeoutMs
        /// passes. The final check runs once more, so a condition met right at the deadline still
        /// passes, and a timeout fails the test instead of hanging it.
        /// </summary>
        static void Pump(Func<bool> done, int timeoutMs = 20000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a misspelled field ends in a
            // NullReferenceException rather than a failed assertion.
            return (T)typeof(HVMainForm).GetField(name, cAll).GetValue(fForm);
        }

        /// <summary>
        /// A key pressed while the main form is active.
        /// </summary>
        bool Key(Keys keyData)
        {
            // The overload is chosen by its parameter types, a by-ref Message and Keys. The empty
            // Message stands in for the key event, and the bool result says whether the form
            // handled the key, which the tests assert.
            MethodInfo m = typeof(HVMainForm).GetMethod("ProcessCmdKey", cAll, null,
                new[] { typeof(Message).MakeByRefType(), typeof(Keys) }, null);
            return (bool)m.Invoke(fForm, new object[] { new Message(), keyData });
        }

        /// <summary>
        /// A key pressed in a control: its KeyDown handlers run, then the control's own handling.
        /// </summary>
        static void KeyDown(Control control, Keys keyData)
        {
            // Calling the protected OnKeyDown directly needs no focus and no real input, so it
            // works on a form that is shown but may not be active.
            typeof(Control).GetMethod("OnKeyDown", cAll).Invoke(control, new object[] { new KeyEventArgs(keyData) });
        }

        string OpenedTopic()
        {
            // Null until the form has opened a topic.
            return Field<IHVTopic>("WebBrowserLastOpenedTopic")?.FullName;
        }

        static string[] Titles(HVGrid grid, Func<int, bool> where = null)
        {
            // Reads column 0 of each row whose index passes where. With no filter, it returns
            // every row, including collapsed and hidden ones.
            return Enumerable.Range(0, grid.RowCount).Where(i => where == null || where(i))
                .Select(i => (string)grid[i, 0]).ToArray();
        }

        static string[] VisibleTopTitles(HVGrid grid)
        {
            // Filtered-out rows stay in the grid but are hidden, so only rows at level 0 that are
            // still visible count as shown keywords or topics.
            return Titles(grid, i => grid.GetRowLevel(i) == 0 && grid.GetRowVisible(i));
        }

        ToolStripMenuItem HelpFileMenuItem(string title)
        {
            // Single throws when zero or several items carry the title, so the tests give each
            // help file a unique title.
            return Field<ToolStripDropDownButton>("HelpFilesButton").DropDownItems.Cast<ToolStripMenuItem>().Single(i => i.Text == title);
        }

        /// <summary>
        /// The template fields of the pages (rsrc://Html/...) the viewer asks its browser for while
        /// act runs; the browser has no engine here, so the request is all there is to see.
        /// </summary>
        static List<HVExtendedProperties> PagesRequested(Action act)
        {
            // The protocol's static dictionary of page parameters. Keys present before act are
            // skipped, so a page already requested earlier is not reported again.
            var all = (Dictionary<string, HVExtendedProperties>)typeof(HVAppResProtocol).GetField("fParams", cAll).GetValue(null);
            List<string> before = all.Keys.ToList();
            act();
            return all.Where(kv => !before.Contains(kv.Key)).Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// Clicks a custom button of the grid's vertical scroll bar: finds the point of the bar
        /// where it is drawn and presses and releases the left mouse button there.
        /// </summary>
        static void ClickVScrollBarCustomButton(iGrid grid, int index)
        {
            // The grid is expected to hold exactly one vertical scroll-bar child of this type
            // name.
            Control bar = grid.Controls.Cast<Control>().Single(c => c.GetType().Name == "iGVScrollBar");
            MethodInfo hitTest = bar.GetType().BaseType.GetMethod("HitTest", cAll);
            // Scans the bar's centre column from the bottom up. On each call, HitTest writes its
            // out value into args[2], and that value is compared with index. In Job02, index 0
            // expands everything and index 1 collapses it.
            for (int y = bar.Height - 1; y >= 0; y--)
            {
                object[] args = { bar.Width / 2, y, 0 };
                if (hitTest.Invoke(bar, args).ToString() == "CustomButton" && (int)args[2] == index)
                {
                    MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, bar.Width / 2, y, 0);
                    typeof(Control).GetMethod("OnMouseDown", cAll).Invoke(bar, new object[] { e });
                    typeof(Control).GetMethod("OnMouseUp", cAll).Invoke(bar, new object[] { e });
                    return;
                }
            }
            // Reached only when no point of the bar hit the custom button with that index.
            Assert.Fail("no custom button " + index);
        }

        /// <summary>
        /// Answers the next message box with OK, as the user would.
        /// </summary>
        static System.Windows.Forms.Timer ConfirmNextMessageBox()
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps running inside the modal
            // loop of a message box that the code under test opens. It checks every 100 ms; the
            // caller disposes it with using once the call that shows the box has returned.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The list is copied with ToArray because clicking OK closes a form, which would
                // change Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    Button ok = f.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.Text == "OK");
                    // The main form and any form without an OK button are passed over. The timer
                    // stops before the click, so it answers only one box.
                    if (f is HVMainForm || ok == null) continue;
                    timer.Stop();
                    ok.PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// The control's background as its paint handler draws it.
        /// </summary>
        static Bitmap PaintBackground(Control control)
        {
            // A bitmap the size of the control receives what OnPaintBackground draws, so the
            // callers can compare two paintings pixel by pixel.
            Bitmap result = new Bitmap(control.Width, control.Height);
            using (Graphics g = Graphics.FromImage(result))
            {
                typeof(Control).GetMethod("OnPaintBackground", cAll).Invoke(control, new object[] { new PaintEventArgs(g, control.ClientRectangle) });
            }
            return result;
        }

        /// <summary>
        /// Writes one command file under a new GUID name, so files written in a row never clash.
        /// </summary>
        static void WriteHvcmd(string folder, Dictionary<string, List<string>> attributes)
        {
            // Written under another name and renamed, as CommonUtils.ProcessIgridHelpContextAttributes does.
            string name = Path.Combine(folder, Guid.NewGuid().ToString());
            CommonUtils.HCAToFile(attributes, name + ".hvcmdtmp");
            // The rename means a .hvcmd file appears only once its content has been fully written.
            File.Move(name + ".hvcmdtmp", name + ".hvcmd");
        }

        string CurRowTitle(HVGrid grid)
        {
            // Null when the grid has no current row.
            return grid.CurRow == null ? null : (string)grid[grid.CurRow.Index, 0];
        }

        #endregion Helpers

        [Fact]
        public void Job01_StartListsTheHelpFilesAndLoadsOne()
        {
            // The third argument prefixes every topic title, so this file's titles read "F Alpha",
            // "F Beta" and so on.
            TestHelp.WriteSampleMshc(fLib, "First_Help.mshc", "F ");
            TestHelp.WriteSampleMshc(fLib, "Second.mshc", "S ");
            // The msha file gives Second.mshc a display title. First_Help.mshc has none, so its
            // title comes from its file name with the underscore shown as a space.
            TestHelp.WriteMsha(fLib, "Second.mshc", "Second from msha");
            Start("-LibFolder=" + fLib, "Second.mshc");
            ToolStripDropDownButton helpFiles = Field<ToolStripDropDownButton>("HelpFilesButton");
            Assert.Equal(new[] { "First Help", "Second from msha" }, helpFiles.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(Path.Combine(fLib, "Second.mshc"), fForm.HelpFilePath);
            // Only the loaded file's menu item carries an image.
            Assert.NotNull(HelpFileMenuItem("Second from msha").Image);
            Assert.Null(HelpFileMenuItem("First Help").Image);
            Assert.Equal("Second from msha - pelvoRia Help Viewer", fForm.Text);
            Assert.Equal(new[] { "S Alpha", "S Beta" }, VisibleTopTitles(fForm.ContentsGrid));
            // With no name (and nothing viewed before) the first file of the library.
            Start("-LibFolder=" + fLib);
            // Expects the first file that the file system enumerates from the library folder.
            Assert.Equal(Directory.EnumerateFiles(fLib, "*.mshc").First(), fForm.HelpFilePath);
            // A name not in the library opens nothing; the menu still opens a file.
            Start("-LibFolder=" + fLib, "Nope.mshc");
            Assert.Null(fForm.HelpFilePath);
            HelpFileMenuItem("First Help").PerformClick();
            Assert.Equal(new[] { "F Alpha", "F Beta" }, VisibleTopTitles(fForm.ContentsGrid));

            // With no .mshc file: the no-help-files page is requested and the buttons are disabled.
            string empty = TestHelp.NewFolder();
            // PagesRequested wraps Start, so the pages asked for while the form is first shown are
            // captured.
            List<HVExtendedProperties> pages = PagesRequested(() => Start("-LibFolder=" + empty));
            helpFiles = Field<ToolStripDropDownButton>("HelpFilesButton");
            // The no-help-files page is told apart by its fields: it has UseDefaultStyles and a
            // null HelpTitle but no TopicId or HelpFileName, whereas the pages in Job08 and Job09
            // carry those.
            Assert.Contains(pages, p => p.ContainsKey("UseDefaultStyles") && p["HelpTitle"] == null && !p.ContainsKey("TopicId") && !p.ContainsKey("HelpFileName"));
            Assert.False(helpFiles.Enabled);
            Assert.False(Field<ToolStripButton>("ShowTopicInContentsButton").Enabled);
            Assert.False(Field<ToolStripButton>("PrintTopicButton").Enabled);
            Assert.Equal(0, fForm.ContentsGrid.RowCount);
        }

        [Fact]
        public void Job02_ContentsTreeExpandsCollapsesAndOpensTheSelectedTopic()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            Start("-LibFolder=" + fLib);
            HVGrid grid = fForm.ContentsGrid;
            // The single root is hidden, so its children are the top level.
            Assert.Equal(new[] { "Alpha", "Alpha child", "Beta" }, Titles(grid));
            // Levels of the three rows: Alpha and Beta at 0, Alpha child at 1 beneath Alpha.
            Assert.Equal(new[] { 0, 1, 0 }, Enumerable.Range(0, 3).Select(grid.GetRowLevel));
            iGRow alpha = grid.Rows[0];
            Assert.False(alpha.Expanded);
            // At start, the first row is current and its topic has been opened.
            Assert.Equal(0, grid.CurRowIndex);
            Assert.Equal("html/alpha.htm", OpenedTopic());

            // Right expands, then moves to the child; Left moves back to the parent, then collapses.
            KeyDown(grid, Keys.Right);
            Assert.True(alpha.Expanded);
            KeyDown(grid, Keys.Right);
            Assert.Equal("Alpha child", CurRowTitle(grid));
            Assert.Equal("html/alphachild.htm", OpenedTopic());
            KeyDown(grid, Keys.Left);
            Assert.Equal(0, grid.CurRowIndex);
            KeyDown(grid, Keys.Left);
            Assert.False(alpha.Expanded);
            // Multiply expands the current row and Shift+Multiply collapses it.
            KeyDown(grid, Keys.Multiply);
            Assert.True(alpha.Expanded);
            KeyDown(grid, Keys.Shift | Keys.Multiply);
            Assert.False(alpha.Expanded);

            // The context menu, opened with the menu key.
            KeyDown(grid, Keys.Apps);
            ContextMenuStrip menu = Field<ContextMenuStrip>("TopicContextMenu");
            Assert.True(menu.Visible);
            Field<ToolStripMenuItem>("TCMExpandAllChildTopicsItem").PerformClick();
            Assert.True(alpha.Expanded);
            // The menu is closed so that the next Apps key opens it again from a closed state.
            menu.Close();
            KeyDown(grid, Keys.Apps);
            Field<ToolStripMenuItem>("TCMCollapseAllChildTopicsItem").PerformClick();
            Assert.False(alpha.Expanded);
            menu.Close();

            // The scroll bar's Expand all and Collapse all buttons.
            ClickVScrollBarCustomButton(grid, 0);
            Assert.True(alpha.Expanded);
            ClickVScrollBarCustomButton(grid, 1);
            Assert.False(alpha.Expanded);

            // Setting CurRow directly opens that row's topic, the same as moving to it with the
            // keys.
            grid.CurRow = grid.Rows[2];
            Assert.Equal("html/beta.htm", OpenedTopic());
            // A URL made from the opened topic with the archive prefix is handled by the viewer
            // itself, so ProcessUrl returns true. The ms-xhelp links in Job09 return false.
            Assert.True(fForm.ProcessUrl(new Uri(CommonUtils.AddHVArchiveProtocolPrefix(OpenedTopic()))));
        }

        [Fact]
        public void Job03_IndexFilterShowsMatchingKeywords()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            Start("-LibFolder=" + fLib);
            HVGrid grid = fForm.IndexGrid;
            Assert.Equal(new[] { "alpha", "beta", "letters", "start" }, VisibleTopTitles(grid));
            Assert.True(Key(Keys.Alt | Keys.I));
            TextBox filter = Field<TextBox>("IndexFilterTextBox");
            // With "et", no keyword is shown. F8 then shows beta and letters, which hold "et"
            // inside the word, and F7 returns to showing none. Ctrl+K switches the same way, and
            // it is pressed a second time before the next filter is typed.
            filter.Text = "et";
            Assert.Empty(VisibleTopTitles(grid));
            Assert.True(Key(Keys.F8));
            Assert.Equal(new[] { "beta", "letters" }, VisibleTopTitles(grid));
            Assert.True(Key(Keys.F7));
            Assert.Empty(VisibleTopTitles(grid));
            Assert.True(Key(Keys.Control | Keys.K));
            Assert.Equal(new[] { "beta", "letters" }, VisibleTopTitles(grid));
            Assert.True(Key(Keys.Control | Keys.K));
            filter.Text = "be";
            Assert.Equal(new[] { "beta" }, VisibleTopTitles(grid));
            // The keyword's topic rows follow it.
            Assert.Equal(new[] { "beta", "Beta" }, Titles(grid, i => grid.GetRowVisible(i)));
            // Escape in the filter box clears the text and brings back every keyword.
            KeyDown(filter, Keys.Escape);
            Assert.Equal("", filter.Text);
            Assert.Equal(new[] { "alpha", "beta", "letters", "start" }, VisibleTopTitles(grid));
        }

        [Fact]
        public void Job04_SearchListsTheTopicsWithAllPhrasesAndKeepsTheQueries()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            Start("-LibFolder=" + fLib);
            Assert.True(Key(Keys.Alt | Keys.S));
            ComboBox box = Field<ComboBox>("SearchComboBox");
            HVGrid grid = fForm.SearchGrid;
            // Typing a query and pressing Return in the combo box runs a search.
            void search(string query)
            {
                box.Text = query;
                KeyDown(box, Keys.Return);
            }
            // The quoted phrase must appear as written and the loose word must appear too; both
            // sample topics match.
            search("\"text about\" grids");
            Assert.Equal(new[] { "Alpha", "Beta" }, Titles(grid));
            // Both words must be present, which only Beta satisfies.
            search("grids rows");
            Assert.Equal(new[] { "Beta" }, Titles(grid));

            // A query with no hit: the grid's background shows the no-results message.
            KeyDown(box, Keys.Escape);
            Bitmap emptyGrid = PaintBackground(grid);
            search("\"grids about\"");
            Assert.Empty(Titles(grid));
            Bitmap noResults = PaintBackground(grid);
            // Compares the top 60 pixel rows, or fewer in a shorter grid. Any differing pixel
            // counts as the message having been drawn.
            Assert.Contains(Enumerable.Range(0, grid.Width), x => Enumerable.Range(0, Math.Min(grid.Height, 60))
                .Any(y => emptyGrid.GetPixel(x, y) != noResults.GetPixel(x, y)));

            // Newest query first, and the query with no hit is kept as well.
            string[] recent = { "\"grids about\"", "grids rows", "\"text about\" grids" };
            Assert.Equal(recent, box.Items.Cast<string>());
            CloseViewer();
            // A new Settings instance reads the stored values, so this checks what closing
            // actually saved.
            Assert.Equal(recent, new Properties.Settings().RecentSearchQueries.Cast<string>());
            Start("-LibFolder=" + fLib);
            // On the next start, the saved queries fill the combo box again.
            Assert.Equal(recent, Field<ComboBox>("SearchComboBox").Items.Cast<string>());
        }

        [Fact]
        public void Job05_FavoritesAreGroupedRenamedAndDeleted()
        {
            TestHelp.WriteSampleMshc(fLib, "A_Help.mshc", "A ");
            TestHelp.WriteSampleMshc(fLib, "B.mshc", "B ");
            TestHelp.WriteMsha(fLib, "B.mshc", "Bee Help");
            string file = Path.Combine(fLib, "EvteRio.HelpViewer.Favorites.xml");
            // The favorites file sits in the library folder and holds two items for A and one for
            // B.
            HVFavoritesSerializer.Serialize(file, new[]
            {
                new HVFavoritesItem { HelpFileName = "A_Help.mshc", Url = "html/beta.htm", Title = "Beta in A" },
                new HVFavoritesItem { HelpFileName = "B.mshc", Url = "html/alphachild.htm", Title = "Child in B" },
                new HVFavoritesItem { HelpFileName = "A_Help.mshc", Url = "html/alpha.htm", Title = "Alpha in A" }
            });
            Start("-LibFolder=" + fLib, "A_Help.mshc");
            HVGrid grid = fForm.FavoritesGrid;
            // Favorites are grouped under their help file's title. Within A, "Alpha in A" comes
            // before "Beta in A", the reverse of the file's order.
            Assert.Equal(new[] { "A Help", "Alpha in A", "Beta in A", "Bee Help", "Child in B" }, Titles(grid, i => grid.GetRowVisible(i)));
            Assert.Equal(new[] { 0, 1, 1, 0, 1 }, Enumerable.Range(0, 5).Select(grid.GetRowLevel));

            // Rename through the cell editor, from the context menu.
            Assert.True(Key(Keys.Alt | Keys.F));
            // Row 2 is "Beta in A"; selecting a favorite opens its URL.
            grid.SetCurRow(2);
            Assert.Equal("html/beta.htm", OpenedTopic());
            KeyDown(grid, Keys.Apps);
            Field<ToolStripMenuItem>("TCMFavoritesRenameItem").PerformClick();
            // Renaming edits the cell in column 0's custom text editor, which starts with the
            // current title.
            TextBox editor = (TextBox)grid.Cols[0].CellStyle.CustomEditor.EditControl;
            Assert.True(editor.Visible);
            Assert.Equal("Beta in A", editor.Text);
            editor.Text = "Renamed beta";
            // Committing the edit changes the grid cell and also rewrites the favorites file.
            Assert.True(grid.CommitEditCurCell());
            Assert.Equal("Renamed beta", grid[2, 0]);
            Assert.Contains(HVFavoritesSerializer.Deserialize(file), f => f.Title == "Renamed beta" && f.Url == "html/beta.htm");

            // Delete, confirmed in the message box.
            grid.SetCurRow(4);
            // The Delete key asks for confirmation; the timer answers OK while the handler waits.
            using (ConfirmNextMessageBox())
            {
                KeyDown(grid, Keys.Delete);
            }
            Assert.DoesNotContain("Child in B", Titles(grid));
            // Both remaining favorites of A stay in the file, one of them under its new title.
            Assert.Equal(new[] { "Alpha in A", "Renamed beta" }, HVFavoritesSerializer.Deserialize(file).Select(f => f.Title).OrderBy(t => t));
        }

        [Fact]
        public void Job06_LastViewedTopicOfEachHelpFileIsSelectedAgain()
        {
            TestHelp.WriteSampleMshc(fLib, "A_Help.mshc", "A ");
            TestHelp.WriteSampleMshc(fLib, "B.mshc", "B ");
            string file = Path.Combine(fLib, "EvteRio.HelpViewer.LastViewed.xml");
            // The root attribute names the help file to open at start, and each HelpFile element
            // holds the last URL viewed in that file.
            new XElement("HelpFiles", new XAttribute("LastViewed", "B.mshc"),
                new XElement("HelpFile", new XAttribute("Name", "A_Help.mshc"), new XAttribute("Url", "html/beta.htm")),
                new XElement("HelpFile", new XAttribute("Name", "B.mshc"), new XAttribute("Url", "html/alphachild.htm"))).Save(file);
            // No help file is given on the command line, so the LastViewed attribute picks B.
            Start("-LibFolder=" + fLib);
            Assert.Equal(Path.Combine(fLib, "B.mshc"), fForm.HelpFilePath);
            Assert.Equal("B Alpha child", CurRowTitle(fForm.ContentsGrid));
            Assert.Equal("html/alphachild.htm", OpenedTopic());

            // Switching to A selects the topic stored for A rather than A's first row.
            HelpFileMenuItem("A Help").PerformClick();
            Assert.Equal("A Beta", CurRowTitle(fForm.ContentsGrid));
            Assert.Equal("html/beta.htm", OpenedTopic());
            // The switch rewrites the file: LastViewed now names A, and both per-file URLs are
            // kept.
            XElement saved = XElement.Load(file);
            Assert.Equal("A_Help.mshc", (string)saved.Attribute("LastViewed"));
            Assert.Equal(new[] { "A_Help.mshc=html/beta.htm", "B.mshc=html/alphachild.htm" },
                saved.Elements("HelpFile").Select(e => (string)e.Attribute("Name") + "=" + (string)e.Attribute("Url")).OrderBy(s => s));
        }

        [Fact]
        public void Job07_SwitchingTheHelpFileRebuildsContentsIndexAndSearch()
        {
            TestHelp.WriteSampleMshc(fLib, "A_Help.mshc", "A ");
            TestHelp.WriteSampleMshc(fLib, "B.mshc", "B ");
            Start("-LibFolder=" + fLib, "A_Help.mshc");
            ComboBox box = Field<ComboBox>("SearchComboBox");
            TextBox filter = Field<TextBox>("IndexFilterTextBox");
            box.Text = "grids";
            KeyDown(box, Keys.Return);
            Assert.Equal(new[] { "A Alpha", "A Beta" }, Titles(fForm.SearchGrid));
            // The filter is set before the switch so the test can check that it gets cleared.
            filter.Text = "be";

            // B has no msha file, so its menu title is its file name without the extension.
            HelpFileMenuItem("B").PerformClick();
            Assert.Equal(Path.Combine(fLib, "B.mshc"), fForm.HelpFilePath);
            Assert.NotNull(HelpFileMenuItem("B").Image);
            Assert.Null(HelpFileMenuItem("A Help").Image);
            Assert.StartsWith("B - ", fForm.Text);
            Assert.Equal(new[] { "B Alpha", "B Alpha child", "B Beta" }, Titles(fForm.ContentsGrid));
            Assert.Equal("", filter.Text);
            Assert.Contains("B Alpha child", Titles(fForm.IndexGrid));
            Assert.DoesNotContain("A Alpha child", Titles(fForm.IndexGrid));
            // The earlier search results are dropped, not carried over to the new file.
            Assert.Empty(Titles(fForm.SearchGrid));
            box.Text = "grids";
            KeyDown(box, Keys.Return);
            // The same query now finds B's topics.
            Assert.Equal(new[] { "B Alpha", "B Beta" }, Titles(fForm.SearchGrid));
        }

        [Fact]
        public void Job08_WatchFolderCommandFilesOpenTheirTopics()
        {
            TestHelp.WriteSampleMshc(fLib, "A_Help.mshc", "A ");
            TestHelp.WriteSampleMshc(fLib, "B.mshc", "B ");
            string watch = TestHelp.NewFolder();
            // Present at start: by topic id.
            WriteHvcmd(watch, new HVRunParams { HelpFileName = "B.mshc", OpenTopicId = "beta" }.GetAsHCA());
            Start("-LibFolder=" + fLib, "-WatchFolder=" + watch);
            Assert.Equal(Path.Combine(fLib, "B.mshc"), fForm.HelpFilePath);
            Assert.Equal("B Beta", CurRowTitle(fForm.ContentsGrid));
            Assert.Empty(Directory.GetFiles(watch));

            // Created later: by topic URI, then by F1 keyword.
            WriteHvcmd(watch, new HVRunParams { HelpFileName = "A_Help.mshc", OpenTopicUri = "html/alphachild.htm" }.GetAsHCA());
            // Files created later are picked up while the form runs, so the test pumps until the
            // topic is selected and then until the file is gone.
            Pump(() => CurRowTitle(fForm.ContentsGrid) == "A Alpha child");
            Assert.Equal(Path.Combine(fLib, "A_Help.mshc"), fForm.HelpFilePath);
            Pump(() => Directory.GetFiles(watch).Length == 0);
            Dictionary<string, List<string>> byKeyword = new HVRunParams { HelpFileName = "B.mshc" }.GetAsHCA();
            // The command holds two keywords; the row ends up on B Alpha child, which matches the
            // second one.
            byKeyword["keyword"] = new List<string> { "VS.Ambient", "F1.alphachild" };
            WriteHvcmd(watch, byKeyword);
            Pump(() => CurRowTitle(fForm.ContentsGrid) == "B Alpha child");
            Pump(() => Directory.GetFiles(watch).Length == 0);

            // -WatchNoDel keeps the file; an unknown help file requests the no-such-file page.
            WriteHvcmd(watch, new HVRunParams { HelpFileName = "C.mshc", OpenTopicId = "beta" }.GetAsHCA());
            // The restart handles the waiting file. It asks for a page naming C.mshc, and with
            // -WatchNoDel the file is kept.
            List<HVExtendedProperties> pages = PagesRequested(() => Start("-LibFolder=" + fLib, "-WatchFolder=" + watch, "-WatchNoDel"));
            Assert.Contains(pages, p => p.ContainsKey("HelpFileName") && p["HelpFileName"] == "C.mshc");
            Assert.Single(Directory.GetFiles(watch));
        }

        [Fact]
        public void Job09_MsXhelpLinksAndExecCmdOpenTopics()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            // The clipboard holds an ms-xhelp link by topic id, which -ExecCmd=HelpUrlPaste opens
            // during start.
            Clipboard.SetText("ms-xhelp:///?method=page&id=alphachild");
            Start("-LibFolder=" + fLib, "-ExecCmd=HelpUrlPaste");
            Assert.Equal("html/alphachild.htm", OpenedTopic());

            // ProcessUrl returns false for an ms-xhelp link, yet it opens the topic with that id.
            Assert.False(fForm.ProcessUrl(new Uri("ms-xhelp:///?method=page&id=beta")));
            Assert.Equal("html/beta.htm", OpenedTopic());
            // An unknown id asks for a page carrying that TopicId, and the topic opened before
            // stays open.
            List<HVExtendedProperties> pages = PagesRequested(() => Assert.False(fForm.ProcessUrl(new Uri("ms-xhelp:///?method=page&id=no.such.id"))));
            Assert.Contains(pages, p => p.ContainsKey("TopicId") && p["TopicId"] == "no.such.id");
            Assert.Equal("html/beta.htm", OpenedTopic());
        }

        [Fact]
        public void Job10_IdeHelpHandOffStartsTheViewerInWatchMode()
        {
            // The registry entry of an installed grid version, whose help folder holds the viewer.
            const string version = "10.0";
            string viewerFolder = Path.GetDirectoryName(typeof(HVMainForm).Assembly.Location);
            // The local-machine hive is opened in the 64-bit view on a 64-bit system, otherwise
            // the 32-bit view.
            RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // Walks down the key path to find the first missing level. That level is the topmost
            // key the calls below create, and the finally block deletes it.
            string[] parts = CommonUtils.RegKeyIgridWow6432Node.TrimEnd('\\').Split('\\');
            // The topmost key this test creates, removed at the end.
            string created = null;
            for (int i = 1; i <= parts.Length && created == null; i++)
            {
                string key = string.Join("\\", parts.Take(i));
                using (RegistryKey k = machine.OpenSubKey(key))
                {
                    if (k == null) created = key;
                }
            }
            // The whole path must be missing to begin with, so the test never deletes keys that
            // existed before it ran.
            Assert.NotNull(created);
            CommonUtils.SetIgridHelpFolderInRegistry(viewerFolder, version);
            // A newer version, whose subkey name is not the one Version prints, is the one taken.
            CommonUtils.SetIgridHelpFolderInRegistry(viewerFolder, "11.00");
            try
            {
                CommonUtils.CreateTempFolder();
                var attributes = new Dictionary<string, List<string>>
                {
                    ["keyword"] = new List<string> { "EvteRio.Windows.iGridLib.iGrid.CurRow" }
                };
                // The hand-off writes one command file into the temp folder and starts the viewer
                // process.
                Assert.True(CommonUtils.ProcessIgridHelpContextAttributes(attributes));
                string[] files = Directory.GetFiles(CommonUtils.MyTempFolder, "*.hvcmd");
                Assert.Single(files);
                Process viewer = CommonUtils.HelpViewerProcess;
                Assert.NotNull(viewer);
                Assert.Equal(Path.Combine(viewerFolder, CommonUtils.HelpViewerExeName), viewer.StartInfo.FileName);
                // The watch folder is passed quoted and without its trailing separator.
                Assert.Equal("-WatchFolder=\"" + CommonUtils.MyTempFolder.TrimEnd(Path.DirectorySeparatorChar) + "\"", viewer.StartInfo.Arguments);
                // The viewer, watching that folder, reads the command file and deletes it.
                Pump(() => !File.Exists(files[0]), 60000);
                // The viewer keeps running after handling the command.
                Assert.False(viewer.HasExited);
            }
            finally
            {
                // The started viewer is killed if still running, waited for and cleared from the
                // static, so no later test sees it.
                if (CommonUtils.HelpViewerProcess != null)
                {
                    if (!CommonUtils.HelpViewerProcess.HasExited) CommonUtils.HelpViewerProcess.Kill();
                    CommonUtils.HelpViewerProcess.WaitForExit();
                    CommonUtils.HelpViewerProcess = null;
                }
                // false means no exception is thrown if the key is already gone.
                machine.DeleteSubKeyTree(created, false);
                machine.Close();
            }
        }

        [Fact]
        public void Job11_ClosingSavesTheWindowAndPaneRestoredAtTheNextStart()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            Start("-LibFolder=" + fLib);
            Rectangle work = Screen.FromControl(fForm).WorkingArea;
            // Half the working area, offset by 20 and 30, so the window is neither maximized nor
            // at a default position.
            Rectangle bounds = new Rectangle(work.X + 20, work.Y + 30, work.Width / 2, work.Height / 2);
            fForm.Bounds = bounds;
            Panel navigation = Field<Panel>("NavigationPanel");
            navigation.Width = 150;
            CloseViewer();
            // A new Settings instance reads what closing stored.
            Properties.Settings saved = new Properties.Settings();
            Assert.Equal(bounds.Location, saved.AppWindowLocation);
            Assert.Equal(bounds.Size, saved.AppWindowSize);
            Assert.Equal(FormWindowState.Normal, saved.AppWindowState);
            Assert.Equal(150, saved.NavigationPaneWidth);

            Start("-LibFolder=" + fLib);
            // The next start restores the exact bounds, the normal state and the pane width.
            Assert.Equal(bounds, fForm.Bounds);
            Assert.Equal(FormWindowState.Normal, fForm.WindowState);
            Assert.Equal(150, Field<Panel>("NavigationPanel").Width);
        }

        [Fact]
        public void EachNavigationTabFillsThePaneBelowTheTabLabels()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            Start("-LibFolder=" + fLib);
            // The contents grid, shown at start, is the first page in the pane.
            Rectangle pane = fForm.ContentsGrid.Bounds;
            // Visits every tab and ends on the index again; each tab's control must take the same
            // rectangle as the contents grid.
            foreach (Keys key in new[] { Keys.I, Keys.F, Keys.S, Keys.C, Keys.I })
            {
                Assert.True(Key(Keys.Alt | key));
                Assert.Equal(pane, Field<HVTabControl>("MainTabControl").ActiveTab.ChildControl.Bounds);
            }
        }

        [Fact]
        public void ToolbarButtonsAndKeysRunWithoutADocument()
        {
            TestHelp.WriteSampleMshc(fLib, "Sample.mshc");
            // Topics in the configured folders are not opened in an outside browser.
            Properties.Settings.Default["TopicFoldersToIgnore"] = @"C:\Kept,C:\Ignored";
            Start("-LibFolder=" + fLib);
            // The comparison ignores case: "c:\ignored" matches "C:\Ignored".
            Assert.True(HVMainForm.IsIgnoredTopicFolder(@"c:\ignored"));
            // The text-size items change the stored text size, so it is saved here and restored in
            // finally.
            HVTopicTextSize textSize = HVHelperTools.GetIETextSize();
            try
            {
                // Each toolbar button is clicked with no document loaded; the loop passes as long
                // as no click throws.
                foreach (string name in new[] { "BackButton", "ForwardButton", "ShowTopicInContentsButton", "AddTopicToFavoritesButton",
                    "FindInTopicButton", "PrintTopicButton", "OpenTopicInExternalBrowserButton", "ScrollTopicToTopButton", "ScrollTopicToBottomButton" })
                {
                    Field<ToolStripButton>(name).PerformClick();
                }
                // Every text-size item is clicked in turn.
                foreach (ToolStripItem item in Field<ContextMenuStrip>("TextSizeMenu").Items) item.PerformClick();
                foreach (Keys key in new[] { Keys.Control | Keys.F, Keys.Control | Keys.P, Keys.Control | Keys.E, Keys.Control | Keys.S,
                    Keys.Control | Keys.D, Keys.Alt | Keys.Left, Keys.Alt | Keys.Right, Keys.Control | Keys.OemOpenBrackets, Keys.Control | Keys.OemCloseBrackets })
                {
                    // Each of these keys must be reported as handled by the form.
                    Assert.True(Key(key));
                }
                // Search highlighting runs when a topic opened from the search results completes.
                ComboBox box = Field<ComboBox>("SearchComboBox");
                box.Text = "grids";
                KeyDown(box, Keys.Return);
                // No page ever completes here, so the highlight step is invoked directly after a
                // search.
                typeof(HVMainForm).GetMethod("WebBrowserHighlightSearchPhrases", cAll).Invoke(fForm, null);
                // None of the clicks or keys above added a favorite without a document.
                Assert.Equal(0, fForm.FavoritesGrid.RowCount);
            }
            finally
            {
                HVHelperTools.SetIETextSize(textSize);
            }
        }
    }
}
