using System;
using System.Collections.Generic;
using MessageLoggerNS;
using ObserverLib;
using Telerik.WinControls.UI;

namespace ProteomicsTransferObjects.Observer
{
    /// <summary>
    /// Keeps the last lines logged on one channel at or above a level, formatted for reading
    /// ("HH:mm:ss  text", with the level in front from WARNING up), and shows them in the list
    /// boxes given to it. Lines arriving on other threads are handed to each box's UI thread.
    /// </summary>
    public class FormatedMessageObserver : IObserver
    {
        private readonly ErrorLevel level;
        private readonly int channel;
        private readonly int maxLines;
        private readonly LinkedList<string> lines = new LinkedList<string>();
        private readonly List<RadListControl> logBoxes = new List<RadListControl>();
        private readonly object linesLock = new object();

        /// <param name="level">The least serious level shown.</param>
        /// <param name="channel">The channel shown; -1 shows every channel.</param>
        /// <param name="maxLines">How many of the latest lines are kept and shown.</param>
        public FormatedMessageObserver(ErrorLevel level, int channel, int maxLines)
        {
            this.level = level;
            this.channel = channel;
            this.maxLines = maxLines;
        }

        /// <summary>
        /// Shows the lines kept so far in the box and every later line too.
        /// </summary>
        public void addLogBox(RadListControl logBox)
        {
            string[] current;
            lock (linesLock)
            {
                logBoxes.Add(logBox);
                current = new string[lines.Count];
                lines.CopyTo(current, 0);
            }
            show(logBox, current);
        }

        public void notify(ObserverMessage message)
        {
            LogMessage logMessage = message as LogMessage;
            if (logMessage == null || !logMessage.isAtLeast(level) || (channel >= 0 && logMessage.Channel != channel))
            {
                return;
            }
            string[] formatted = format(logMessage);
            RadListControl[] boxes;
            lock (linesLock)
            {
                foreach (string line in formatted)
                {
                    lines.AddLast(line);
                }
                while (lines.Count > maxLines)
                {
                    lines.RemoveFirst();
                }
                boxes = logBoxes.ToArray();
            }
            foreach (RadListControl box in boxes)
            {
                show(box, formatted);
            }
        }

        /// <summary>
        /// One list line per line of the text: the first with the time (and level from WARNING
        /// up), the others indented below it.
        /// </summary>
        private static string[] format(LogMessage logMessage)
        {
            string prefix = logMessage.Time.ToString("HH:mm:ss") + "  ";
            if (logMessage.isAtLeast(ErrorLevel.WARNING))
            {
                prefix += LogMessage.getLevelName(logMessage.Level) + ": ";
            }
            string[] textLines = logMessage.Text.Replace("\r\n", "\n").Split('\n');
            string[] result = new string[textLines.Length];
            for (int i = 0; i < textLines.Length; i++)
            {
                result[i] = (i == 0 ? prefix : new string(' ', prefix.Length)) + textLines[i];
            }
            return result;
        }

        private void show(RadListControl box, string[] newLines)
        {
            if (box.IsDisposed || newLines.Length == 0)
            {
                return;
            }
            // BeginInvoke does not wait, so the logging thread never blocks on the UI thread.
            if (box.InvokeRequired)
            {
                box.BeginInvoke(new Action<RadListControl, string[]>(append), box, newLines);
            }
            else
            {
                append(box, newLines);
            }
        }

        private void append(RadListControl box, string[] newLines)
        {
            if (box.IsDisposed)
            {
                return;
            }
            RadListDataItem last = null;
            foreach (string line in newLines)
            {
                last = new RadListDataItem(line);
                box.Items.Add(last);
            }
            while (box.Items.Count > maxLines)
            {
                box.Items.RemoveAt(0);
            }
            box.ListElement.ScrollToItem(last);
        }
    }
}
