namespace ProteomicsTools.Data
{
    /// <summary>
    /// The kind of a kit or assay collection, stored by name in kit meta data.
    /// </summary>
    public enum AssayTypes
    {
        UNSPECIFIED,
        SRM,
        HRM,
        Targeted,
        Kit,
        AUTO,
        protein_id,
        protein_quant,
        PhosphoProtein,
        CellPharmR,
        Metabolite
    }
}
