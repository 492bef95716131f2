namespace ProteomicsTools.TransferObjects.GOManager
{
    /// <summary>
    /// Gene Ontology evidence codes, named as they appear in GAF files. Stored as a byte in
    /// annotation files.
    /// </summary>
    public enum GOEvidence : byte
    {
        Unknown = 0,
        EXP, IDA, IPI, IMP, IGI, IEP,
        HTP, HDA, HMP, HGI, HEP,
        IBA, IBD, IKR, IRD,
        ISS, ISO, ISA, ISM, IGC, RCA,
        TAS, NAS, IC, ND, IEA
    }
}
