/*
 * Collects the set of target identifiers listed one per line in a target file. The file is named
 * directly or taken as the first *.target file in a folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;

namespace DataLayer.TargetDAO
{
    /// This class is used to pull peptide IDs from a target file
    public class Target_DAO
    {
        string targetFile;

        /// <summary>
        /// With only a folder, the first path Directory.GetFiles returns is used, and that order is
        /// not guaranteed. With no match, targetFile stays null and getTargets returns an empty
        /// set.
        /// </summary>
        public Target_DAO(string targetPath, string targetFile = null)
        {
            if (targetFile == null)
            {
                //target folder is provided
                String[] files = Directory.GetFiles(targetPath, "*.target");
                if (files != null && files.Length > 0)
                {
                    this.targetFile = files[0];

                }
            }
            else
                this.targetFile = targetFile;


        }

        public HashSet<String> getTargets()
        {
            HashSet<String> targets = new HashSet<string>();
            try
            {
                if(targetFile!=null && ! targetFile.Equals("") && FileUtil.checkResource(targetFile, false))
                {
                    using (StreamReader file = new StreamReader(targetFile))
                    {
                        String line;
                        while((line = file.ReadLine())!=null)
                        {
                            // Each line is trimmed and added to a set, so duplicates collapse and
                            // a blank line adds an empty string.
                            targets.Add(line.Trim());
                        }
                    }
                }
            }catch(IOException e)
            {

            }

            // On IOException, the lines read before the failure are still returned.
            return targets;
        }
    }
}
