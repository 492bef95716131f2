/*
 * Tests a window shell, a folder tree and a tree filter by putting each control into one form per
 * test, showing it and pumping messages with Application.DoEvents on the test thread. Each
 * instance owns that form, a temporary folder with a unique name and the folder trees it made, and
 * Dispose releases them in that order. Show, All and Click drive the controls, and WaitFor polls
 * for changes that the watchers deliver through Invoke. AnswerDialogs answers modal dialogs from a
 * timer that ticks inside the dialog's own message loop, so a click that blocks in a dialog can
 * still finish.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates.BGSGUIDesign;
using GuiTemplates.FileSystemTree;
using GuiTemplates.GenericTreeFiltering;
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using GuiTemplates.VersionedContextMenuControls;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests.Gui
{
    /// <summary>
    /// The window shell, the file system tree and the tree filter of 006, shown in a form under
    /// an X display. The controls are made on the test thread, which also pumps their messages.
    /// </summary>
    [Collection("WinForms")]
    public class GuiTemplatesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh form, and Dispose
        /// frees it.
        /// </summary>
        private readonly Form form = new Form();
        /// <summary>
        /// Each folder tree a test makes is recorded here so that Dispose can clear it, even when
        /// the test fails.
        /// </summary>
        private readonly List<FileSystemTree> trees = new List<FileSystemTree>();
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no hyphens, so parallel instances never share
        /// a folder. The folder is only created by ShowTreeOfFolder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "GuiTemplatesTests_" + Guid.NewGuid().ToString("N"));

        public GuiTemplatesTests()
        {
            form.Size = new Size(800, 600);
            // Manual makes the form use Location as given, so every run lays out the form at the
            // same place and size.
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(0, 0);
        }

        public void Dispose()
        {
            // The folder watchers are closed before the folder goes away.
            foreach (FileSystemTree tree in trees)
            {
                tree.Clear();
            }
            form.Dispose();
            // The folder exists only if a tree test ran. The recursive delete also removes folders
            // that the tests added or renamed.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A page that can be told to refuse being left and that counts how often it gets the
        /// focus, so the shell's page switching can be observed.
        /// </summary>
        private class Page : TELVOTROMenuPanel
        {
            public bool Veto;
            public int FocusCount;

            public override bool LoosingFocus()
            {
                // Returning false refuses the switch away from this page.
                return !Veto;
            }

            public override void SetFocus()
            {
                FocusCount++;
            }
        }

        /// <summary>
        /// A page that asks for the developer version; the test expects it to get no button under
        /// the version the shell is built with.
        /// </summary>
        private class DeveloperPage : TELVOTROMenuPanel
        {
            public override SoftwareVersionType MinimumVersion => SoftwareVersionType.DEVELOPER;
        }

        private void Show(Control control)
        {
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            // DoEvents handles the creation and layout messages before the test looks at the
            // controls.
            Application.DoEvents();
        }

        /// <summary>
        /// Depth-first walk that yields each child before its descendants, over the whole subtree.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static void Click(MouseHoverButton button)
        {
            // Single throws unless the hover button holds exactly one Button. DoEvents lets the
            // click's effects run before the caller checks them.
            All(button).OfType<Button>().Single().PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Pumps the form's messages until the condition holds; the watchers report from worker
        /// threads through the tree's Invoke.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // The condition is checked again after the loop, so a timeout ends in a failed
            // assertion rather than passing silently.
            while (!condition() && DateTime.Now < end)
            {
                // The test thread is the form's thread, so the watchers' Invoke calls only run
                // while messages are pumped here.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Answers every dialog the code under test opens, as the user would, until disposed.
        /// </summary>
        private IDisposable AnswerDialogs(Action<Form> answer)
        {
            // A WinForms timer ticks on this thread, including inside a modal dialog's nested
            // loop, so it can answer a dialog while the code under test waits in it.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Any visible open form other than the test form counts as the dialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                if (dialog != null)
                {
                    answer(dialog);
                }
            };
            timer.Start();
            // The timer is returned as the IDisposable; disposing it stops it, which ends the
            // answering at the end of the using block.
            return timer;
        }

        [Fact]
        public void MainShellShowsOnePageAtATimeAndLetsAPageKeepTheFocus()
        {
            TELVOTROMainGuiPanel shell = new TELVOTROMainGuiPanel(SoftwareVersionType.Quantify_Light);
            Page review = new Page(), report = new Page(), qc = new Page();
            Image icon = new Bitmap(16, 16);
            shell.AddMenuPanel(review, "Review", icon, icon);
            shell.AddMenuPanel(report, "Report", icon, icon);
            // The developer page is added third, but the expected buttons skip it, so buttons[2]
            // below is QC.
            shell.AddMenuPanel(new DeveloperPage(), "Developer", icon, icon);
            shell.AddMenuPanel(qc, "QC", icon, icon);
            List<SelectedPageChangedEventArgs> changes = new List<SelectedPageChangedEventArgs>();
            shell.SelectedPageChanged += (s, e) => changes.Add(e);
            Show(shell);

            // One button per page the version may use, in the order added; the first page shows.
            List<MouseHoverButton> buttons = All(shell).OfType<MouseHoverButton>().OrderBy(b => b.Index).ToList();
            Assert.Equal(new[] { "Review", "Report", "QC" }, buttons.Select(b => b.Text));
            Assert.Same(review, shell.SelectedItem);
            Assert.True(review.Visible);
            // Showing the first page gives it the focus once.
            Assert.Equal(1, review.FocusCount);

            Click(buttons[1]);
            Assert.Same(report, shell.SelectedItem);
            Assert.True(report.Visible);
            Assert.False(review.Visible);
            Assert.Equal(DockStyle.Fill, report.Dock);
            Assert.Equal(1, report.FocusCount);
            // Single also proves that exactly one change event was raised so far.
            Assert.Same(review, changes.Single().lastPage);
            Assert.Same(report, changes.Single().newPage);

            // The shown page refuses to be left: it stays, and the other page is not shown.
            report.Veto = true;
            Click(buttons[2]);
            Assert.Same(report, shell.SelectedItem);
            Assert.True(report.Visible);
            Assert.False(qc.Visible);
            // The refused switch never gave QC the focus.
            Assert.Equal(0, qc.FocusCount);

            // A SelectedPageChanging handler can refuse as well, even when the page agrees.
            report.Veto = false;
            // Only a move to QC is cancelled, so the switch back to Review below still works.
            shell.SelectedPageChanging += (s, e) => e.Cancel = e.newPage == qc;
            Click(buttons[2]);
            Assert.Same(report, shell.SelectedItem);
            Click(buttons[0]);
            Assert.Same(review, shell.SelectedItem);
            // Review has had the focus twice: once at the first show and once now.
            Assert.Equal(2, review.FocusCount);
            // Two changes: Review to Report, then Report to Review. The refused switches raised
            // none.
            Assert.Equal(2, changes.Count);
        }

        private FileSystemTree ShowTreeOfFolder(out FolderNode root)
        {
            // The layout is folder/a.txt and folder/sub/b.txt.
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
            FileSystemTree tree = new FileSystemTree(SoftwareVersionType.Quantify_Light);
            // The tree is registered before Show, so Dispose clears it even if a later step
            // throws.
            trees.Add(tree);
            Show(tree);
            root = (FolderNode)tree.addPathToMonitor(folder);
            return tree;
        }

        private static string[] Texts(RadTreeNode node)
        {
            return node.Nodes.Select(n => n.Text).ToArray();
        }

        [Fact]
        public void FileSystemTreeShowsAFolderAndFollowsANewFolderAndARename()
        {
            FolderNode root = null;
            FileSystemTree tree = ShowTreeOfFolder(out root);

            // Folders come before files, whatever their names.
            Assert.Same(root, tree.Nodes.Single());
            // Sorted by name alone, "a.txt" would come first; "sub" leads because it is a folder.
            Assert.Equal(new[] { "sub", "a.txt" }, Texts(root));
            Assert.IsType<FolderNode>(root.Nodes[0]);
            Assert.IsType<FileSystemFileTreeNode>(root.Nodes[1]);
            Assert.Equal(new[] { "b.txt" }, Texts(root.Nodes[0]));
            // A watched root can not be renamed in place.
            Assert.False(root.BeginEdit());

            // "New Folder" asks for the name and creates the folder; the watcher adds its node.
            tree.SelectedNode = root;
            RadMenuItem newFolder = tree.getFolderContextMenu().Items.OfType<RadMenuItem>().Single(i => i.Text == "New Folder");
            using (AnswerDialogs(dialog =>
            {
                // The name dialog must hold exactly one RadTextBox.
                All(dialog).OfType<RadTextBox>().Single().Text = "added";
                dialog.DialogResult = DialogResult.OK;
            }))
            {
                // The click runs inside the using block, so the timer answers the dialog it opens.
                newFolder.PerformClick();
            }
            Assert.True(Directory.Exists(Path.Combine(folder, "added")));
            // "added" comes before "sub" because the folders sort among themselves by name.
            // WaitFor allows for the watcher's delay.
            WaitFor(() => Texts(root).SequenceEqual(new[] { "added", "sub", "a.txt" }));

            // A renamed folder keeps its content under the new name.
            Assert.True(((FolderNode)root.Nodes.Single(n => n.Text == "sub")).Rename("renamed"));
            WaitFor(() => Texts(root).SequenceEqual(new[] { "added", "renamed", "a.txt" }));
            // The renamed folder is now root.Nodes[1], after "added".
            WaitFor(() => Texts(root.Nodes[1]).SequenceEqual(new[] { "b.txt" }));
            Assert.False(Directory.Exists(Path.Combine(folder, "sub")));
        }

        [Fact]
        public void FileSystemTreeDeletesTheSelectionOnDeleteOnlyWhenConfirmed()
        {
            FolderNode root = null;
            FileSystemTree tree = ShowTreeOfFolder(out root);
            RadTreeNode file = root.Nodes.Single(n => n.Text == "a.txt");
            tree.SelectedNode = file;
            VersionedContextMenu menu = tree.getFolderContextMenu();
            string asked = null;

            // Delete goes through the menu's shortcut; answering No keeps the file.
            using (AnswerDialogs(dialog =>
            {
                asked = dialog.Text;
                dialog.DialogResult = DialogResult.No;
            }))
            {
                // True means the Delete key matched a menu entry at this version.
                Assert.True(menu.TryButtonClick(new KeyEventArgs(Keys.Delete), tree.version));
                Assert.Equal("Deleting...", asked);
                Assert.True(File.Exists(Path.Combine(folder, "a.txt")));
                // The node is still attached under the root after the refusal.
                Assert.Same(root, file.Parent);

                // Other keys and versions below the entry's minimum click nothing.
                Assert.False(menu.TryButtonClick(new KeyEventArgs(Keys.Delete | Keys.Control), tree.version));
                Assert.False(menu.TryButtonClick(new KeyEventArgs(Keys.Delete), SoftwareVersionType.None));

                // A FileSystemNodeDeleting handler can refuse before anything is asked.
                asked = null;
                bool refuse = true;
                // The handler reads the captured variable, so setting refuse to false later lets
                // the next delete through.
                tree.FileSystemNodeDeleting += (s, e) => e.Cancel = refuse;
                Assert.True(menu.TryButtonClick(new KeyEventArgs(Keys.Delete), tree.version));
                // No dialog was opened, because the handler cancelled first.
                Assert.Null(asked);
                refuse = false;
            }

            using (AnswerDialogs(dialog => dialog.DialogResult = DialogResult.Yes))
            {
                menu.TryButtonClick(new KeyEventArgs(Keys.Delete), tree.version);
            }
            Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
            // Once the file is deleted, only the folder node remains.
            Assert.Equal(new[] { "sub" }, Texts(root));
        }

        /// <summary>
        /// Fruits (Apple, Banana), Vegetables (Carrot), Nuts.
        /// </summary>
        private static RadTreeView Groceries()
        {
            RadTreeView tree = new RadTreeView();
            RadTreeNode fruits = tree.Nodes.Add("Fruits");
            fruits.Nodes.Add("Apple");
            fruits.Nodes.Add("Banana");
            tree.Nodes.Add("Vegetables").Nodes.Add("Carrot");
            tree.Nodes.Add("Nuts");
            return tree;
        }

        /// <summary>
        /// Lists visible nodes in depth-first order and does not descend into hidden ones, so
        /// children of a hidden node never appear.
        /// </summary>
        private static string[] Shown(RadTreeView tree)
        {
            List<string> shown = new List<string>();
            Action<RadTreeNodeCollection> walk = null;
            walk = nodes =>
            {
                foreach (RadTreeNode node in nodes.Where(n => n.Visible))
                {
                    shown.Add(node.Text);
                    walk(node.Nodes);
                }
            };
            walk(tree.Nodes);
            return shown.ToArray();
        }

        [Fact]
        public void TreeFilterPanelHidesNodesThatDoNotMatchAndKeepsTheirParents()
        {
            RadTreeView tree = Groceries();
            BasicNodeTextFilter textFilter = new BasicNodeTextFilter();
            CustomTreeFilterPanel filterPanel = new CustomTreeFilterPanel(new AbstractFilterMethod[] { textFilter });
            // The panel only raises FilterChanged; applying the filter to the tree is wired here.
            filterPanel.FilterChanged += (s, e) => filterPanel.Filter(tree);
            SplitContainer split = new SplitContainer();
            split.Panel1.Controls.Add(filterPanel);
            split.Panel2.Controls.Add(tree);
            tree.Dock = DockStyle.Fill;
            Show(split);
            TextBox input = All(filterPanel).OfType<TextBox>().Single();
            LinkLabel removeAll = All(filterPanel).OfType<LinkLabel>().Single();
            // The remove-all link is hidden while no filter is set.
            Assert.False(removeAll.Visible);

            // Case does not matter; a parent stays for a matching child, and a match's own
            // children stay too.
            input.Text = "AN";
            Assert.Equal(new[] { "Fruits", "Banana" }, Shown(tree));
            Assert.True(removeAll.Visible);
            // "fruit" matches only Fruits, yet Apple and Banana stay as children of a match.
            input.Text = "fruit";
            Assert.Equal(new[] { "Fruits", "Apple", "Banana" }, Shown(tree));
            input.Text = "xyz";
            Assert.Empty(Shown(tree));

            // Clearing empties the text box, shows every node again and hides the link.
            filterPanel.ClearFilter();
            Assert.Equal("", input.Text);
            Assert.Equal(new[] { "Fruits", "Apple", "Banana", "Vegetables", "Carrot", "Nuts" }, Shown(tree));
            Assert.False(removeAll.Visible);
        }
    }
}
