namespace CustomDataStructures
{
    /// <summary>
    /// The mass analyzer that recorded a scan; mass calibration defaults depend on it.
    /// </summary>
    public enum MassAnalyzerType
    {
        Orbitrap,
        TOF,
        QuadTOF
    }
}
