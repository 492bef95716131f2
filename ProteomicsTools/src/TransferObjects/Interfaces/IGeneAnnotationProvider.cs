using System.Collections.Generic;
using ProteomicsTools.TransferObjects.GOManager;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// Gives the annotations of a protein, optionally only those of some namespaces.
    /// </summary>
    public interface IGeneAnnotationProvider
    {
        List<IGeneAnnotation> getAnnotation(string proteinID, HashSet<GONamespace> filter = null);
    }
}
