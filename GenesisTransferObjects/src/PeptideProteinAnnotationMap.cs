/*
 * Holds an ID and a map from string keys to lists of protein groups; getMap returns the live
 * dictionary, which callers edit directly.
 */
using System.Collections.Generic;
using OwnedListLib;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace Genesis.TransferObjects
{
    public class PeptideProteinAnnotationMap
    {
        Dictionary<string, List<ProteinGroup>> map = new Dictionary<string, List<ProteinGroup>>();

        public string Id { get; set;}

        public Dictionary<string, List<ProteinGroup>> getMap() { return map; }
    }
}
