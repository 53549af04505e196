/*
 * Drives the Open and Save dialogs end to end with xUnit. Each test gets a fresh temporary folder
 * holding a.txt, b.txt, c.log, an empty docs folder and sub/d.txt, which Dispose deletes
 * afterwards. Show runs a dialog modally while a timer feeds scripted steps to the topmost visible
 * form. Any exception from a step is held until ShowDialog returns and is then rethrown. The
 * helpers reach the dialog's controls by name (listView1, textBoxFileName, labelCurrentFolder,
 * comboBoxFilter, panel1) and act on them as a user would.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using NETCFFileDialog;
using Xunit;

// Mono's Windows Forms on two threads at once crashes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NETCFFileDialog.Tests
{
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path, so each test instance works in its own folder.
        /// </summary>
        private readonly string _strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _strSub;

        public DialogTests()
        {
            _strSub = Path.Combine(_strFolder, "sub");
            Directory.CreateDirectory(_strSub);
            Directory.CreateDirectory(Path.Combine(_strFolder, "docs"));
            // b.txt is written before a.txt, yet the lists asserted below show a.txt first; c.log
            // is the only file that fails a *.txt filter.
            foreach (string name in new[] { "b.txt", "a.txt", "c.log", "sub/d.txt" })
                File.WriteAllText(Path.Combine(_strFolder, name), name);
        }

        public void Dispose()
        {
            // Recursive delete; it still works when a test has already removed the sub folder.
            Directory.Delete(_strFolder, true);
        }

        #region Helpers

        // Shows the dialog as a caller does, running one step a timer tick on the topmost form
        // (the dialog, or a message box over it); when the steps are done, closes what is left.
        private static DialogResult Show(FileDialog dialog, params Action<Form>[] steps)
        {
            // Shared with the tick handler: the index of the next step to run.
            int i = 0;
            ExceptionDispatchInfo error = null;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // OpenForms lists forms in opening order, so the last visible one is a message box
                // when one is shown, and otherwise the dialog.
                Form top = Application.OpenForms.Cast<Form>().Last(form => form.Visible);
                try
                {
                    // Once every step has run, each later tick closes the top form, so a dialog
                    // that stays open still returns.
                    if (i < steps.Length)
                        steps[i++](top);
                    else
                        top.Close();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                    // Skipping the remaining steps makes the next ticks close the forms, so
                    // ShowDialog returns instead of hanging on a failed assertion.
                    i = steps.Length;
                }
            };
            timer.Start();
            // Ticks fire on this thread inside the modal message loop that ShowDialog runs.
            DialogResult result = dialog.ShowDialog();
            // Stopping the timer here keeps a late tick from acting on a form shown by a later
            // Show call.
            timer.Dispose();
            if (error != null)
                error.Throw();
            return result;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; [0] throws when no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static string[] Items(Form form)
        {
            return Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        // A tap on a list item: selects it, then activates it.
        private static void Tap(Form form, string text)
        {
            ListView list = Find<ListView>(form, "listView1");
            list.Items.Cast<ListViewItem>().First(item => item.Text == text).Selected = true;
            // OnItemActivate is protected, so reflection raises ItemActivate directly; the item is
            // selected first so the handler sees it as the selection.
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(list, new object[] { EventArgs.Empty });
        }

        // Clicks a menu item of the dialog or a button of a message box, posted so the tick returns.
        private static void Click(Form form, string text)
        {
            // Only top-level menu items are searched. A message box has no menu, so it falls back
            // to a button with that text.
            MenuItem item = form.Menu == null ? null : form.Menu.MenuItems.Cast<MenuItem>().FirstOrDefault(m => m.Text == text);
            Action click = item != null ? item.PerformClick : (Action)form.Controls.OfType<Button>().First(b => b.Text == text).PerformClick;
            // The click runs on a later pass of the message loop, so the next step sees its effect
            // one tick later.
            form.BeginInvoke(click);
        }

        private static void Type(Form form, string text)
        {
            // Sets Text directly, with no key events.
            Find<TextBox>(form, "textBoxFileName").Text = text;
        }

        // The text of Mono's message box.
        private static string Message(Form form)
        {
            return (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        #endregion

        #region Jobs

        [Fact]
        public void OpenReturnsTheFilePickedInTheList()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDir = _strFolder;

            // After the posted Open click the dialog should close; if it does not, the next tick
            // closes it and the result is not OK.
            DialogResult result = Show(dialog, f => { Tap(f, "b.txt"); Click(f, "Open"); });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(Path.Combine(_strFolder, "b.txt"), dialog.FileName);
        }

        [Fact]
        public void SaveAddsDefaultExtToATypedName()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDir = _strFolder;
            dialog.DefaultExt = ".txt";

            // "new" has no extension, so DefaultExt makes it new.txt.
            DialogResult result = Show(dialog, f => { Type(f, "new"); Click(f, "Save"); });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(Path.Combine(_strFolder, "new.txt"), dialog.FileName);
        }

        [Fact]
        public void BrowseIntoAFolderUpAndToTheRoot()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDir = _strFolder;

            Show(dialog, f =>
            {
                Tap(f, "sub");
                // ".." comes first, then folders, then files.
                Assert.Equal(new[] { "..", "d.txt" }, Items(f));
                Assert.Equal(_strSub, Find<Label>(f, "labelCurrentFolder").Text);
                Tap(f, "..");
                Assert.Equal(new[] { "..", "docs", "sub", "a.txt", "b.txt", "c.log" }, Items(f));
                // Walks up until a folder without "..", which is the root.
                while (Items(f).Contains(".."))
                    Tap(f, "..");
                Assert.Equal("/", Find<Label>(f, "labelCurrentFolder").Text);
                // For a folder such as /tmp/abc, Split('/') gives "", "tmp" and "abc", so "tmp"
                // must be listed at the root.
                Assert.Contains(_strFolder.Split('/')[1], Items(f));
            });

            // With neither InitialDir nor FileName set, the dialog is asserted to start at "/".
            Show(new OpenFileDialog(), f => Assert.Equal("/", Find<Label>(f, "labelCurrentFolder").Text));
        }

        [Fact]
        public void FilterListsTheMatchingFilesOnly()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Text files|*.txt|Logs|*.log";
            dialog.InitialDir = _strFolder;

            Show(dialog, f =>
            {
                // The first filter pair applies by default; folders are listed whatever the
                // filter.
                Assert.Equal(new[] { "..", "docs", "sub", "a.txt", "b.txt" }, Items(f));
                // FilterIndex is zero-based, so 1 picks "Logs|*.log", and setting it while the
                // dialog is open lists the folder again.
                dialog.FilterIndex = 1;
                Assert.Equal(new[] { "..", "docs", "sub", "c.log" }, Items(f));
                // Filter reads back the title of the selected pair, not the string that was
                // assigned.
                Assert.Equal("Logs", dialog.Filter);
            });
        }

        [Fact]
        public void TypedFileNameOpensAFileOrMovesToAFolder()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDir = _strFolder;

            // An empty name leaves the dialog open, a typed folder path moves into that folder,
            // and only a full file path returns OK.
            DialogResult result = Show(dialog,
                f => { Type(f, ""); Click(f, "Open"); },
                f => { Assert.True(f.Visible); Type(f, _strSub); Click(f, "Open"); },
                f =>
                {
                    Assert.Equal(new[] { "..", "d.txt" }, Items(f));
                    Type(f, Path.Combine(_strFolder, "a.txt"));
                    Click(f, "Open");
                });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(Path.Combine(_strFolder, "a.txt"), dialog.FileName);
        }

        [Fact]
        public void OpenChecksThatTheFileAndPathExist()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDir = _strFolder;

            DialogResult result = Show(dialog,
                f => { Type(f, "missing.txt"); Click(f, "Open"); },
                f => { Assert.Equal("Specified file does not exist.", Message(f)); Click(f, "OK"); },
                f => { Assert.Equal("OpenDialog", f.Name); dialog.FileMustExist = false; Click(f, "Open"); });
            Assert.Equal(DialogResult.OK, result);

            dialog = new OpenFileDialog();
            dialog.InitialDir = _strSub;
            result = Show(dialog,
                f => { Directory.Delete(_strSub, true); Type(f, "d.txt"); Click(f, "Open"); },
                f => { Assert.Equal("Specified path does not exist.", Message(f)); Click(f, "OK"); },
                f => Click(f, "Cancel"));
            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void SaveAsksBeforeOverwriting()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDir = _strFolder;

            // No on the overwrite question returns to the dialog; a second Save followed by Yes
            // accepts a.txt.
            DialogResult result = Show(dialog,
                f => { Type(f, "a.txt"); Click(f, "Save"); },
                f => Click(f, "No"),
                f => { Assert.Equal("SaveDialog", f.Name); Click(f, "Save"); },
                f => Click(f, "Yes"));
            Assert.Equal(DialogResult.OK, result);

            dialog = new SaveFileDialog();
            dialog.InitialDir = _strFolder;
            dialog.OverwritePrompt = false;
            result = Show(dialog,
                f => { Type(f, "a.txt"); Click(f, "Save"); },
                f => Assert.Fail("the dialog did not return at once"));
            Assert.Equal(DialogResult.OK, result);
        }

        [Fact]
        public void FileNameOpensItsFolderAndCancelReturnsCancel()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // A full path in FileName, with no InitialDir, opens its folder and puts the bare name
            // in the text box.
            dialog.FileName = Path.Combine(_strSub, "d.txt");

            DialogResult result = Show(dialog, f =>
            {
                Assert.Equal(_strSub, Find<Label>(f, "labelCurrentFolder").Text);
                Assert.Equal("d.txt", Find<TextBox>(f, "textBoxFileName").Text);
                Click(f, "Cancel");
            });

            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void SaveSelectionFillsFileNameUnlessDoubleClickActivation()
        {
            foreach (bool bDoubleClick in new[] { false, true })
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDir = _strFolder;
                dialog.DoubleClickActivation = bDoubleClick;

                Show(dialog, f =>
                {
                    // Index 3 is a.txt, after "..", docs and sub.
                    Find<ListView>(f, "listView1").Items[3].Selected = true;
                    Assert.Equal(bDoubleClick ? "" : "a.txt", Find<TextBox>(f, "textBoxFileName").Text);
                });
            }
        }

        [Fact]
        public void BottomPanelGrowsWithTheKeyboardAndFieldsWithTheDialog()
        {
            // A keyboard the test can toggle; the dialog reacts through the EnabledChanged event.
            InputPanel keyboard = new InputPanel();

            Show(new OpenFileDialog(), f =>
            {
                Panel panel = Find<Panel>(f, "panel1");
                int iHeight = panel.Height;
                keyboard.Enabled = true;
                // Bounds.Height is 80 here, so a panel of height h must grow to h + 80 and shrink
                // back when the keyboard is disabled.
                Assert.Equal(iHeight + keyboard.Bounds.Height, panel.Height);
                keyboard.Enabled = false;
                Assert.Equal(iHeight, panel.Height);

                // The file name box must span the full 320 width, and the filter box must stretch
                // from its left edge to the right edge.
                f.Width = 320;
                Assert.Equal(320, Find<TextBox>(f, "textBoxFileName").Width);
                ComboBox filter = Find<ComboBox>(f, "comboBoxFilter");
                Assert.Equal(320 - filter.Left, filter.Width);
            });
        }

        [Fact]
        public void ShowFolderContentsListsUpFoldersThenFiles()
        {
            ListView list = new ListView();
            string strPath = _strFolder;

            // Called without a dialog; strPath is passed by ref, as the method's signature
            // requires.
            FileHelper.ShowFolderContents(list, ref strPath, "*.txt");

            Assert.Equal(new[] { "..", "docs", "sub", "a.txt", "b.txt" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
            // Image 5 marks "..", 0 marks folders and 1 marks files, while the Tag still tags ".."
            // as a directory.
            Assert.Equal(new[] { 5, 0, 0, 1, 1 }, list.Items.Cast<ListViewItem>().Select(item => item.ImageIndex));
            Assert.Equal(new object[] { FileHelper.FileType.ftDirectory, FileHelper.FileType.ftDirectory, FileHelper.FileType.ftDirectory, FileHelper.FileType.ftFile, FileHelper.FileType.ftFile },
                list.Items.Cast<ListViewItem>().Select(item => item.Tag));
        }

        #endregion
    }
}
