/*
 * Event arguments that carry a finished panel: a list of transitions, each a map from EnumMTFKeys
 * to its value, plus string metadata pairs, both stored exactly as passed in.
 */
using ProteomicsTools.Data.TransitionMeasurement;
using System;
using System.Collections.Generic;


namespace KitFilePackageManagement
{
    public class FinalizePanelDataArgs : EventArgs
    {
        public readonly List<Dictionary<EnumMTFKeys, object>> Transitions;
        public readonly Dictionary<string, string> Meta;

        public FinalizePanelDataArgs(List<Dictionary<EnumMTFKeys, object>> transitions, Dictionary<string, string> meta) {
            Meta = meta;
            this.Transitions = transitions;
        }
    }
}
