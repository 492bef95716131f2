/*
 * Defines QcEnum, the integer key of each quality metric, with display text for most members set
 * by EnumPropertyDisplayName. Members without initializers take the values 0 to 109 in declaration
 * order, from EG_AreaCV to PSM_Charge_8. The final block adds other spellings whose initializers
 * name an existing member, so Enum.Parse of such a name yields that member's value rather than a
 * new one. EG_IsIdentifiedEndogenous is different: it is a member with its own value, tied to
 * EG_isIdentifiedReference only through its DepricatedQCKey attribute.
 */
namespace QualityControl.Enums
{
    using System;
    using EnvironmentVariables;

    /// <summary>
    /// All quality metrics. The members have no explicit values, so inserting or reordering members
    /// shifts the integer value of every member after them. QC files store these values, so new
    /// members are added after the last one and other spellings are aliases (at the end).
    /// </summary>
    public enum QcEnum
    {
        /// <summary>
        /// EG_AreaCV is 0, which is also default(QcEnum), so an unassigned QcEnum field or array
        /// slot reads as this metric.
        /// </summary>
        [EnumPropertyDisplayName("CV Area", "")]
        EG_AreaCV,

        [EnumPropertyDisplayName("Total Peak Area Target", "")]
        EG_TargetTotalPeakArea,

        [EnumPropertyDisplayName("Total Peak Area Reference", "")]
        EG_ReferenceTotalPeakArea,

        [EnumPropertyDisplayName("iRT Empirical", "")]
        EG_iRTEmpirical,

        [EnumPropertyDisplayName("Retention Time", "")]
        EG_RTEmpirical,

        [EnumPropertyDisplayName("Absolute Delta iRT", "")]
        EG_AbsDeltaiRT,

        [EnumPropertyDisplayName("Delta iRT", "")]
        EG_DeltaiRT,

        [EnumPropertyDisplayName("Delta RT", "")]
        EG_DeltaRT,

        [EnumPropertyDisplayName("Mean Tailing Factor", "")]
        EG_MeanTailingFactor,

        [EnumPropertyDisplayName("Peak Shape Correlation", "")]
        EG_XcorrScore,

        [EnumPropertyDisplayName("Pairwise Fragment Peak Shape Correlation", "")]
        EG_XcorrScorePairwise,

        [EnumPropertyDisplayName("Signal to Noise", "")]
        EG_TargetSignalToNoise,

        [EnumPropertyDisplayName("Library Intensity Correlation", "")]
        EG_IntCorrScore,

        [EnumPropertyDisplayName("Log10 Sum Intensity", "")]
        EG_Log10IntensityScore,

        [EnumPropertyDisplayName("CScore", "")]
        EG_Cscore,

        [EnumPropertyDisplayName("FWHM", "")]
        EG_FWHM,

        [EnumPropertyDisplayName("Datapoints Per Peak", "")]
        EG_DatapointsPerPeak,

        [EnumPropertyDisplayName("Peak Fully Eluted", "")]
        EG_PeakFullyEluted,

        /// <summary>
        /// EG_IsIdentified (18) has the same display text as R_PeptideIds (40), so the label alone
        /// cannot tell the two members apart.
        /// </summary>
        [EnumPropertyDisplayName("Identified Peptides", "")]
        EG_IsIdentified,

        [EnumPropertyDisplayName("Identified Endogenous", "")]
        EG_isIdentifiedReference,

        [EnumPropertyDisplayName("Identified Target", "")]
        EG_IsIdentifiedTarget,

        [EnumPropertyDisplayName("Peptide Count", "")]
        EG_Count,

        [EnumPropertyDisplayName("Total Fragment Intensity", "")]
        TotalFragmentIntensity,

        [EnumPropertyDisplayName("MS1 Quantity", "")]
        MS1Quantity,

        [EnumPropertyDisplayName("Missed Cleavage Ratio", "")]
        MissedCleavageRatio,


        /// <summary>
        /// Worked example: DynamicRange is 25. A member inserted anywhere above it would make it 26
        /// and move every later value up by one, so a stored 25 would then read as whatever member
        /// now holds 25.
        /// </summary>
        [EnumPropertyDisplayName("Dynamic Range", "")]
        DynamicRange,
        [EnumPropertyDisplayName("PICMID Count", "")]
        PICMIDCount,
        /// <summary>
        /// MidUniquePICMIDCount, LateUniquePICMIDCount and EarlyElutingPICMIDCount (27 to 29) carry
        /// no EnumPropertyDisplayName, unlike PICMIDCount (26) above them.
        /// </summary>
        MidUniquePICMIDCount,
        LateUniquePICMIDCount,
        EarlyElutingPICMIDCount,

        [EnumPropertyDisplayName("MS Count", "")]
        MsCount,

        [EnumPropertyDisplayName("MS/MS Count", "")]
        MsMsCount,

        [EnumPropertyDisplayName("Acquisition Date", "")]
        AcquisitionDate,

        UserTag,

        [EnumPropertyDisplayName("Gradient Length", "")]
        R_GradientLength,

        [EnumPropertyDisplayName("Sensitivity", "")]
        R_Sensitivity,

        [EnumPropertyDisplayName("Peak Capacity", "")]
        R_PeakCapacity,

        [EnumPropertyDisplayName("Peak Capacity after Calibration", "")]
        R_PeakCapacity_EXTENSIVE,

        [EnumPropertyDisplayName("Peak Capacity Endogenous", "")]
        R_PeakCapacity_ENDOGENOUS,

        [EnumPropertyDisplayName("Identified Precursors", "")]
        R_AssayIds,

        [EnumPropertyDisplayName("Identified Peptides", "")]
        R_PeptideIds,

        [EnumPropertyDisplayName("Identified Proteins", "")]
        R_ProteinIds,

        [EnumPropertyDisplayName("Identified Protein groups", "")]
        R_ProteinGroupIds,

        [EnumPropertyDisplayName("Uncalibrated m/z - Calibrated m/z [ppm]", "")]
        R_CalibrationMzDifference,

        [EnumPropertyDisplayName("MS2 m/z Accuracy before Calibration", "")]
        R_MassAccuracyUncalibrated,

        [EnumPropertyDisplayName("MS2 m/z Precision after Calibration", "")]
        R_MassAccuracyCalibrated,

        [EnumPropertyDisplayName("MS1 m/z Accuracy before Calibration", "")]
        R_MS1MassAccuracyUncalibrated,

        [EnumPropertyDisplayName("MS1 m/z Precision after Calibration", "")]
        R_MS1MassAccuracyCalibrated,

        [EnumPropertyDisplayName("Average MS1 intensity of contaminants", "")]
        R_ContaminantMS1Intensity,

        [EnumPropertyDisplayName("PPM MS2 Mass Shift", "")]
        EG_PPMMassShift,

        [EnumPropertyDisplayName("PPM MS1 Mass Shift", "")]
        EG_PPM_MS1MassShift,

        /// <summary>
        /// R_TIC_RTs (51) and R_TIC_Intensities (52) have no display name; the aliases RT and
        /// Intensity resolve to them, so Enum.Parse of "RT" gives 51.
        /// </summary>
        R_TIC_RTs,
        R_TIC_Intensities,

        [EnumPropertyDisplayName("MS Injection Time", "")]
        MsInjectionTime,
        [EnumPropertyDisplayName("MS/MS Injection Time", "")]
        Ms2InjectionTime,

        [EnumPropertyDisplayName("MS/MS Peak Count", "")]
        Ms2PeakCount,

        [EnumPropertyDisplayName("Unassigned Precurosr Intensity", "")]
        UnassignedPrecursorIntensity,

        [EnumPropertyDisplayName("Retention Length", "")]
        RetentionLength,

        [EnumPropertyDisplayName("Precursor Mass Error", "")]
        PrecursorMassError,

        [EnumPropertyDisplayName("Peptide Absolute Amount", "")]
        PeptideAbsoluteAmount,
        /// <summary>
        /// PeptideAbsoluteAmountUnit through R_NumMS2NotReachedMaxFillTime take 60 to 68 and carry
        /// no display name; EG_PeakCapacity (61) is a separate key from R_PeakCapacity (36).
        /// </summary>
        PeptideAbsoluteAmountUnit,
        EG_PeakCapacity,
        R_PercentIdentificationAtMaxMs2FillTime,
        Ms1RetentionTime,
        R_PercentReachedMaxMS1FillTime,
        R_PercentReachedMaxMS2FillTime,
        Ms2RetentionTime,
        R_PercentIdentificationAtNotMaxMs2FillTime,
        R_NumMS2NotReachedMaxFillTime,


        [EnumPropertyDisplayName("MS1 Resolution", "")]
        R_Resolution_MS1,

        [EnumPropertyDisplayName("MS2 Resolution", "")]
        R_Resolution_MS2,

        /// <summary>
        /// The event members alternate MS1 and MS2 from Q1 to Q4, so R_RTQ1MS1 is 71 and R_RTQ4MS2
        /// is 78; the MS1_Events and MS2_Events aliases map onto them.
        /// </summary>
        [EnumPropertyDisplayName("MS1 events in Q1 per RT-duration", "")]
        R_RTQ1MS1,

        [EnumPropertyDisplayName("MS2 events in Q1 per RT-duration", "")]
        R_RTQ1MS2,

        [EnumPropertyDisplayName("MS1 events in Q2 per RT-duration", "")]
        R_RTQ2MS1,

        [EnumPropertyDisplayName("MS2 events in Q2 per RT-duration", "")]
        R_RTQ2MS2,

        [EnumPropertyDisplayName("MS1 events in Q3 per RT-duration", "")]
        R_RTQ3MS1,

        [EnumPropertyDisplayName("MS2 events in Q3 per RT-duration", "")]
        R_RTQ3MS2,

        [EnumPropertyDisplayName("MS1 events in Q4 per RT-duration", "")]
        R_RTQ4MS1,

        [EnumPropertyDisplayName("MS2 events in Q4 per RT-duration", "")]
        R_RTQ4MS2,

        [EnumPropertyDisplayName("Max MS1 Frequency", "")]
        R_MaxFreqMS1,

        [EnumPropertyDisplayName("Max MS2 Frequency", "")]
        R_MaxFreqMS2,

        [EnumPropertyDisplayName("MS1-Density-Q1", "")]
        R_MS1DensityQ1,

        [EnumPropertyDisplayName("MS1-Density-Q2", "")]
        R_MS1DensityQ2,

        [EnumPropertyDisplayName("MS1-Density-Q3", "")]
        R_MS1DensityQ3,

        [EnumPropertyDisplayName("MS2-Density-Q1", "")]
        R_MS2DensityQ1,

        [EnumPropertyDisplayName("MS2-Density-Q2", "")]
        R_MS2DensityQ2,

        [EnumPropertyDisplayName("MS2-Density-Q3", "")]
        R_MS2DensityQ3,

        [EnumPropertyDisplayName("AUC TIC Q1", "")]
        R_AucTICQ1,

        [EnumPropertyDisplayName("AUC TIC Q2", "")]
        R_AucTICQ2,

        [EnumPropertyDisplayName("AUC TIC Q3", "")]
        R_AucTICQ3,

        [EnumPropertyDisplayName("AUC TIC Q4", "")]
        R_AucTICQ4,

        /// <summary>
        /// The ratio and change-ratio members start at Q2; there are no Q1 members for them, which
        /// is why their aliases below are offset.
        /// </summary>
        [EnumPropertyDisplayName("TIC ratio Q2", "")]
        R_TICRatioQ2,

        [EnumPropertyDisplayName("TIC ratio Q3", "")]
        R_TICRatioQ3,

        [EnumPropertyDisplayName("TIC ratio Q4", "")]
        R_TICRatioQ4,

        [EnumPropertyDisplayName("TIC Change ratio Q2", "")]
        R_TICChangeRatioQ2,

        [EnumPropertyDisplayName("TIC Change ratio Q3", "")]
        R_TICChangeRatioQ3,

        [EnumPropertyDisplayName("TIC Change ratio Q4", "")]
        R_TICChangeRatioQ4,

        [EnumPropertyDisplayName("PSM Charge 1", "")]
        R_MS2_PRECZ_1,

        [EnumPropertyDisplayName("PSM Charge 2", "")]
        R_MS2_PRECZ_2,

        [EnumPropertyDisplayName("PSM Charge 3", "")]
        R_MS2_PRECZ_3,

        [EnumPropertyDisplayName("PSM Charge 4", "")]
        R_MS2_PRECZ_4,

        [EnumPropertyDisplayName("PSM Charge 5", "")]
        R_MS2_PRECZ_5,  

        [EnumPropertyDisplayName("PSM Charge > 5", "")]
        R_MS2_PRECZ_MORE,
        [EnumPropertyDisplayName("PSM Charge likely 1", "")]
        R_MS2_PRECZ_LIKELY_1,

        [EnumPropertyDisplayName("PSM Charge likely multi", "")]
        R_MS2_PRECZ_LIKELY_MULTI,

        /// <summary>
        /// Unlike the aliases, this member has its own value, 105, not the 19 of
        /// EG_isIdentifiedReference, so the two compare unequal. The attribute names that member as
        /// a plain string, and renaming it does not update the string.
        /// </summary>
        [DepricatedQCKey("EG_isIdentifiedReference", typeof(QcEnum))]
        EG_IsIdentifiedEndogenous,

        /// <summary>
        /// Keys of the search engine's dashboard that no value is written for yet: the PSM charge
        /// profile's key and the charges 6 to 8. New members go here, after all stored values.
        /// </summary>
        [EnumPropertyDisplayName("PSM Charge", "")]
        PSM_Charge,

        /// <summary>
        /// PSM_Charge is 106 and charges 6 to 8 take 107 to 109. They are real members, not
        /// aliases, so unlike PSM_Charge_2 to PSM_Charge_5 they are keys distinct from every
        /// R_MS2_PRECZ member.
        /// </summary>
        [EnumPropertyDisplayName("PSM Charge 6", "")]
        PSM_Charge_6,

        [EnumPropertyDisplayName("PSM Charge 7", "")]
        PSM_Charge_7,

        [EnumPropertyDisplayName("PSM Charge 8", "")]
        PSM_Charge_8,

        /// <summary>
        /// The search engine's dashboard names for the values its runs write (the ids of their
        /// QcValue attributes): aliases of those members, so they add no value of their own.
        /// </summary>
        MS1 = MsCount,
        /// <summary>
        /// MS1 (above) and MS2 resolve to the scan counts MsCount (30) and MsMsCount (31), not
        /// MS1Quantity (23). Because several names share each of these values, Enum.ToString and
        /// Enum.GetName may return either name, so code must not depend on which one comes back.
        /// </summary>
        MS2 = MsMsCount,
        Gradient_Length = R_GradientLength,
        /// <summary>
        /// The minute counts 5, 10, 20 and 30 map in order onto Q1 to Q4; for example
        /// MS1_Events_20_Minutes equals R_RTQ3MS1 (75).
        /// </summary>
        MS1_Events_5_Minutes = R_RTQ1MS1,
        MS1_Events_10_Minutes = R_RTQ2MS1,
        MS1_Events_20_Minutes = R_RTQ3MS1,
        MS1_Events_30_Minutes = R_RTQ4MS1,
        MS2_Events_5_Minutes = R_RTQ1MS2,
        MS2_Events_10_Minutes = R_RTQ2MS2,
        MS2_Events_20_Minutes = R_RTQ3MS2,
        MS2_Events_30_Minutes = R_RTQ4MS2,
        MS1_Max_Scan_Freq = R_MaxFreqMS1,
        MS2_Max_Scan_Freq = R_MaxFreqMS2,
        RT = R_TIC_RTs,
        Intensity = R_TIC_Intensities,
        /// <summary>
        /// TIC_Minute005 to TIC_Minute030 equal R_AucTICQ1 to R_AucTICQ4, values 87 to 90.
        /// </summary>
        TIC_Minute005 = R_AucTICQ1,
        TIC_Minute010 = R_AucTICQ2,
        TIC_Minute020 = R_AucTICQ3,
        TIC_Minute030 = R_AucTICQ4,
        /// <summary>
        /// The ratio aliases are shifted by one: TIC_Ratio_Minute005 is R_TICRatioQ2 (91), and
        /// TIC_Change_Ratio_Minute005 is likewise R_TICChangeRatioQ2 (94).
        /// </summary>
        TIC_Ratio_Minute005 = R_TICRatioQ2,
        TIC_Ratio_Minute010 = R_TICRatioQ3,
        TIC_Ratio_Minute020 = R_TICRatioQ4,
        TIC_Change_Ratio_Minute005 = R_TICChangeRatioQ2,
        TIC_Change_Ratio_Minute010 = R_TICChangeRatioQ3,
        TIC_Change_Ratio_Minute020 = R_TICChangeRatioQ4,
        /// <summary>
        /// The density aliases cover 5, 10 and 20 minutes only, mapping onto Q1 to Q3 (81 to 83 for
        /// MS1, 84 to 86 for MS2).
        /// </summary>
        MS1_Density_Median_5min = R_MS1DensityQ1,
        MS1_Density_Median_10min = R_MS1DensityQ2,
        MS1_Density_Median_20min = R_MS1DensityQ3,
        MS2_Density_Median_5min = R_MS2DensityQ1,
        MS2_Density_Median_10min = R_MS2DensityQ2,
        MS2_Density_Median_20min = R_MS2DensityQ3,
        /// <summary>
        /// Only charges 2 to 5 and PSM_Charge_higher alias existing members; R_MS2_PRECZ_1 and the
        /// two likely-charge members have no alias.
        /// </summary>
        PSM_Charge_2 = R_MS2_PRECZ_2,
        PSM_Charge_3 = R_MS2_PRECZ_3,
        PSM_Charge_4 = R_MS2_PRECZ_4,
        PSM_Charge_5 = R_MS2_PRECZ_5,
        PSM_Charge_higher = R_MS2_PRECZ_MORE,
        MS2_Total_Fragment_Intensity = TotalFragmentIntensity,
        Identification_ID = R_AssayIds,
        /// <summary>
        /// An explicit initializer resets the implicit counter, so a plain member added after
        /// Peptide_ID (40) would get 41 and collide with R_ProteinIds. New members therefore go
        /// before this alias block.
        /// </summary>
        Peptide_ID = R_PeptideIds
    }


}
