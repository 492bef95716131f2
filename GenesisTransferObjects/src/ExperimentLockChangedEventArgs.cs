/*
 * Event arguments carrying one boolean lock status, given to the constructor and settable later.
 */
using System;

namespace Genesis.TransferObjects
{
    public class ExperimentLockChangedEventArgs : EventArgs
    {
        public bool lockStatus { get; set; }

        public ExperimentLockChangedEventArgs(bool val) { lockStatus = val; }
    }
}
