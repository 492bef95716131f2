/*
 * Remembers the last folder used by each file or folder dialog, keyed by a caller-supplied object,
 * and optionally keeps those folders in a key=value text file. DialogDB loads that file lazily on
 * first access, and CommitDB rewrites the whole file after each change. Open and save dialogs get
 * a preset InitialDirectory and a FileOk handler that records the chosen file's folder. The folder
 * browser records its selection after OK. CenterWinDialog moves the folder browser over its owner
 * form while the dialog is showing. DialogDBPath must be set before the first DialogDB access to
 * load saved entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace System.Windows.Forms
{
    public class SmartFileDialog
    {

        /// <summary>
        /// Persistence file. While it is null, entries live only in memory and CommitDB writes
        /// nothing.
        /// </summary>
        public static string DialogDBPath;

        static SmartFileDialog()
        {

        }

        private static Dictionary<string, string> _dialogDB;
        /// <summary>
        /// Loaded only once: setting DialogDBPath after the first access does not reload it. A
        /// later duplicate key overwrites an earlier one. Read errors are swallowed, keeping
        /// whatever entries were read so far.
        /// </summary>
        public static Dictionary<string, string> DialogDB
        {
            get
            {
                if (_dialogDB == null)
                {
                    _dialogDB = new Dictionary<string, string>();
                    if ((DialogDBPath != null) && (File.Exists(DialogDBPath)))
                    {
                        try
                        {
                            string line = "";
                            StreamReader rSR = new StreamReader(DialogDBPath);

                            while ((line = rSR.ReadLine()) != null)
                            {

                                string[] items = line.Split(new char[] { '=' });
                                // A line with more or fewer than one '=' is ignored, e.g. "a=b=c",
                                // which is why generateKey strips '=' from keys.
                                if (items.Length == 2)
                                {
                                    _dialogDB[items[0]] = items[1];
                                }
                            }
                            rSR.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return _dialogDB;

            }
        }

        /// <summary>
        /// Key "MAP_RUN" becomes "open_MAP_RUN", so open, save and folder dialogs sharing a key
        /// still remember separate folders.
        /// </summary>
        public static OpenFileDialog getOpenFileDialog(object key)
        {
            string cKey = "open_" + generateKey(key);
            OpenFileDialog ofd = new OpenFileDialog();
            InitFileDialog(ofd, cKey);
            return ofd;
        }


        public static SaveFileDialog getSaveFileDialog(object key)
        {
            string cKey = "save_" + generateKey(key);
            SaveFileDialog ofd = new SaveFileDialog();
            InitFileDialog(ofd, cKey);
            return ofd;
        }

        public static DialogResult getFolderBrowserDialog(object key, out string path, string description = "", bool showNewFolderButton = true)
        {
            return getFolderBrowserDialog(null, key, out path, description, showNewFolderButton);
        }


        /// <summary>
        /// path is "" unless the user confirms. A remembered folder is used only if it still
        /// exists. The stored value has '/' replaced by '\' before saving.
        /// </summary>
        public static DialogResult getFolderBrowserDialog(Form owner, object key, out string path, string description = "", bool showNewFolderButton = true)
        {

            string cKey = "folder_" + generateKey(key);
            FolderBrowserDialog ofd = new FolderBrowserDialog();
            if (DialogDB.ContainsKey(cKey))
            {
                string d = DialogDB[cKey];
                if (Directory.Exists(d))
                {
                    ofd.SelectedPath = DialogDB[cKey];
                }
            }
            path = "";
            ofd.Description = description;
            ofd.ShowNewFolderButton = showNewFolderButton;
            DialogResult rval = DialogResult.None;

            // The helper's constructor posts a search to the owner's message queue. ShowDialog
            // pumps messages while it blocks, so the search runs with the dialog open. Disposal
            // stops any retry once the dialog closes. With a null owner nothing is moved.
            using (var d = new CenterWinDialog(owner))
            {
                if (owner != null)
                {
                    rval = ofd.ShowDialog(owner);
                }
                else
                {
                    rval = ofd.ShowDialog();
                }
            }
            if (rval == DialogResult.OK)
            {
                path = ofd.SelectedPath;
                if (Directory.Exists(path))
                {
                    DialogDB[cKey] = path.Replace("/", "\\");
                    CommitDB();
                }
            }
            ofd.Dispose();

            return rval;
        }

        /// <summary>
        /// Tag carries the storage key to d_FileOk. RestoreDirectory keeps the dialog from leaving
        /// the process working directory changed.
        /// </summary>
        private static void InitFileDialog(FileDialog dialog, string key)
        {

            dialog.RestoreDirectory = true;
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(d_FileOk);
            dialog.Tag = key;

            if (DialogDB.ContainsKey(key))
            {
                string d = DialogDB[key];
                if (Directory.Exists(d))
                {
                    dialog.InitialDirectory = DialogDB[key];
                }
            }

        }

        /// <summary>
        /// Saves the folder of FileName, then unsubscribes itself, so a reused dialog records only
        /// its first confirmed file.
        /// </summary>
        private static void d_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is System.Windows.Forms.FileDialog)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(((System.Windows.Forms.FileDialog)sender).FileName);
                DialogDB[((System.Windows.Forms.FileDialog)sender).Tag.ToString()] = fi.Directory.FullName.Replace("/", "\\");
                CommitDB();
                ((System.Windows.Forms.FileDialog)sender).FileOk -= new System.ComponentModel.CancelEventHandler(d_FileOk);
            }
        }

        /// <summary>
        /// Strips line breaks and '=' so each entry stays on one line and splits into exactly two
        /// parts. k must not be null because ToString is called on it.
        /// </summary>
        private static string generateKey(object k)
        {
            string key = k.ToString();
            key = key.Replace("\n", "");
            key = key.Replace("\r", "");
            key = key.Replace("=", "");
            return key;
        }

        /// <summary>
        /// Write errors are swallowed, so a failed save loses only persistence and the in-memory
        /// entry stays.
        /// </summary>
        private static void CommitDB()
        {

            if (DialogDBPath != null)
            {
                try
                {
                    StreamWriter sr = new StreamWriter(DialogDBPath);
                    foreach (var v in DialogDB)
                    {
                        sr.WriteLine(v.Key + "=" + v.Value);
                    }
                    sr.Close();
                }
                catch
                {
                }
            }
        }



        internal class CenterWinDialog : IDisposable
        {
            /// <summary>
            /// Counts search attempts. Dispose sets it to -1 so posted calls still pending return
            /// at once.
            /// </summary>
            private int mTries = 0;
            private Form mOwner;
            [System.Runtime.InteropServices.DllImport("user32.dll")]
            private static extern bool EnumThreadWindows(int tid,
                EnumThreadWndProc callback, IntPtr lp);
            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            private static extern int GetCurrentThreadId();
            [System.Runtime.InteropServices.DllImport("user32.dll")]
            private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder buffer, int buflen);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            private static extern bool GetWindowRect(IntPtr hWnd, out RECT rc);

            [System.Runtime.InteropServices.DllImport("user32.dll")]
            private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int w, int h, bool repaint);

            private struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }
            private delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lp);

            public CenterWinDialog(Form owner)
            {
                mOwner = owner;
                if (owner != null)
                    owner.BeginInvoke(new MethodInvoker(findDialog));
            }
            /// <summary>
            /// EnumThreadWindows returns true when checkWindow never stopped it, meaning the dialog
            /// was not found yet. The search is then reposted, giving 10 tries in all (mTries 0
            /// through 9).
            /// </summary>
            private void findDialog()
            {
                if (mTries < 0) return;
                EnumThreadWndProc callback = new EnumThreadWndProc(checkWindow);

                if (EnumThreadWindows(GetCurrentThreadId(), callback, IntPtr.Zero))
                {
                    if (++mTries < 10) mOwner.BeginInvoke(new MethodInvoker(findDialog));
                }
            }
            /// <summary>
            /// Windows whose class name differs from the compared one are skipped by returning
            /// true. For an owner at x 100 and width 800 with a 400-wide dialog, the new left edge
            /// is 100 + (800 - 400) / 2 = 300. Returning false ends the enumeration.
            /// </summary>
            private bool checkWindow(IntPtr hWnd, IntPtr lp)
            {
                StringBuilder sb = new StringBuilder(260);
                GetClassName(hWnd, sb, sb.Capacity);
                if (sb.ToString() != "#32770")
                    return true;

                Rectangle frmRect = new Rectangle(mOwner.Location, mOwner.Size);
                RECT dlgRect;
                GetWindowRect(hWnd, out dlgRect);
                MoveWindow(hWnd,
                    frmRect.Left + (frmRect.Width - dlgRect.Right + dlgRect.Left) / 2,
                    frmRect.Top + (frmRect.Height - dlgRect.Bottom + dlgRect.Top) / 2,
                    dlgRect.Right - dlgRect.Left,
                    dlgRect.Bottom - dlgRect.Top, true);
                return false;
            }

            public void Dispose()
            {
                mTries = -1;
            }
        }
    }
}
