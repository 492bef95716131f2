/*
 * Turns the protein lists in each target precursor's ProteinsPerGroup into shared ProteinGroup
 * objects, built once per group ID. It also maps each Protein it creates to the precursors that
 * point to it. Each precursor gets each of its groups attached once.
 */
using SearchEngine_TransferObjects.CachingObjects;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace SearchEngineProcessLayer.ProteinGrouping
{
    public class TransformProteinObjects
    {
        public static void doTransform(List<Precursor> targetPrecursors, out Dictionary<string, ProteinGroup> pgIdToPG,
            out Dictionary<AProtein, List<Precursor>> protVersionToPrecursorList)
        {
            pgIdToPG = new Dictionary<string, ProteinGroup>();

            
            protVersionToPrecursorList = new Dictionary<AProtein, List<Precursor>>();

            foreach (var target in targetPrecursors)
            {
                foreach (var protList in target.Meta.ProteinsPerGroup)
                {
                    var PGKey = ProteinGroup.getPGID(protList);
                    if (pgIdToPG.ContainsKey(PGKey))
                    {
                        // The group already exists, so this precursor is appended to each of its
                        // proteins' lists instead of creating new Protein objects.
                        foreach (Protein prot in pgIdToPG[PGKey])
                        {
                            protVersionToPrecursorList[prot].Add(target);
                        }
                    }
                    else
                    {
                        var pg = new ProteinGroup(PGKey);
                        foreach (var iProt in protList)
                        {
                            var fastaFile = ((FASTAFileProteinEntry)iProt).FASTAFile;
                            // Each entry must be a FASTAFileProteinEntry; its InferenceId is
                            // resolved to a protein id through that FASTA file's ProteinIDMap.
                            var proteinId = ((FASTAFileProteinEntry)iProt).FASTAFile.ProteinIDMap[iProt.InferenceId];
                            var prot = new Protein(fastaFile, proteinId);
                            protVersionToPrecursorList.Add(prot, new List<Precursor> {target});
                            pg.addProtein(prot);
                        }
                        pgIdToPG.Add(PGKey, pg);
                    }
                    // The PGID check stops a precursor from getting the same group twice when the
                    // group was attached earlier.
                    if (target.Meta.ProteinGroups.Where(x => x.PGID == PGKey).ToList().Count == 0)
                    {
                        target.Meta.addPG(pgIdToPG[PGKey]);
                    }
                }
            }
        }
    }
}
