using ProteomicsTransferObjects;

namespace Genesis.TransferObjects
{
	/// <summary>
	/// The source class of a protein.
	/// </summary>
	public enum ProteinType
	{
		Contaminant,Endogenous,Decoy,Unknown,
		CONTAMINANT = Contaminant, TARGET = Endogenous, DECOY = Decoy,
		/// <summary>
		/// A group of the proteins a peptide maps to (protein inference).
		/// </summary>
		PEPTIDE
	}

	public enum ProteinGroupType
	{
		SearchEngine,IDPicker,None,
		/// <summary>
		/// The groups the inference graph (IDPicker) defines; read back as IDPicker.
		/// </summary>
		GROUP_DEFINING = IDPicker,
		/// <summary>
		/// The grouping reported by the search engine (ProteinPilot ranks proteins by normalised rank sum).
		/// </summary>
		PROTEIN_PILOT_NORM_RANK_SUM = SearchEngine,
		/// <summary>
		/// The library generation's own inference groups.
		/// </summary>
		BGS = IDPicker, Inference = IDPicker, TELVOTRO_PROTEIN = IDPicker,
		/// <summary>
		/// The groups the search engine reported.
		/// </summary>
		SEACH_ENGINE_PROTEIN_IDS = SearchEngine, Default = SearchEngine
	}
}
