/*
 * Holds helpers for kit files. One maps a column header row to EnumMTFKeys by position. The others
 * migrate older kit files so their metadata is split into a basic set and an extensive set. The
 * migration walks a directory tree, opens each .kit file with KitFileManager and rewrites only
 * files whose format is older than VKV8_ExtensiveMeta. An exception while handling one file is
 * printed, and the walk goes on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KitFilePackageManagement;
using KitFilePackageManagement.FileFormatVersions;
using ProteomicsTools.Data;
using ProteomicsTools.Data.TransitionMeasurement;

namespace KitFilePackageManagement
{
    public class KitUtil
    {
        /// <summary>
        /// Maps each header cell that parses as an EnumMTFKeys name to its column index. Cells that
        /// do not parse are skipped, and a repeated name keeps its last index. For example, {"x",
        /// "A"} gives {A: 1} when only A parses. Enum.TryParse also accepts numeric text and is
        /// case-sensitive here.
        /// </summary>
        public static Dictionary<EnumMTFKeys, int> InitializeHeader(string[] header)
        {
            Dictionary<EnumMTFKeys, int> headerkeys = new Dictionary<EnumMTFKeys, int>();

            for (int i = 0; i < header.Length; i++)
            {
                EnumMTFKeys key;
                if (Enum.TryParse(header[i], out key))
                    headerkeys[key] = i;
            }
            return headerkeys;
        }

        /// <summary>
        /// Processes the .kit files in parentDir first, then recurses into each subdirectory with
        /// the same crawl flag when crawl is true. The result is a depth-first pass over the whole
        /// tree.
        /// </summary>
        public static void FixAllOldLibrariesToSplitBasicFromExtensiveMeta(string parentDir, bool crawl = true)
        {
            foreach (string file in Directory.GetFiles(parentDir, "*.kit"))
            {
                FixOldLibrariesToSplitBasicFromExtensiveMeta(file);
            }
            if(crawl)
            {
                foreach (string dir in Directory.GetDirectories(parentDir))
                {
                    FixAllOldLibrariesToSplitBasicFromExtensiveMeta(dir, crawl);
                }
            }
        }

        public static void FixOldLibrariesToSplitBasicFromExtensiveMeta(string kitPath)
        {
            FileInfo file = new FileInfo(kitPath);
            Console.WriteLine(file.Name);
            try
            {
                KitFileManager manager = new KitFileManager(kitPath);
                // This comparison relies on the declaration order of Versions, so only files whose
                // format comes before VKV8_ExtensiveMeta are rewritten.
                if(manager.getKitFileTypeVersion() < Versions.VKV8_ExtensiveMeta)
                {
                    Dictionary<string, string> allMeta = manager.getMetaData();
                    Dictionary<string, string> basicMeta = new Dictionary<string, string>();
                    // Entries already in the extensive set are kept. A key that also appears in
                    // allMeta and is not basic is overwritten with the allMeta value.
                    Dictionary<string, string> extMeta = manager.getExtensiveMetaData();

                    HashSet<string> basicKeys = KitFileManager.getBasicMetaKeys();
                    foreach (var pair in allMeta)
                    {
                        if (basicKeys.Contains(pair.Key))
                        {
                            basicMeta[pair.Key] = pair.Value;
                        }
                        else
                        {
                            extMeta[pair.Key] = pair.Value;
                        }
                    }
                    // The merged extensive set is stored first. Then update receives only the
                    // basic entries, and commitMetaChanges writes the result.
                    manager.setExtensiveMetaData(extMeta);       
                    manager.update(null, basicMeta, false, null, null);
                    manager.commitMetaChanges();
                }
            }
            catch(Exception E)
            {
                // Catching here means one bad file is reported by name instead of aborting the
                // directory walk.
                Console.WriteLine("Error updating Kit File: " + file.Name + "\n"+ E.ToString());
            }
        }
    }

}
