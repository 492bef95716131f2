using System;

namespace GenesisGlobal
{
    /// <summary>
    /// Tells that a global parameter changed.
    /// </summary>
    public class GlobalParemeterChangedEventArgs : EventArgs
    {
    }
}
