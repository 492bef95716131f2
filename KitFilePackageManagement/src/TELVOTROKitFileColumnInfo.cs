/*
 * Builds the table of accepted column header names for each EnumMTFKeys value, once per process,
 * through a lazily created singleton. The constructor calls init. For every enum member, init
 * starts a list with the member's name, dropping a lower-case tg_, eg_ or t_ prefix. It then
 * appends further header spellings, some of them taken from the string constants. The finished
 * table is copied into the inherited keywords and synonymes arrays, which are paired by index.
 */
using System.Linq;
using DataImportGridNS;
using ProteomicsTools.Data.TransitionMeasurement;

namespace KitFilePackageManagement
{
    public class TELVOTROKitFileColumnInfo : SynonymeHandler
    {
        /// <summary>
        /// Null until the first getInstance call; after that, the same object is shared by every
        /// caller.
        /// </summary>
        static TELVOTROKitFileColumnInfo instance = null;

        static readonly string Q1 = "q1";
        static readonly string Q3 = "q3";

        /// <summary>
        /// Private, so getInstance is the only way to get the table; each construction runs init
        /// once.
        /// </summary>
        TELVOTROKitFileColumnInfo()
        {
            init();
        }

        public static TELVOTROKitFileColumnInfo getInstance()
        {
            // The first call builds the instance and every later call returns that same object, so
            // init's table is built once.
            if (instance == null)
            {
                instance = new TELVOTROKitFileColumnInfo();
            }
            return instance;
        }
        /// <summary>
        /// Lower-case header names; several are appended as synonyms in init, so editing one of
        /// them changes which header matches that key.
        /// </summary>
        static readonly string PRECZ = "prec_z";
        static readonly string FRGZ = "frg_z";
        static readonly string FRGTYPE = "frg_type";
        static readonly string FRGNR = "frg_nr";
        static readonly string LOSSTYPE = "loss_type";
        static readonly string MOD = "mod";
        static readonly string TRANSID = "transition_id";
        static readonly string ORGID = "original_id";
        static readonly string ISOTOPE = "iso_type";
        static readonly string INTENSPREDICT = "intensity_predicted";
        static readonly string DECOY = "decoy";
        static readonly string TRPREDICT = "tr_predicted";
        static readonly string CE = "ce";
        static readonly string MYSQLTRANSID = "mysql_transition_id";
        static readonly string GROUPID = "group_id";
        static readonly string PROTEIN = "protein";
        static readonly string PEPTSEQUENCE = "peptide_sequence";
        static readonly string PEPTID = "peptide_id";
        static readonly string START = "start";
        static readonly string END = "end";
        static readonly string MYSQLASSAYID = "mysql_assay_id";
        static readonly string IRT = "irt";
        static readonly string FREQUENCY = "frequency";
        static readonly string POLARITY = "polarity";
        static readonly string RUNID = "run_id";
        static readonly string SSIRT = "ssirt";
        static readonly string TRANSSET = "transition_set_type";
        static readonly string LABEL = "label";
        private void init()
        {
            // Holds one entry per enum value; the loop below adds every key, so the indexer
            // lookups that follow always find their list.
            var columns = new System.Collections.Generic.Dictionary<EnumMTFKeys, System.Collections.Generic.List<string>>();
            // Enum.GetValues yields one item per named member, so two names sharing a value would
            // make Add throw on the duplicate key.
            foreach (EnumMTFKeys hd in System.Enum.GetValues(typeof(EnumMTFKeys)))
            {
                columns.Add(hd, new System.Collections.Generic.List<string>());
                var hdStr = hd.ToString();
                // The check is case-sensitive: eg_proteinResponseFactor becomes
                // proteinResponseFactor, while TG_Quantity keeps its full name because it starts
                // with upper-case TG_.
                if (hdStr.StartsWith("tg_") || hdStr.StartsWith("eg_") || hdStr.StartsWith("t_"))
                {
                    // Drops everything up to and including the first underscore; later underscores
                    // are kept.
                    hdStr = hdStr.Substring(hdStr.IndexOf("_") + 1);
                }
                columns[hd].Add(hdStr);
            }
            // Synonyms are appended after the enum-derived name, and List keeps repeats, so prec_z
            // ends up in this list three times: the enum name, the literal and PRECZ.
            columns[EnumMTFKeys.prec_z].AddRange(new string[] { "prec_z","PG.Charge", PRECZ });
            columns[EnumMTFKeys.FragmentMz].AddRange(new string[] { "FragmentMz", "FI.TheoreticalMz" });
            columns[EnumMTFKeys.frg_z].AddRange(new string[] { "frg_z", "FI.FrgZ", "FragmentCharge", FRGZ });
            columns[EnumMTFKeys.frg_type].AddRange(new string[] { "frg_type", "FragmentType", "FI.FrgType", FRGTYPE });
            columns[EnumMTFKeys.frg_nr].AddRange(new string[] { "frg_nr", "FragmentNumber", "FI.FrgNum", FRGNR });
            columns[EnumMTFKeys.loss_type].AddRange(new string[] { "FI.FrgLossType" });
            columns[EnumMTFKeys.transition_id].AddRange(new string[] { "transition_id", "transition id", TRANSID });
            columns[EnumMTFKeys.intensity_predicted].AddRange(new string[] { "relative_intensity", "FI.NormRelativeIntensity", "RelativeFragmentIntensity", INTENSPREDICT });
            columns[EnumMTFKeys.RawFile].AddRange(new string[] { "R.RawFile" });
            columns[EnumMTFKeys.decoy].AddRange(new string[] { "decoy", DECOY });
            columns[EnumMTFKeys.decoy_algorithm].AddRange(new string[] { "decoy_algorithm" });
            columns[EnumMTFKeys.ce].AddRange(new string[] { "ce" ,CE});
            columns[EnumMTFKeys.group_id].AddRange(new string[] { "group_id" , GROUPID});
            columns[EnumMTFKeys.protein].AddRange(new string[] { "protein_name", "protein_id","PG.ProteinId","protein",PROTEIN });
            columns[EnumMTFKeys.protein_label].AddRange(new string[] { "protein_label", "PG.ProteinDescription" });
            columns[EnumMTFKeys.peptide_sequence].AddRange(new string[] { "StrippedSequence", "stripped_sequence", "PG.StrippedSequence", "peptide_sequence", PEPTSEQUENCE });
            columns[EnumMTFKeys.mysql_assay_id].AddRange(new string[] { MYSQLASSAYID });
            columns[EnumMTFKeys.Confidence].AddRange(new string[] { "PG.Qvalue" });
            columns[EnumMTFKeys.irt].AddRange(new string[] { "PG.MedianiRTEmpirical" });
            columns[EnumMTFKeys.Workflow].AddRange(new string[] { "workflow" });
            // Adds back the full prefixed name, since the loop above stored only
            // proteinResponseFactor for this key.
            columns[EnumMTFKeys.eg_proteinResponseFactor].AddRange(new string[] { "eg_proteinResponseFactor" });
            columns[EnumMTFKeys.PrecursorMz].AddRange(new string[] { "PrecursorMz", "PG.Mz" });
            columns[EnumMTFKeys.TG_Precursorintensity].AddRange(new string[] { "PG.MS1Intensity" });
            columns[EnumMTFKeys.TG_NormalizedPrecursor].AddRange(new string[] { "PG.NormMS1Intensity" });
            // Two alternative spellings map to the same key, so a header named either TG.TotalArea
            // or FG.TotalArea selects TG_Quantity.
            columns[EnumMTFKeys.TG_Quantity].AddRange(new string[] { "TG.TotalArea", "FG.TotalArea" });
            columns[EnumMTFKeys.TG_SN].AddRange(new string[] { "TG.SignalToNoise", "FG.SignalToNoise" });
            columns[EnumMTFKeys.CMID].AddRange(new string[] { "clppid", "CMID" ,"PG.CMID"});
            columns[EnumMTFKeys.LMID].AddRange(new string[] { "lppid", "ModifiedSequence" });
            columns[EnumMTFKeys.PICMID].AddRange(new string[] { "PICMID", "PG.PICMID" });
            columns[EnumMTFKeys.LABEL].AddRange(new string[] { "label", LABEL });

            // Adds the enum name a second time, so this key's list holds mysql_transitions_id
            // twice.
            columns[EnumMTFKeys.mysql_transitions_id].AddRange(new string[] { EnumMTFKeys.mysql_transitions_id.ToString() });

            // keywords and synonymes are inherited arrays filled in parallel: synonymes[i] holds
            // every accepted header for keywords[i], which is the enum member's name.
            keywords = new string[columns.Count];
            synonymes = new string[keywords.Length][];
            var i = 0;
            foreach (var kvp in columns)
            {
                keywords[i] = kvp.Key.ToString();
                // Each row starts with the enum-derived name, followed by the appended synonyms in
                // the order they were added above.
                synonymes[i] = kvp.Value.ToArray();
                i++;
            }
        }
    }
}
