/*
 * Console tool that rewrites protein IDs across the version history of kit panels. Main walks a
 * substitution folder tree alongside a panel folder tree. Each tab-separated .txt file is matched
 * to a panel whose file name contains the text file's base name. Subfolders are followed only when
 * a folder of the same name exists on both sides. replaceHistory loads every stored version of the
 * matched panel and swaps PROTEIN_ID values through the substitution table. It then replays the
 * versions in order into one new kit built beside the substitution file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReaderInterface;
using System.IO;

using ProteomicsTransferObjects.PROXI.HUPOMIV16;
using ProteomicsTransferObjects.PROXI.HUPOMIV16.Extensions;
using Telerik.WinControls;
using ProteomicsTools.Data.TransitionMeasurement;

using System.Threading;

namespace KitFilePackageManagement
{
    public class PanelModification
    {

        /// <summary>
        /// Runs the entry thread as a single-threaded apartment, which Windows Forms dialogs such
        /// as the message box in replaceHistory run on.
        /// </summary>
        [STAThread]//used to enable file open dialog        
        static void Main(string[] args)
        {
            string folder1 = @"V:\panel"; //folder named as "panel" in the server, containing .kit files
            string folder2 = @"X:\Transfer folder\UserA\For UserB"; //folder containing the file named as "...substitution...txt"            
            replaceRecursive(folder1, folder2);
        }

        /// <summary>
        /// Each call handles only the .txt files directly inside folder2. Recursion stops when no
        /// subfolder of folder2 has a same-named counterpart under folder1.
        /// </summary>
        private static void replaceRecursive(string folder1, string folder2) {
            //for all switch files in folder2, find corresponding panel in folder1 and replace all history entries
            foreach (string switchFile in Directory.GetFiles(folder2, "*.txt")) { //for all substitution files in folder2 .....
                FileInfo fiSwitch = new FileInfo(switchFile);
                foreach (string panel in Directory.GetFiles(folder1)) {
                    FileInfo fiPanel = new FileInfo(panel);
                    // The match strips the extension from the substitution file name and tests
                    // containment. For example, P12.txt matches the panel P12_plasma.kit. Because
                    // of the break, only the first match that GetFiles returns is used.
                    if (fiPanel.Name.Contains(fiSwitch.Name.Replace(fiSwitch.Extension, ""))) {                        
                        Console.WriteLine(fiPanel.Name + " -> " + fiSwitch.Name);
                        // Only a substitution file whose path contains this fixed text is applied.
                        // Any other match is logged above and then skipped.
                        if (!switchFile.Contains("1004_IC_Hs_LiS_DiDi"))
                            break;
                        replaceHistory(panel, switchFile);
                        break;
                    }
                }
            }
            foreach (string folder in Directory.GetDirectories(folder2)) {
                DirectoryInfo di = new DirectoryInfo(folder);
                // Paths are joined with a forward slash, which Windows file APIs accept as well as
                // a backslash.
                if (Directory.Exists(folder1 + "/" + di.Name)) {
                    replaceRecursive(folder1 + "/" + di.Name, folder);
                }
            }
        }

        private static void replaceHistory(string panel, string substituionFile) {
            Dictionary<string, string> substitition = new Dictionary<string, string>();
            StreamReader sr = new StreamReader(substituionFile);
            // The first line is read and thrown away as a header, so the loop starts at the data
            // rows.
            string line = sr.ReadLine();
            while ((line = sr.ReadLine()) != null) {
                string[] e = line.Split('\t');
                // Each row maps column 0, the old protein ID, to column 1, the new one. A repeated
                // old ID makes Dictionary.Add throw, and a line without a tab throws on e[1].
                substitition.Add(e[0], e[1]);
            }

            //open current panel
            KitFileManager current = new KitFileManager(panel);
            string[] versions = current.getKitVersions();
            //open files of history
            KitFileManager master = null;
            // Versions are replayed in the order getKitVersions returns them. The first version
            // with rows seeds the new kit, and each later one is applied as an update on top of
            // it.
            for (int i = 0; i < versions.Length; i++) {
                Console.WriteLine(versions[i]);
                KitFileManager kitManager = current.loadVersion(versions[i]);
                List<Dictionary<EnumMTFKeys, object>> picks = new List<Dictionary<EnumMTFKeys, object>>();
                
                IReader reader = kitManager.getKitReader(true);
                line = reader.ReadLine();
                string[] header = line.Split('\t');
                while ((line = reader.ReadLine()) != null) { //iterate each pick
                    string[] row = line.Split('\t');
                    Dictionary<EnumMTFKeys, object> dict = new Dictionary<EnumMTFKeys, object>();
                    for (int j = 0; j < row.Length; j++) {
                        // Header names must be EnumMTFKeys member names, because Enum.Parse throws
                        // on any other name. A row with more fields than the header throws on
                        // header[j]. Values are kept as raw strings.
                        EnumMTFKeys k = (EnumMTFKeys)Enum.Parse(typeof(EnumMTFKeys), header[j]);
                        dict[k] = row[j];
                    }
                    // A version without a PROTEIN_ID column throws KeyNotFoundException here. IDs
                    // missing from the table are kept unchanged and logged.
                    if (substitition.ContainsKey(dict[EnumMTFKeys.PROTEIN_ID].ToString())) { //substitute when match is found
                        dict[EnumMTFKeys.PROTEIN_ID] = substitition[dict[EnumMTFKeys.PROTEIN_ID].ToString()];                            
                    }
                    else {
                        Console.WriteLine("Replacement not Found for: " + dict[EnumMTFKeys.PROTEIN_ID].ToString());
                    }                            
                    picks.Add(dict);
                }
                if (picks.Count > 0) {
                    // Pauses five seconds before each write of the new kit.
                    Thread.Sleep(5000);
                    FileInfo panel2 = new FileInfo(panel);
                    FileInfo substituionFile2 = new FileInfo(substituionFile);
                    if (master == null) {
                        // The path passed names the result after the panel but places it in the
                        // substitution file's folder.
                        master = KitFileManager.build(picks, kitManager.getMetaData(), substituionFile2.Directory.FullName + "/" + panel2.Name, null, null, null);
                    }
                    else {
                        // Later versions update the same object and are saved each time, each with
                        // the metadata of its own source version.
                        master.update(picks, kitManager.getMetaData(), false, KitFileManager.getDefaultColumnsForFragmentID(), null);
                        master.save();
                    }
                }
                else {
                    // An empty version shows a modal error box and adds nothing. The loop then
                    // goes on to the next version.
                    RadMessageBox.Show("Selection does not contain any transitions!", "Invalid Selection", System.Windows.Forms.MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }            
        }
    }
}
