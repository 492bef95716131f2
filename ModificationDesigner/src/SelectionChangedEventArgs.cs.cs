/*
 * Wraps the ModificationObject involved in a selection change as the payload of a standard .NET
 * event; the property stays settable after construction.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;

namespace ModificationDesigner
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public ModificationObject modification { get; set; }
        public SelectionChangedEventArgs(ModificationObject modification)
        {
            this.modification = modification;
        }
    }
}
