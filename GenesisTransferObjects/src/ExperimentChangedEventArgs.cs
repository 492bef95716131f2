/*
 * Event arguments that signal an experiment change without carrying any data.
 */
using System;

namespace Genesis.TransferObjects
{
    public class ExperimentChangedEventArgs : EventArgs
    {
        public ExperimentChangedEventArgs() { }
    }
}
