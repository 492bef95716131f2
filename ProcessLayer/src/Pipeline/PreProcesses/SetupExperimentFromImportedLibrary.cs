/*
 * Turns flat spectral-library rows into the precursors, fragment groups and fragment ions of the
 * experiment's first run. Each row describes one fragment ion. Rows with the same peptide CMID and
 * charge share one precursor, and rows with the same CMID within it share one fragment group,
 * whose apex PSM collects the ions. Missing optional fields fall back to defaults. A row that
 * fails is printed and skipped while later rows still load.
 */
namespace ProcessLayer.Pipeline.PreProcesses
{
    using FragLib.TransferObjects;
    using Genesis.TransferObjects;
    using ProteomicsTools.Data.TransitionMeasurement;
    using ProteomicsTools.Molecule;
    using System;
    using System.Collections.Generic;

    public class SetupExperimentFromImportedLibrary : AbstractPreprocessor
    {
        /// <summary>
        /// One dictionary per fragment ion row, keyed by library column.
        /// </summary>
        private List<Dictionary<EnumMTFKeys, string>> data;

        public SetupExperimentFromImportedLibrary(List<Dictionary<EnumMTFKeys, string>> data)
        {
            this.data = data;
        }

        public override void abort()
        {
        }

        public override bool allowBroadcast()
        {
            return false;
        }

        /// <summary>
        /// Every group created here gets exactly one such PSM, flagged apex, significant and not
        /// decoy, so steps filtering on apex or significance keep it.
        /// </summary>
        public MS2Spectra getNewPSM()
        {
            MS2Spectra spectra = new MS2Spectra();
            spectra.IsApex = true;
            spectra.Significant = true;
            spectra.isDecoy = false;
            return spectra;
        }

        public override string getName()
        {
            return "Initializing Experiment...";
        }

        internal override bool execute(ref Experiment exp)
        {
            // Uses the experiment's first run, which the pipeline adds empty before this step.
            LcRun run = exp[0];
            foreach (Dictionary<EnumMTFKeys, string> entry in this.data)
            {
                try
                {
                    // These six keys are required. A missing one makes the dictionary indexer
                    // throw KeyNotFoundException, and the catch below skips the whole row.
                    string CMID = entry[EnumMTFKeys.CMID];
                    string peptideCMID = entry[EnumMTFKeys.PepCMID];
                    string IntMID = entry[EnumMTFKeys.IMID];
                    string IntPepMID = entry[EnumMTFKeys.IPMID];
                    string peptideMID = entry[EnumMTFKeys.PepMID];
                    string MID = entry[EnumMTFKeys.MID];
                    byte ionNumber = 0;
                    if (entry.ContainsKey(EnumMTFKeys.FragIonNumber))
                    {
                        // TryParse writes 0 on failure, so an absent and an unparsable value both
                        // give ion number 0.
                        byte.TryParse(entry[EnumMTFKeys.FragIonNumber], out ionNumber);
                    }
                    ushort fragmentMz = 0;
                    if (entry.ContainsKey(EnumMTFKeys.FragMZ))
                    {
                        // ushort parsing accepts only whole numbers from 0 to 65535: "512" gives
                        // 512, while "512.3" or "70000" give 0.
                        ushort.TryParse(entry[EnumMTFKeys.FragMZ], out fragmentMz);
                    }
                    float measuredMZ = 0f;
                    if (entry.ContainsKey(EnumMTFKeys.MeasuredFragMZ))
                    {
                        float.TryParse(entry[EnumMTFKeys.MeasuredFragMZ], out measuredMZ);
                    }
                    IonTypes ionType = IonTypes.IMMON;
                    if (entry.ContainsKey(EnumMTFKeys.FragType))
                    {
                        // A failed Enum.TryParse writes the enum's default value, so an unknown
                        // type does not stay IMMON. Matching ignores case.
                        Enum.TryParse<IonTypes>(entry[EnumMTFKeys.FragType], true, out ionType);
                    }
                    // The loss is NONE when the column is absent.
                    LossType lossType = CommonFragmentLossTypesFactory.getInstance().getCommonLossType(CommonLossTypes.NONE);
                    if (entry.ContainsKey(EnumMTFKeys.NeutralLossType))
                    {
                        try
                        {
                            CommonLossTypes commonLossType;
                            // A known common loss name, in any letter case, maps to the shared
                            // loss type. Any other text creates a new loss type from the raw
                            // string. An exception from either path leaves NONE.
                            if (!Enum.TryParse<CommonLossTypes>(entry[EnumMTFKeys.NeutralLossType], true, out commonLossType))
                            {
                                lossType = CommonFragmentLossTypesFactory.getInstance().getNewLossType(entry[EnumMTFKeys.NeutralLossType]);
                            }
                            else
                            {
                                lossType = CommonFragmentLossTypesFactory.getInstance().getCommonLossType(commonLossType);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    double theoreticalMz = double.NaN;
                    if (entry.ContainsKey(EnumMTFKeys.MeasuredFragMZ))
                    {
                        EnvironmentVariables.Util.TrySafeParse(entry[EnumMTFKeys.MeasuredFragMZ], false, out theoreticalMz);
                    }
                    // Intensity stays NaN only when the column is absent; a present but unparsable
                    // value becomes 0, because TryParse writes 0 on failure.
                    float intensity = float.NaN;
                    if (entry.ContainsKey(EnumMTFKeys.IntensityRatio))
                    {
                        float.TryParse(entry[EnumMTFKeys.IntensityRatio], out intensity);
                    }
                    // iRT defaults to 0 and is stored only by the row that creates the precursor.
                    float iRT = 0f;
                    if (entry.ContainsKey(EnumMTFKeys.iRT))
                    {
                        float.TryParse(entry[EnumMTFKeys.iRT], out iRT);
                    }
                    string stripped = string.Empty;
                    if (entry.ContainsKey(EnumMTFKeys.StrippedPep))
                    {
                        stripped = entry[EnumMTFKeys.StrippedPep];
                    }
                    string leadingProteinId = string.Empty;
                    if (entry.ContainsKey(EnumMTFKeys.PrimaryIdProtein))
                    {
                        leadingProteinId = entry[EnumMTFKeys.PrimaryIdProtein];
                    }
                    string description = string.Empty;
                    if (entry.ContainsKey(EnumMTFKeys.PrimaryAccession))
                    {
                        description = entry[EnumMTFKeys.PrimaryAccession];
                    }
                    byte charge = 0;
                    if (entry.ContainsKey(EnumMTFKeys.Charge))
                    {
                        // Charge must fit a byte; an unparsable value becomes 0 and still forms
                        // part of the precursor key.
                        byte.TryParse(entry[EnumMTFKeys.Charge], out charge);
                    }
                    double precursorMz = double.NaN;
                    if (entry.ContainsKey(EnumMTFKeys.PrecursorMz))
                    {
                        EnvironmentVariables.Util.TrySafeParse(entry[EnumMTFKeys.PrecursorMz], false, out precursorMz);
                    }
                    // Joins peptide CMID and charge, so "P1" with charge 2 gives "P1.2". Rows
                    // matching on both land in the same precursor.
                    string key = peptideCMID + "." + charge;
                    Precursor precursor = run.findPrecursor(key);
                    FragmentGroup group;
                    if (precursor != null)
                    {
                        // For an existing precursor, the group is looked up by CMID and created,
                        // with its own apex PSM, only the first time that CMID appears.
                        group = precursor.findChannelFromCMID(CMID);
                        if (group == null)
                        {
                            group = new FragmentGroup(precursor.PrecursorMeta.getChannelMetaFromCMID(CMID, true));
                            precursor.addChannel(group);
                            group.addPSM(this.getNewPSM());
                        }
                    }
                    else
                    {
                        // A new precursor takes its protein description, leading protein IDs,
                        // MostAbundant flag and iRT from the row that creates it; later rows do
                        // not change these.
                        PrecursorMetaContainer precursorMeta = exp.getPrecursorMeta(peptideCMID, charge, key);
                        precursor = new Precursor(precursorMeta);
                        precursor.PrecursorMeta.SEAnnotatedProteinDescription = description;
                        precursor.PrecursorMeta.SEAnnotatedLeadingProteinIds = leadingProteinId;
                        precursor.MostAbundant = true;
                        group = new FragmentGroup(precursor.PrecursorMeta.getChannelMetaFromCMID(CMID, true));
                        precursor.addChannel(group);
                        run.addPrecursor(precursor);
                        group.addPSM(this.getNewPSM());
                        precursor.ObservediRT = iRT;
                    }
                    // These fields are rewritten by every row, so the last row for a precursor or
                    // group decides them. A later row without StrippedPep resets the sequence to
                    // empty.
                    group.Meta.CanonicalMoleculeID = CMID;
                    precursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = peptideCMID;
                    precursor.PrecursorMeta.Charge = charge;
                    precursor.PrecursorMeta.StrippedSequence = stripped;
                    precursor.PrecursorMeta.IntPMID = IntPepMID;
                    precursor.PrecursorMeta.PrimaryMoleculeId = peptideMID;
                    group.Meta.IntMID = IntMID;
                    group.Meta.MoleculeId = MID;
                    Genesis.TransferObjects.FragmentIon fragment = new Genesis.TransferObjects.FragmentIon(lossType, ionType, fragmentMz, ionNumber) {
                        Intensity = intensity,
                        MeasuredMZ = measuredMZ
                    };
                    // The ion goes into the group's apex spectrum. Groups made here get the apex
                    // PSM from getNewPSM before their first ion arrives.
                    group.ApexMs2Spectra.addFragment(fragment);
                }
                catch (Exception ex)
                {
                    // Any failure in a row is written to the console and the loop moves on;
                    // objects already added for that row stay in the run.
                    Console.WriteLine(ex);
                }
            }
            // Always reports success, even when every row failed.
            return true;
        }
    }
}
