/*
 * Extends the analysis profile with two spectral library groups, precursor settings and fragment
 * ion filters, each held in an object property. After loading, the nested filters rebuild their
 * possible choices, and every value change that carries a property and a non-null value is sent to
 * usage reporting. A lazily built shared default instance sits beside a factory for independent
 * instances.
 */
using Digestion.Enzyme;
using EnvironmentVariables;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using Util = GenesisEnvironmentUtil.Util;
using PropertiesManagerNS;
using ProcessLayer.Signifying;
using ProcessLayer.ProteinInference;
using SmartAssembly.ReportUsage;

namespace ProcessLayer.AnalysisProperties
{
    public class AnalysisPropertiesProfileExternal: AnalysisPropertiesProfile
    {
        // Filters
        [CollectionProperty("Spectral Library Filters", "03_SpecLib", true)]
        protected readonly ObjectProperty precursorFilters = new ObjectProperty(new LibraryPrecursorSettings(), "Precursors");
        [CollectionProperty("Spectral Library Filters", "03_SpecLib", true)]
        protected readonly ObjectProperty fragmentIonFilters = new ObjectProperty(new LibraryFragmentIonFilter(), "Fragment Ions");

        public static AnalysisPropertiesProfileExternal defaultExternalProfile = null;
        protected override void init()
        {
            base.init();
        }

        public override void OnFinishedLoading()
        {
            base.OnFinishedLoading();
            // The casts require the properties to still hold LibraryPrecursorSettings and
            // LibraryFragmentIonFilter objects; anything else throws InvalidCastException.
            LibraryPrecursorSettings precursorSettings = (LibraryPrecursorSettings)this.precursorFilters.get();
            LibraryFragmentIonFilter fragmentIonSettings = (LibraryFragmentIonFilter)this.fragmentIonFilters.get();
            var objects = precursorSettings.modificationFilter.getChoices();
            // Only entries that are library peptide modification filters get their choices
            // refreshed; other entries are left as they are.
            foreach(object o in objects)
            {
                if (o is AnalysisProperties.ModificationFilters.ALibraryPeptideModificationFilter)
                {
                    ((AnalysisProperties.ModificationFilters.ALibraryPeptideModificationFilter)o).updateChoices();
                }
            }

            ((AnalysisProperties.AminoacidFilters.SpecificAminoAcidFilter)precursorSettings.aminoAcidFilter.GetTrueObject()).updateChoices();
            ((AnalysisProperties.IonChargeFilters. SpecificIonTypeFilter)fragmentIonSettings.ionTypeFilter.GetTrueObject()).updateChoices();
        }

        /// <summary>
        /// Passes the status straight to the precursor settings object held by this profile.
        /// </summary>
        public void setFastaMatchedFilter(bool status)
        {
            ((LibraryPrecursorSettings)this.precursorFilters.get()).setFastaFilters(status);
        }

        public AnalysisPropertiesProfileExternal() : base()
        {
            // Subscribing in the constructor means each instance, the shared default included,
            // reports its own changes.
            this.ValueChanged += AnalysisPropertiesProfileExternal_ValueChanged;
        }

        private void AnalysisPropertiesProfileExternal_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if(e.PropertyItem != null && e.PropertyItem is IProperty && e.value != null)
            {
                UsageCounter.ReportUsage("[Gensis] Settings Changed: " + ((IProperty)e.PropertyItem).getName() + " -> " + e.value.ToString());
            }
        }

        public object getLibraryPrecursorSettings()
        {
            return this.precursorFilters.get();
        }

        public object getLibraryFragmentSettings()
        {
            return this.fragmentIonFilters.get();
        }
        public static AnalysisPropertiesProfileExternal getDefaultProfile()
        {
            // The enzyme manager is built from the data directory only on the first call, before
            // the shared instance is created; later calls return that same instance.
            if(defaultExternalProfile == null)
            {
                EnzymeManager.buildInstance(Util.getDataDirPath());
                defaultExternalProfile = new AnalysisPropertiesProfileExternal();
            }

            return defaultExternalProfile;
        }

        public static AnalysisPropertiesProfileExternal getNewInstance()
        {
            // Unlike getDefaultProfile, this neither builds the enzyme manager nor touches the
            // shared instance.
            AnalysisPropertiesProfileExternal newInstance = new AnalysisPropertiesProfileExternal();

            return newInstance;

        }
    }
}
