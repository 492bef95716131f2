/*
 * Declares four named target kinds, Stripped through UniprotId, valued zero to three.
 */
namespace Genesis.TransferObjects.Enums
{
	public enum TargetType
	{
		Stripped,
		PICMID,
		AccessionId,
		UniprotId

	}
}
