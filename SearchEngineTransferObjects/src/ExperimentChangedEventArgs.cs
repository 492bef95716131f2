/*
 * Two event argument types: one carries nothing and signals an experiment change, and the other
 * carries a lock status as a bool.
 */
using System;

namespace SearchEngine_TransferObjects {
    public class ExperimentChangedEventArgs : EventArgs{
        public ExperimentChangedEventArgs() {

        }
    }
    public class ExperimentLockChangedEventArgs : EventArgs {
        public ExperimentLockChangedEventArgs(bool val) {
            lockStatus = val;
        }
        public bool lockStatus {
            set;
            get;
        }
    }
}
