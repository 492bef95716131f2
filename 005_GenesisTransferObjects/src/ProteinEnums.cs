using ProteomicsTransferObjects;

namespace Genesis.TransferObjects
{
	/// <summary>
	/// The source class of a protein.
	/// </summary>
	public enum ProteinType
	{
		Contaminant,Endogenous,Decoy,Unknown
	}

	public enum ProteinGroupType
	{
		SearchEngine,IDPicker,None
	}
}
