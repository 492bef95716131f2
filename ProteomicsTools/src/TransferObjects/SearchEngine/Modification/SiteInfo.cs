using System;
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// What a modification brings at one site: its neutral losses and its diagnostic peaks.
    /// </summary>
    [Serializable]
    public class SiteInfo
    {
        private List<ModificationNeutralLossType> neutralLosses = new List<ModificationNeutralLossType>();
        private List<ModificationDiagnosticPeakType> diagnosticPeaks = new List<ModificationDiagnosticPeakType>();

        public SiteInfo()
        {
        }

        public SiteInfo(List<ModificationNeutralLossType> neutralLosses)
        {
            if (neutralLosses != null)
            {
                this.neutralLosses.AddRange(neutralLosses);
            }
        }

        /// <summary>
        /// The held list itself, not a copy.
        /// </summary>
        public List<ModificationNeutralLossType> getNeutralLoss()
        {
            return neutralLosses;
        }

        public void addNeutralLoss(ModificationNeutralLossType neutralLoss)
        {
            neutralLosses.Add(neutralLoss);
        }

        public void removeNeutralLoss(ModificationNeutralLossType neutralLoss)
        {
            neutralLosses.Remove(neutralLoss);
        }

        public List<ModificationDiagnosticPeakType> getDiagnosticPeak()
        {
            return diagnosticPeaks;
        }

        public void addDiagnosticPeak(ModificationDiagnosticPeakType diagnosticPeak)
        {
            diagnosticPeaks.Add(diagnosticPeak);
        }

        public void removeDiagnosticPeak(ModificationDiagnosticPeakType diagnosticPeak)
        {
            diagnosticPeaks.Remove(diagnosticPeak);
        }

        /// <summary>
        /// A copy with new lists; the losses and peaks themselves are shared.
        /// </summary>
        public SiteInfo clone()
        {
            SiteInfo copy = new SiteInfo(neutralLosses);
            copy.diagnosticPeaks.AddRange(diagnosticPeaks);
            return copy;
        }
    }
}
