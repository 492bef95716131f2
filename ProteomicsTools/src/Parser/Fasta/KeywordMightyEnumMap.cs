using ProteomicsTools.Data.TransitionMeasurement;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// The keywords under which FASTA header fields are kept in protein meta data, and the kit
    /// column each of them fills.
    /// </summary>
    public static class KeywordMightyEnumMap
    {
        public const string PROTEINID = "ProteinId";
        public const string UNIPROTID = "UniProtId";
        public const string GENEID = "GeneId";
        public const string PROTEINNAME = "ProteinName";
        public const string PROTEINDESCRIPTION = "ProteinDescription";
        public const string ORGANISM = "Organism";

        /// <summary>
        /// The kit column of a keyword, or null when it has none.
        /// </summary>
        public static EnumMTFKeys? TranslateToMightyEnum(string keyword)
        {
            switch (keyword)
            {
                case PROTEINID:
                    return EnumMTFKeys.PROTEIN_ID;
                case UNIPROTID:
                    return EnumMTFKeys.PrimaryAccession;
                case GENEID:
                    return EnumMTFKeys.GENE_ID;
                case PROTEINNAME:
                    return EnumMTFKeys.PROTEIN_NAME;
                case PROTEINDESCRIPTION:
                    return EnumMTFKeys.PROTEIN_DESCRIPTION;
                default:
                    return null;
            }
        }
    }
}
