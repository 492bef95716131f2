/*
 * Holds a GO term definition text with references grouped by key; ToString returns just the text,
 * null if unset.
 */
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Definition
    {
        public Definition() { }
        public string Description { get; set; }

        public Dictionary<string, List<string>> References { get; set; }
        
        public override string ToString()
        {
            return Description;
        }
    }
}
