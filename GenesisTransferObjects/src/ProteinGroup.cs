/*
 * Represents a group of proteins and exposes each protein-level attribute as one string joined
 * with ParserUtil.PROTEIN_SEPARATOR, in the order the proteins were added. Every joined property
 * is recomputed from myProteins on each read, so adding a protein through addProtein or the live
 * ProteinList changes all of them at once. GeneId and ProteinGroupDescription can instead be
 * pinned by their setters, which win over the computed join while non-empty. ProteinIdList and
 * FirstProteinID derive from ProteinGroupId by splitting on ';'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser;

namespace Genesis.TransferObjects
{
    public class ProteinGroup
    {
        public ProteinGroup(ProteinType proteinType)
        {
            this.Type = proteinType;
        }

        public ProteinGroup(ProteinType proteinType,  List<Protein> proteinList)
        {
            this.Type = proteinType;
            // AddRange copies the caller's elements into this group's own list, so later changes
            // to proteinList itself are not seen here; the Protein objects themselves are shared.
            myProteins.AddRange(proteinList);
        }

        /// <summary>
        /// Order in this list fixes the order of every joined string below.
        /// </summary>
        List<Protein> myProteins=new List<Protein>();
        /// <summary>
        /// Setter-held overrides for GeneId and ProteinGroupDescription; while they are null or
        /// empty the getters rebuild the value from the proteins.
        /// </summary>
        String geneids = string.Empty;
        String proteinGroupDescription = string.Empty;

        public string ProteinGroupId {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String accessionId = "";
                    // A null accession becomes an empty slot rather than being skipped, so slot i
                    // still matches protein i; e.g. accessions A, null, C give A<sep><sep>C. With
                    // no proteins the result is null, not empty.
                    if (protein.AccessionId != null)
                    {
                        accessionId = protein.AccessionId;
                    }
                    if (result == null)
                    {
                        result = accessionId;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + accessionId;
                    }
                }
                return result;
            }
        }

        public string ProteinGroupLabel
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String uniProtId = "";
                    // Prefers UniprotId, falls back to AccessionId, and leaves an empty slot only
                    // when both are null.
                    if (protein.UniprotId != null)
                    {
                        uniProtId = protein.UniprotId;
                    }
                    else if (protein.AccessionId != null)
                    {
                        uniProtId = protein.AccessionId;
                    }
                    if (result == null)
                    {
                        result = uniProtId;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + uniProtId;
                    }
                }
                return result;

            }
        }

        public string GeneId {
            get
            {
                // A non-empty value from the setter replaces the computed join entirely; setting
                // null or an empty string restores the join.
                if(!string.IsNullOrEmpty(geneids))
                {
                    return geneids;
                }
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String geneName = protein.GeneName;
                    // Unlike ProteinGroupId, null names are not replaced: a leading null keeps
                    // result null so the next name starts the string, while a later null appends
                    // just the separator. Example: [null, G2] gives G2, [G1, null] gives G1<sep>.
                    if (result == null)
                    {
                        result = geneName;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + geneName;
                    }
                }
                return result;
            }
            set
            {
                geneids = value;
            }
        }

        public string InferenceId
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    // Joined with the same null handling as GeneId.
                    String geneName = protein.InferenceId;
                    if (result == null)
                    {
                        result = geneName;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + geneName;
                    }
                }
                return result;
            }
        }

        public string ProteinNames
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String proteinName = protein.ProteinName;
                    if (result == null)
                    {
                        result = proteinName;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + proteinName;
                    }
                }
                return result;
            }
        }

        public string Organisms
        {
            get
            {
                String result = null;
                HashSet<String> setOfOrg = new HashSet<string>();
                String foundOrg=null;
                foreach (Protein protein in myProteins)
                {
                    foundOrg = protein.Organism;
                    // HashSet.Add ignores repeats, so the set counts distinct organisms, with null
                    // counted as one value.
                    setOfOrg.Add(foundOrg);
                    if (result == null)
                    {
                        result = foundOrg;
                    }
                    else
                    {                  
                        result += ParserUtil.PROTEIN_SEPARATOR + foundOrg;
                    }
                }
                // When every protein shares one organism it is returned once instead of repeated;
                // e.g. two Human proteins give Human, not Human<sep>Human. With no proteins the
                // set is empty and result stays null.
                if (setOfOrg.Count == 1)
                {
                    return foundOrg;
                }
                return result;
            }
        }

        public string UniprotId
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    // No fallback here: null UniProt ids follow the same leading-skip and
                    // trailing-separator behaviour as GeneId.
                    String uniProtId = protein.UniprotId;
                    if (result == null)
                    {
                        result = uniProtId;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + uniProtId;
                    }
                }
                return result;
            }
        }

        public string AccessionNumber
        {
            get
            {
                // Built by index so the separator goes only between entries; unlike the other
                // joins, an empty group returns an empty string rather than null, and a null
                // accession appends nothing.
                StringBuilder aggAccNo = new StringBuilder();
                int cId = myProteins.Count;
                for (int i=0; i< cId; i++)
                {
                    aggAccNo.Append(myProteins[i].AccessionId);
                    if(i< cId-1)
                    {
                        aggAccNo.Append(ParserUtil.PROTEIN_SEPARATOR);
                    }
                }
                return aggAccNo.ToString();
            }
        }

        public string FastaIdList
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String fastaID = protein.FastaId;
                    if (result == null)
                    {
                        result = fastaID;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + fastaID;
                    }
                }
                return result;


            }
        }

        public String ProteinGroupDescription
        {
            get
            {
                if (!String.IsNullOrEmpty(proteinGroupDescription))
                {
                    return proteinGroupDescription;
                }
                else
                {
                    String result = null;
                    foreach (Protein protein in myProteins)
                    {
                        String proteinDesc = protein.ProteinDesc;
                        // Tests IsNullOrEmpty rather than null, so leading empty descriptions are
                        // dropped and the first non-empty one starts the string; e.g. ["", D2]
                        // gives D2.
                        if (string.IsNullOrEmpty(result))
                        {
                            result = proteinDesc;
                        }
                        else
                        {
                            result += ParserUtil.PROTEIN_SEPARATOR + proteinDesc;
                        }
                    }
                    return result;
                }
            }
            set
            {
                proteinGroupDescription = value;
            }
        }

        public String ProteinFastaHeader
        {
            get
            {
                String result = null;
                foreach (Protein protein in myProteins)
                {
                    String fastaHeader = protein.FastaHeader;
                    if (result == null)
                    {
                        result = fastaHeader;
                    }
                    else
                    {
                        result += ParserUtil.PROTEIN_SEPARATOR + fastaHeader;
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Method to obtain list of individual protein ID anme from the protein group. 
        /// Typically, ID is a accesion number
        /// </summary>
        public List<String> ProteinIdList
        {
            get
            {
                // Splits ProteinGroupId on ';' and returns null for an empty group; null
                // accessions show up as empty entries because ProteinGroupId keeps their slots.
                string allProteinIDs = ProteinGroupId;
                if (allProteinIDs != null)
                {
                    char[] arr = new char[1] { ';' };
                    return allProteinIDs.Split(arr).ToList();
                }
                return null;
            }
        }

        public override string ToString()
        {
            return ProteinGroupId;
        }

        public ProteinType Type { get; set; }

        public bool IsTarget { get; set; }

        /// <summary>
        /// Modification position in each protein in the terms of protein sequence
        /// </summary>
        /// <param name="strippedSequence"></param>
        /// <param name="modPositions"></param>
        /// <returns></returns>
        public string getModificationSites(string strippedSequence, List<int> modPositions)
        {
            // Null or empty positions return null without visiting any protein; otherwise each
            // protein maps the peptide positions itself, and the results are joined in protein
            // order, with leading empty results dropped.
            if (modPositions != null && modPositions.Count > 0)
            {
                String modSites = String.Empty;
                foreach (Protein protein in myProteins)
                {
                    if (String.IsNullOrEmpty(modSites))
                    {
                        modSites = protein.getModificationPosition(strippedSequence, modPositions);
                    }
                    else
                    {
                        modSites += ParserUtil.PROTEIN_SEPARATOR + protein.getModificationPosition(strippedSequence, modPositions);
                    }
                }
                return modSites;
            }
            return null;
        }

        public string FirstProteinID
        {
            get
            {
                if (this.ProteinGroupId != null)
                {
                    // Takes the text before the first ';' of ProteinGroupId, which is the whole id
                    // when no ';' occurs; the result is null only for an empty group.
                    String[] proteinGroupData = this.ProteinGroupId.Split(new char[1] { ';' });
                    System.Collections.Generic.List<string> proteinGroups = proteinGroupData.ToList<String>();
                    return proteinGroups[0];
                }
                return null;
            }
        }

        public void addProtein(Protein currProtein)
        {
            myProteins.Add(currProtein);
        }

        public List<Protein> ProteinList
        {
            get
            {
                // Returns the live list, not a copy, so callers that add or remove entries change
                // every joined property.
                return myProteins;
            }
        }

        public string getProteinSequence()
        {
            // Only the first protein's sequence is returned, even for groups with several members.
            if (myProteins != null && myProteins.Count >0)
            {
                return myProteins[0].ProteinSeq;
            }
            return null;
        }



    }
}
