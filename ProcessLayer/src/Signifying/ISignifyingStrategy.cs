/*
 * Strategy contract that runs identification on one fragment group within an LC run.
 */
using Genesis.TransferObjects;

namespace ProcessLayer.Signifying
{
    public interface ISignifyingStrategy
    {
        void identify(Genesis.TransferObjects.LcRun run,FragmentGroup pepGroup);
    }
}
