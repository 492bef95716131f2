using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// One modification named in a modified sequence. ModificationKey is the site followed by the
    /// name in brackets, e.g. "M[Oxidation]" or "_[Acetyl]" for a terminus; Position is the place
    /// in the stripped sequence with its termini ("_PEPTIDE_": 0 is the N-terminus). ModObject is
    /// the repository modification once a builder has mapped the name.
    /// </summary>
    public class ParsedModification
    {
        public ParsedModification(string modificationKey, string name, int position)
        {
            ModificationKey = modificationKey;
            Name = name;
            Position = position;
        }

        public string ModificationKey { get; private set; }

        public string Name { get; private set; }

        public int Position { get; private set; }

        public ModificationObject ModObject { get; set; }
    }
}
