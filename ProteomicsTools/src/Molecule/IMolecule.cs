namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// Marks a class that stands for a molecule.
    /// </summary>
    public interface IMolecule
    {
    }
}
