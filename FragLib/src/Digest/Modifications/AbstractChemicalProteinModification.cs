/*
 * Abstract sequence modification that adds no members and only passes both terminal flags to its
 * base.
 */
namespace FragLib.Digest.Modifications
{
    public abstract class AbstractChemicalProteinModification : AbstractSequenceModification
    {
        public AbstractChemicalProteinModification(bool isNTerminalModification, bool isCTerminalModification) : base(isNTerminalModification, isCTerminalModification) { }
    }
}
