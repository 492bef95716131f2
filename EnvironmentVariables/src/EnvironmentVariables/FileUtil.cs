/*
 * Static helpers that write, check, copy, move and delete files and folders, turn text into valid
 * file names, and classify table header lines and raw-file extensions. Methods that write, copy or
 * move first call createParentDirectory, so callers may target paths whose folders do not exist
 * yet. checkResource and waitForFileToGetAvailable test a file by opening it and catching the IO
 * and access exceptions instead of letting them out. SafeMove reports its outcome as a
 * FileOperationResult and copies whole folders through the recursive copyDirectory. The class
 * holds no state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace EnvironmentVariables
{
    /// <summary>
    /// Helpers for files and folders.
    /// </summary>
    public static class FileUtil
    {
        public static void ToFile(byte[] data, string path)
        {
            // File.WriteAllBytes replaces an existing file at the path.
            createParentDirectory(path);
            File.WriteAllBytes(path, data);
        }

        public static void ToFile(string text, string path)
        {
            createParentDirectory(path);
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// True when the file can be used: it exists and can be opened, or it does not exist yet
        /// and its folder does, so that it can be written. With isDirectory: the folder exists.
        /// </summary>
        public static bool checkResource(string path, bool isDirectory)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (isDirectory)
            {
                return Directory.Exists(path);
            }
            if (!File.Exists(path))
            {
                // A missing file counts as usable when its folder exists. GetFullPath comes first
                // so that a bare name such as "a.txt" resolves to the current folder; without it
                // GetDirectoryName would return an empty string, and that folder never exists.
                return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path)));
            }
            try
            {
                // Read access with FileShare.ReadWrite succeeds even while another process writes
                // the file. Only a lock that denies reading, or missing rights, makes this open
                // fail.
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static bool IsFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Waits up to the given number of seconds until no other process holds the file.
        /// </summary>
        public static bool waitForFileToGetAvailable(string path, long seconds)
        {
            // With seconds = 5, a held file is retried every 100 ms for about 5 s, roughly 50
            // attempts. With zero or negative seconds, only one attempt is made.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                try
                {
                    // Full access with FileShare.None succeeds only when no other handle is open
                    // on the file, so success means the file is free.
                    using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    // FileNotFoundException derives from IOException, so a missing file also lands
                    // here and returns false at once instead of waiting.
                    if (!File.Exists(path) || DateTime.Now >= end)
                    {
                        return false;
                    }
                    Thread.Sleep(100);
                }
                catch (UnauthorizedAccessException)
                {
                    // Waiting does not clear an access denial, so the method gives up at once.
                    return false;
                }
            }
        }

        public static void Copy(string source, string destination)
        {
            createParentDirectory(destination);
            File.Copy(source, destination, true);
        }

        public static void Move(string source, string destination, bool overwrite)
        {
            // File.Move throws when the destination exists, so the destination is deleted first
            // when overwriting. Without overwrite, an existing destination makes the move throw.
            if (overwrite && File.Exists(destination))
            {
                File.Delete(destination);
            }
            createParentDirectory(destination);
            File.Move(source, destination);
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Moves (or copies) a file or a whole folder. An existing destination is replaced only
        /// when overwrite is set.
        /// </summary>
        public static FileOperationResult SafeMove(string source, string destination, bool overwrite, bool copy)
        {
            // The source is classified once, and that result drives both the existence check and
            // the branch taken below.
            bool isDirectory = Directory.Exists(source);
            if (!isDirectory && !File.Exists(source))
            {
                return FileOperationResult.SRC_NOT_FOUND;
            }
            if (File.Exists(destination) || Directory.Exists(destination))
            {
                if (!overwrite)
                {
                    return FileOperationResult.ALREADY_EXISTS;
                }
                // An existing destination of either kind is removed, a folder with all its
                // contents. This step stands outside the try, so its exceptions reach the caller
                // instead of becoming FAILED.
                if (Directory.Exists(destination))
                {
                    Directory.Delete(destination, true);
                }
                else
                {
                    File.Delete(destination);
                }
            }
            try
            {
                createParentDirectory(destination);
                if (isDirectory)
                {
                    // A folder is moved by copying it and then deleting the source. Unlike
                    // Directory.Move, this also works across volumes.
                    copyDirectory(source, destination);
                    if (!copy)
                    {
                        Directory.Delete(source, true);
                    }
                }
                else if (copy)
                {
                    // No overwrite flag is needed, since any destination was removed above.
                    File.Copy(source, destination);
                }
                else
                {
                    File.Move(source, destination);
                }
                return FileOperationResult.OK;
            }
            catch (IOException)
            {
                return FileOperationResult.FAILED;
            }
            catch (UnauthorizedAccessException)
            {
                return FileOperationResult.FAILED;
            }
        }

        public static Icon ExtractAssociatedIcon(string path)
        {
            try
            {
                // Any exception, such as a missing file or a malformed path, yields null, which
                // callers must handle.
                return Icon.ExtractAssociatedIcon(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The file name of the path, without its extension when asked.
        /// </summary>
        public static string getFileName(string path, bool withoutExtension)
        {
            return withoutExtension ? Path.GetFileNameWithoutExtension(path) : Path.GetFileName(path);
        }

        public static string ReplaceFileExtension(string file, string extension)
        {
            return Path.ChangeExtension(file, extension);
        }

        /// <summary>
        /// The name with every character that a file name may not hold replaced by '_'.
        /// </summary>
        public static string toValidFileName(string name)
        {
            // The explicit characters make sure '/', '\\', ':' and the rest are replaced even
            // where the system list lacks them. For example, "a/b:c" becomes "a_b_c".
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                // Each character is replaced one for one, so the length stays the same.
                sb.Append(invalid.Contains(c) ? '_' : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Like toValidFileName; spaces are kept only with keepSpaces.
        /// </summary>
        public static string toFolderNameString(string name, bool keepSpaces)
        {
            // Trimming happens after replacement. For example, " my run " with keepSpaces false
            // becomes "my_run".
            string valid = toValidFileName(name).Trim();
            return keepSpaces ? valid : valid.Replace(' ', '_');
        }

        /// <summary>
        /// The valid file name made of the name, cut to at most maxLength characters.
        /// </summary>
        public static string getLongestValidFileNameSubString(string name, int maxLength)
        {
            string valid = toValidFileName(name);
            // The cut is made after replacement, so the result never exceeds maxLength characters.
            return valid.Length > maxLength ? valid.Substring(0, maxLength) : valid;
        }

        /// <summary>
        /// The separator of a table's header line: tab, semicolon or comma, the one found most.
        /// </summary>
        public static char? getSeparator(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            char? best = null;
            int bestCount = 0;
            // Because the comparison is strictly greater, a tie goes to the earlier candidate in
            // the order tab, semicolon, comma. For example, "a;b,c" gives ';', and a line with
            // none of the three gives null.
            foreach (char c in new[] { '\t', ';', ',' })
            {
                int count = line.Count(x => x == c);
                if (count > bestCount)
                {
                    best = c;
                    bestCount = count;
                }
            }
            return best;
        }

        /// <summary>
        /// The vendor format of a raw file, from its extension (with or without the dot).
        /// </summary>
        public static EnumMassSpecFileTypes getMassSpecFileTypeFromExtension(string extension)
        {
            // Leading dots are stripped and case is ignored, so ".RAW" and "raw" both map to
            // Thermo.
            switch (extension.TrimStart('.').ToLowerInvariant())
            {
                case "raw":
                    return EnumMassSpecFileTypes.Thermo;
                case "wiff":
                    return EnumMassSpecFileTypes.Absciex;
                case "d":
                case "baf":
                    return EnumMassSpecFileTypes.Bruker;
                default:
                    return EnumMassSpecFileTypes.Unknown;
            }
        }

        private static void createParentDirectory(string path)
        {
            // A root path has no parent, so GetDirectoryName returns null and the step is skipped.
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
            {
                // CreateDirectory makes every missing level and does nothing when the folder
                // already exists.
                Directory.CreateDirectory(dir);
            }
        }

        private static void copyDirectory(string source, string destination)
        {
            // Files are copied without overwrite, so the destination must not already hold them.
            // SafeMove clears the destination beforehand. Subfolders are copied depth first
            // through recursion.
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                copyDirectory(dir, Path.Combine(destination, Path.GetFileName(dir)));
            }
        }
    }
}
