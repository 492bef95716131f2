/*
 * Declares three experiment setup modes, Normal, Batch and Merge, valued zero to two.
 */
namespace  Genesis.TransferObjects
{

	public enum ExperimentSetupMode
	{
		Normal,Batch,Merge
	}
}
