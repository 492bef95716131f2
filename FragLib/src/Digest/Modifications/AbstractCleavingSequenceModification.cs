/*
 * Abstract sequence modification with no members of its own; its constructor only hands both
 * terminal flags to the base.
 */
namespace FragLib.Digest.Modifications
{
    public abstract class AbstractCleavingSequenceModification : AbstractSequenceModification
    {
        public AbstractCleavingSequenceModification(bool isNTerminalModification, bool isCTerminalModification) : base(isNTerminalModification, isCTerminalModification) { }
    }
}
