using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;

namespace EnvironmentVariables
{
    /// <summary>
    /// Helpers shared by all parts of the program.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The layout of time stamps: 15 characters, sortable, usable in file names.
        /// </summary>
        private const string TIMESTAMP_FORMAT = "yyyyMMdd_HHmmss";

        private static readonly Random shuffleRandom = new Random();

        /// <summary>
        /// Parses a number whatever the machine's culture: both '.' and ',' are taken as the
        /// decimal separator. Throws a FormatException when the text is no number.
        /// </summary>
        public static double SafeParse(string s)
        {
            return double.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Like SafeParse, but returns false instead of throwing. "NaN" only counts as a number
        /// when allowNaN is set.
        /// </summary>
        public static bool TrySafeParse(string s, bool allowNaN, out double value)
        {
            value = double.NaN;
            if (s == null)
            {
                return false;
            }
            double parsed;
            if (!double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                return false;
            }
            if (double.IsNaN(parsed) && !allowNaN)
            {
                return false;
            }
            value = parsed;
            return true;
        }

        /// <summary>
        /// True for a blank cell and for the NaN text that tables (e.g. kit files) write for a
        /// cell without value.
        /// </summary>
        public static bool IsNotDefinedString(string s)
        {
            return string.IsNullOrWhiteSpace(s) || s.Trim().Equals(double.NaN.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses a date written by this machine, by another culture or as a time stamp of
        /// getTimeStampString.
        /// </summary>
        public static bool TrySafeParseDateTime(string s, out DateTime date)
        {
            date = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            s = s.Trim();
            return DateTime.TryParseExact(s, TIMESTAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// The text as a value of the given type (numbers read as SafeParse does, enums by name),
        /// or null when it is no such value.
        /// </summary>
        public static object validateType(Type type, string text)
        {
            try
            {
                Type t = Nullable.GetUnderlyingType(type) ?? type;
                if (t.IsEnum)
                {
                    return Enum.Parse(t, text.Trim(), true);
                }
                if (t == typeof(double) || t == typeof(float) || t == typeof(decimal))
                {
                    return Convert.ChangeType(SafeParse(text), t, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string getTimeStampString()
        {
            return getTimeStampString(DateTime.Now);
        }

        public static string getTimeStampString(DateTime date)
        {
            return date.ToString(TIMESTAMP_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads back a time stamp of getTimeStampString.
        /// </summary>
        public static DateTime parseDateTimeStampString(string stamp)
        {
            return DateTime.ParseExact(stamp, TIMESTAMP_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The number of running processes of this program, this one counted only when
        /// countThisInstance is set.
        /// </summary>
        public static int getRunningInstances(bool countThisInstance)
        {
            Process current = Process.GetCurrentProcess();
            int count = Process.GetProcessesByName(current.ProcessName).Length;
            return countThisInstance ? count : count - 1;
        }

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        /// <summary>
        /// Gives a windowed program a console to write to: the parent's when started from one,
        /// else a new one. Where the program already writes to a terminal nothing is needed.
        /// </summary>
        public static void AllocateConsole()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            if (!AttachConsole(-1))
            {
                AllocConsole();
            }
        }

        /// <summary>
        /// A full garbage collection, with the large object heap compacted when asked.
        /// </summary>
        public static void FlushFullGC(bool compactLargeObjectHeap = true, bool waitForFinalizers = true)
        {
            if (compactLargeObjectHeap)
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            }
            GC.Collect();
            if (waitForFinalizers)
            {
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// The peak working set of this process in megabytes.
        /// </summary>
        public static double getPeakWorkingSetMemory()
        {
            return Process.GetCurrentProcess().PeakWorkingSet64 / (1024.0 * 1024.0);
        }

        /// <summary>
        /// The form of a file path under which a file is known: full and with the system's
        /// separators, so two spellings of one file give one key.
        /// </summary>
        public static string toFilePathKey(string path)
        {
            return Path.GetFullPath(path);
        }

        public static int getNumberOfProcessors()
        {
            return Environment.ProcessorCount;
        }

        /// <summary>
        /// Restricts this process to the cores whose bits are set in the mask.
        /// </summary>
        public static void setCPUAffinity(ulong coreMask)
        {
            Process.GetCurrentProcess().ProcessorAffinity = new IntPtr((long)coreMask);
        }

        /// <summary>
        /// Sets or clears bit number position of the mask.
        /// </summary>
        public static void setBSP1Flag(bool value, int position, ref ulong bitSet)
        {
            if (value)
            {
                bitSet |= 1UL << position;
            }
            else
            {
                bitSet &= ~(1UL << position);
            }
        }

        public static string printIntWithLeadingZeros(int value, int digits)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
        }

        /// <summary>
        /// Opens the user manual that ships beside the program, where there is one.
        /// </summary>
        public static void CallHelp()
        {
            string manual = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual.pdf");
            if (File.Exists(manual))
            {
                Process.Start(manual);
            }
        }

        public static T getLastEnumEntry<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            return (T)values.GetValue(values.Length - 1);
        }

        /// <summary>
        /// Cuts the text into pieces of partLength characters; the last one may be shorter.
        /// </summary>
        public static List<string> SplitStringToEqualParts(string s, int partLength)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < s.Length; i += partLength)
            {
                parts.Add(s.Substring(i, Math.Min(partLength, s.Length - i)));
            }
            return parts;
        }

        /// <summary>
        /// Cuts a label to at most maxLength characters, marking the cut with "..."; keepEnd keeps
        /// the label's end instead of its start.
        /// </summary>
        public static string TrimLabel(string label, bool keepEnd, int maxLength)
        {
            if (label == null || label.Length <= maxLength)
            {
                return label;
            }
            int keep = Math.Max(0, maxLength - 3);
            return keepEnd ? "..." + label.Substring(label.Length - keep) : label.Substring(0, keep) + "...";
        }

        /// <summary>
        /// A number for display: up to three decimals, or in scientific notation when it is very
        /// large or very small.
        /// </summary>
        public static string autoDoubleToString(double value)
        {
            double abs = Math.Abs(value);
            if (abs != 0 && (abs >= 1e5 || abs < 1e-3))
            {
                return value.ToString("0.###E+0");
            }
            return value.ToString("0.###");
        }

        public static Image Resize(Image image, int width, int height)
        {
            return image.Resize(width, height);
        }

        /// <summary>
        /// The display name of an enum member (see EnumPropertyDisplayName).
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            return EnumPropertyDisplayName.GetDisplayName(value);
        }

        /// <summary>
        /// Adds each item that is not in the set yet.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            set.UnionWith(items);
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, Random rng = null)
        {
            Random r = rng ?? shuffleRandom;
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = r.Next(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        /// <summary>
        /// The values as doubles, e.g. for charts that plot double arrays.
        /// </summary>
        public static double[] convertFloatsToDoubles(float[] values)
        {
            double[] doubles = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                doubles[i] = values[i];
            }
            return doubles;
        }
    }
}
