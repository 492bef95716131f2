/*
 * Opens test.kit, loads the third-from-last entry returned by getKitVersions, and saves that
 * version over test.kit. The file needs at least three versions for the index to exist.
 */
using KitFilePackageManagement.FileFormatVersions;
using ProteomicsTools;
using System;
using System.Windows.Forms;

namespace KitFilePackageManagement.Testing
{
    public class TestMain
    {
        [STAThread]
        static void Main(string[] args)
        {

            string kitPath = "test.kit";
            KitFileManager manager = new KitFileManager(kitPath);
            string[] kitVersions = manager.getKitVersions();
            KitFileManager versionedManager = manager.loadVersion(kitVersions[kitVersions.Length-3]);

            versionedManager.saveAs("test.kit");
        }
    }
}
