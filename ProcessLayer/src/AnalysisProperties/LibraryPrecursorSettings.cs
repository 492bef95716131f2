/*
 * Declares the precursor- and peptide-level library filter settings, together with the small
 * wrapper types that carry the numeric parameters behind each toggle. Every filter is a public
 * field built when the object is created. A BoolProperty pairs an on/off state with one parameter
 * object, while the modification filter is a ChoiceProperty over filter strategy objects. The
 * range and single-value wrappers build their inner properties from constructor arguments and pass
 * one optional bound pair to each inner property.
 */
using PropertiesManagerNS;
using System.Linq;
using ProcessLayer.AnalysisProperties.ModificationFilters;
using EnvironmentVariables;
using ProcessLayer.AnalysisProperties.AminoacidFilters;

namespace ProcessLayer.AnalysisProperties
{
    public class LibraryPrecursorSettings
    {
        /// <summary>
        /// Min 3 and Max 6 fragment ions, with 1 as the shared lower bound; the outer toggle is
        /// tagged All while the range object is tagged ESKD.
        /// </summary>
        public BoolProperty bestNFilter = new BoolProperty(true, "Best N Fragments per Peptide", "Remove the peptide if there are not at least Min fragment ions. Keep best Max fragment ions based on response if possible.", SoftwareVersionType.All, new TrueIntRangePropertyObject("Min", "Max", SoftwareVersionType.ESKD, 3, 6, 1));
        public BoolProperty channelFilter = new BoolProperty(false, "Channel Count", "Keeps peptides which has number of labeled channels N such that Min <= N <= Max\nFor example, you can use this filter to keep only peptides that were identified with both heavy and light channel.", SoftwareVersionType.All, new TrueIntRangePropertyObject("Min", "Max", SoftwareVersionType.All, 1, 3, 1));
        /// <summary>
        /// The default is a fresh None passed separately from the six-entry option array. Four of
        /// the options derive from ALibraryPeptideModificationFilter and so load modification names
        /// as soon as they are constructed. KeepIfAny and RemoveIfAny carry no name selection.
        /// </summary>
        public ChoiceProperty modificationFilter = new ChoiceProperty(new ProcessLayer.AnalysisProperties.ModificationFilters.None(), "Modifications", "Filter peptides by presence or absence of modifications.\nNone: No peptides are filtered by modification\nRemove: Removes any peptides that have the selected modification\nRemove if exclusive: Remove any peptides that only have one of the selected modifications\nRemove if any: Removes all peptides that have any modification\nKeep: Keeps any peptide that has one of the selected modifications\nKeep if exclusive: Keeps a peptide if it only has one of the selected modifications\nKeep if any: Keeps all peptides that have any modification", new object[] { new RemoveModificationFilter(), new RemoveIfOnlySelectedPresent(), new RemoveIfAny(), new KeepModificationFilter(), new KeepIfOnlySelectedPresent(), new KeepIfAny() }, SoftwareVersionType.All);
        public BoolProperty aminoAcidFilter = new BoolProperty(false, "Amino Acids", "Filter peptides by presence of specified amino acids", SoftwareVersionType.All, new ProcessLayer.AnalysisProperties.AminoacidFilters.SpecificAminoAcidFilter());
        
        public BoolProperty proteinAbundanceFilter = new BoolProperty(false, "Best N Peptides per Protein Group", "Removes peptides by their relative abundance across runs in a protein group where rank > N", SoftwareVersionType.All, new TrueIntPropertyObject("N", "", SoftwareVersionType.ESKD, 1));
        
        public BoolProperty fastaMatchedFilter = new BoolProperty(false, "FASTA Matched", "Filters all stripped sequences that were not found based on the user selected FASTA file(s) and digest options.\nThis option is only available if protein inference is selected!");

        public BoolProperty missedCleavageFilter = new BoolProperty(false, "Missed Cleavage", "Removes PSM with missed cleavages > N", SoftwareVersionType.All, new TrueIntPropertyObject("N", "", SoftwareVersionType.All, 1));
        public BoolProperty peptideChargeFilter = new BoolProperty(false, "Peptide Charge", "Removes PSM with charge > N", SoftwareVersionType.All, new TrueIntPropertyObject("N", "", SoftwareVersionType.All, 4));
        public BoolProperty proteotypicityFilter = new BoolProperty(false, "Proteotypicity", "Filter all peptides (stripped sequences) that are shared between different proteins within the context of all assigned FASTA files.\nPlease keep in mind that peptides shared across isoforms will also be considered not proteotypic!\nThis option is only available if protein inference is selected!");

        /// <summary>
        /// Switches the two FASTA-dependent filters, proteotypicity and FASTA matched, to the same
        /// state in one call and leaves every other filter untouched.
        /// </summary>
        public void setFastaFilters(bool status)
        {
            this.proteotypicityFilter.set(status);
            this.fastaMatchedFilter.set(status);
        }
    }

    /// <summary>
    /// Pairs two DoubleProperty values for a Min/Max range; the parameterless constructor leaves
    /// both null.
    /// </summary>
    public class TrueDoubleRangePropertyObject
    {
        public DoubleProperty minProperty;
        public DoubleProperty maxProperty;
        public TrueDoubleRangePropertyObject() { }
        /// <summary>
        /// The min and max parameters are bounds applied to both properties alike, not the starting
        /// values. For example, the m/z filter passes 300 and 1800 as starting values and 0 as the
        /// lower bound, which leaves the upper bound null.
        /// </summary>
        public TrueDoubleRangePropertyObject(string minName, string maxName, SoftwareVersionType myVersion, double minValue, double maxValue, double? min = null, double? max = null)
        {
            minProperty = new DoubleProperty(minValue, minName, "", myVersion, min, max);
            maxProperty = new DoubleProperty(maxValue, maxName, "", myVersion, min, max);
        }
    }
    public class TrueIntRangePropertyObject
    {
        public IntProperty minProperty;
        public IntProperty maxProperty;
        public TrueIntRangePropertyObject() { }
        /// <summary>
        /// Same shape as the double version: minValue and maxValue seed the two properties, and the
        /// optional min and max bounds are shared by both.
        /// </summary>
        public TrueIntRangePropertyObject(string minName, string maxName, SoftwareVersionType myVersion, int minValue, int maxValue, int? min = null, int? max = null)
        {
            minProperty = new IntProperty(minValue, minName, "", myVersion, min, max);
            maxProperty = new IntProperty(maxValue, maxName, "", myVersion, min, max);
        }
    }
    /// <summary>
    /// Wraps one IntProperty; the parameterless constructor leaves it null.
    /// </summary>
    public class TrueIntPropertyObject
    {
        public IntProperty intProperty;

        public TrueIntPropertyObject() { }
        /// <summary>
        /// The min and max parameters are optional bounds; for example, the ion charge filter
        /// passes value 3 with min 1 and no max.
        /// </summary>
        public TrueIntPropertyObject(string name, string description, SoftwareVersionType myVersion, int value, int? min = null, int? max = null)
        {
            intProperty = new IntProperty(value, name, description, myVersion, min, max);
        }
    }
}
