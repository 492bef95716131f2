using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// A protein entry of a sequence database; protein inference groups it by its inference id.
    /// </summary>
    public interface IProtein : IInferenceGroupingObject
    {
        /// <summary>
        /// The place of the entry in its database.
        /// </summary>
        int Index { get; set; }

        string Sequence { get; }

        /// <summary>
        /// The FASTA header of the entry.
        /// </summary>
        string FastaDescription { get; }

        /// <summary>
        /// The header fields by keyword.
        /// </summary>
        Dictionary<string, string> Meta { get; set; }

        /// <summary>
        /// The group id under which proteins of one gene are inferred together.
        /// </summary>
        string InferenceId { get; set; }

        bool IsDecoy { get; }

        IProtein copy();
    }
}
