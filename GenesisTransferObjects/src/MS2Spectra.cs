/*
 * Gives a search-engine spectrum match its list of fragment ions, a q-value with flag bits, and
 * the hooks the report framework uses to walk, filter and export it. Fragments are held in the
 * inherited owned list, which may be null. Readers such as getFragments and getChildren call
 * loadMe to refill it from the precursor group store. clearStorageItem sets it back to null so the
 * next read reloads it. The MemoryStream constructor and toByteArray read and write the same
 * per-fragment record, and the two sort helpers rebuild the list in a new order.
 */
using System;
using System.Collections.Generic;
using ReportableInterface;
using System.ComponentModel;
using ReportManager;
using ReportManager.ReportAttributes;
using System.Xml.Serialization;
using OwnedListLib;
using System.Linq;
using CachingFramework;
using ProteomicsTools.TransferObjects.BasicObjects;
using GenesisEnvironmentUtil;
using System.IO;

namespace Genesis.TransferObjects
{
    [ReportableClass("PSM Report", "PSM", typeof(MS2Spectra), typeof(FragmentIon), 0,"test"), ]
    public class MS2Spectra : Peptide, IComparable<MS2Spectra>, IReportable
    {
        #region Constructors
        public MS2Spectra():base()
        {
        }

        /// <summary>
        /// Reads a fragment count, then for each fragment an m/z float, an intensity float, a meta
        /// key int and a flag byte, in the order toByteArray writes them. The stream must be
        /// positioned at the count.
        /// </summary>
        public MS2Spectra(MemoryStream stream)
            : base()
        {
            int i;
            int nElements = BinaryConverter.readInt(stream);
            for (i = 0; i < nElements; i++)
            {
                float measuredMZ = BinaryConverter.readFloat(stream);
                float intensity = BinaryConverter.readFloat(stream);
                int metaKey = BinaryConverter.readInt(stream);
                byte bits = BinaryConverter.readByte(stream);
                FragmentIon fgi = new FragmentIon();
                fgi.MeasuredMZ = measuredMZ;
                fgi.Intensity = intensity;
                fgi.MetaKey = metaKey;
                fgi.bitSet = bits;
                // Goes through addFragment, so the owned list is created on the first fragment; a
                // count of zero adds nothing.
                addFragment(fgi);
            }
        }
        #endregion

        #region propeties
        /// <summary>
        /// NaN marks a spectrum with no q-value assigned.
        /// </summary>
        private float qValue = float.NaN;

        [Browsable(false)]
        public float QValue
        {
            get { return qValue; }
            set { qValue = value; }
        }

        [Browsable(false)]
        public byte ConfidenceLevel { get; set; }

        public bool Significant
        {
            // Significant, IsApex and Invalid are single flags kept in the bitSet byte inherited
            // from Peptide, at the BSP_* indices that Peptide declares.
            get { return Util.getBSP1Flag(BSP_SIGNIFICANT, this.bitSet); }
            set { Util.setBSP1Flag(value, BSP_SIGNIFICANT, ref this.bitSet); }
        }
        
        public bool isApexFilter()
        {
            return IsApex;
        }

        public bool IsApex
        {
            get { return Util.getBSP1Flag(BSP_APEX, this.bitSet); }
            set { Util.setBSP1Flag(value, BSP_APEX, ref this.bitSet); }
        }

        [Browsable(false)]
        public bool Invalid
        {
            get { return Util.getBSP1Flag(BSP_INVALID, this.bitSet); }
            set { Util.setBSP1Flag(value, BSP_INVALID, ref this.bitSet); }
        }

        [Browsable(false)]
        public short NumIsotopicPeaks { get; set; }

        private float zValue = float.NaN;

      #endregion propeties


        #region methods
        /*
         * Comparable interface implementation.
         * */
        public int CompareTo(MS2Spectra other)
        {
            // float.CompareTo ranks NaN below every number, so spectra with no q-value come first
            // in an ascending sort. A null argument throws because other.qValue is read directly.
            return qValue.CompareTo(other.qValue);
        }
       

        public void addFragment(FragmentIon currFragment)
        {
            if (observedFragments == null)
            {
                // Creates the list on demand, for example after clearStorageItem, with this
                // spectrum as its owner.
                observedFragments = new OwnedList<APSM, AFragmentIon>(this, -1);
            }
            observedFragments.Add(currFragment);
        }

        //used addFragment calls will force uses to repopulate the collection, which will impact performance >> use addFragments()
        public void addFragments(List<FragmentIon> fgList)
        {
            if (observedFragments == null)
            {
                // Unlike addFragment, passes the incoming list's size when it has to create the
                // owned list.
                observedFragments = new OwnedList<APSM, AFragmentIon>(this, fgList.Count);
            }            
            observedFragments.AddRange(fgList);
        }

        public List<FragmentIon> getFragments()
        {
            if (observedFragments == null)
            {
                // Asks the store to repopulate this spectrum before enumerating.
                loadMe();
            }

            // Builds a new list, so changing its order does not touch the owned list. Any element
            // that is not a FragmentIon throws InvalidCastException.
            return this.ToList().ConvertAll(x => (FragmentIon)x);
        }           
      
      

        static FragmentIon ConvertFragment(AFragmentIon x)
        {

            return (FragmentIon)x;
        }
        /// <summary>
        /// Layout: a fragment count, then per fragment float m/z, float intensity, int meta key and
        /// one flag byte. An exception, e.g. for fragments that are not loaded, reaches the caller.
        /// </summary>
        public byte[] toByteArray()
        {
            List<byte> bytes = new List<byte>();
            try
            {
                bytes.AddRange(BinaryConverter.toByte(observedFragments.Count));
                foreach (FragmentIon fg in observedFragments)
                {
                    bytes.AddRange(BinaryConverter.toByte(fg.MeasuredMZ));
                    bytes.AddRange(BinaryConverter.toByte(fg.Intensity));
                    bytes.AddRange(BinaryConverter.toByte(fg.MetaKey));
                    bytes.AddRange(BinaryConverter.toByte(fg.bitSet));
                }
            }
            catch (Exception)
            {
                throw;
            }

            return bytes.ToArray();
        }

        public List<AFragmentIon> getFragmentsForCaching()
        {
            // Never triggers loadMe, so caching a spectrum whose fragments were released returns
            // null rather than forcing a reload.
            if (observedFragments != null)
            {
                return this.ToList();
            }
            return null;
        }
        #endregion

        #region IReporatble
        public List<object> getChildren(ReportableConsumer consumer)
        {            
            if (observedFragments == null)
            {
                loadMe();
            }

            // The store may still leave the list unset; the report sees null instead of an empty
            // list.
            if (observedFragments == null)
                return null;

            return this.ToList<object>();


        }

        public object getReportableParent()
        {
            return getParent();
        }

        public void preApplyFilter(IValidateReportableFilter filters)
        {
            try
            {
                OwnedList<APSM, AFragmentIon> frags = observedFragments;

                if (frags != null)
                {
                    for (int i = 0; i < frags.Count; i++)
                    {
                        FragmentIon frag = (FragmentIon)frags[i];
                        // Each fragment is marked as passing before validation. If validate
                        // throws, the catch ends the loop, so the current fragment stays marked
                        // true and later fragments keep their old values.
                        frag.PassedReportFilter = true;

                        frag.PassedReportFilter = filters.validate(frags[i], ReportableInterface.ReportValueType.FragmentIonType);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Counts, in list order, fragments that passed the report filter and are shown for the
        /// QSPeptideCutsom consumer. Example with Min 3 and Max 6 and eight qualifying fragments:
        /// the first six get ExcludeFromAssay false, the seventh and eighth get true, and the
        /// result is true because 8 &gt;= 3.
        /// </summary>
        [ReportableFilter("Best N Fragments per Peptide", "BestNFragments", EnvironmentVariables.SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT)]
        public bool bestNFilter(int Min = 3, int Max = 6)
        {
            int filteredFragCount = 0;
            if (observedFragments != null)
            {
                for (int i = 0; i < observedFragments.Count; i++)
                {
                    FragmentIon frag = (FragmentIon)observedFragments[i];

                    if (frag.PassedReportFilter)
                    {
                        if (frag.showInReport(ReportableConsumer.QSPeptideCutsom))
                        {
                            filteredFragCount++;
                        }
                    }

                    // Uses the running count, so once it exceeds Max every later fragment is
                    // excluded, qualifying or not.
                    frag.ExcludeFromAssay = (filteredFragCount > Max) ? true : false;                 
                }

                return (filteredFragCount >= Min) ? true : false;
            }
 
            // A spectrum with no fragment list never passes.
            return false;

        }

        public bool showInReport(ReportableConsumer consumer)
        {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            // Only the QSPeptideCutsom consumer groups by this spectrum's ID; every other consumer
            // gets null.
            if (consumer == ReportableConsumer.QSPeptideCutsom)
            {
                return ID.ToString();
            }
            return null;
        }


        internal FragmentIon cloneFragmentIon(int fMetaKey)
        {
         
            // Creates a placeholder fragment with no measured m/z or intensity that carries only
            // the meta key, and appends it to this spectrum.
            FragmentIon fgi = new FragmentIon();
            fgi.Intensity = float.NaN;
            fgi.MeasuredMZ = float.NaN;
            fgi.MetaKey = fMetaKey;
            addFragment(fgi);
            return fgi;

        }

        internal void clearAll()
        {
            if (observedFragments != null)
            {
                observedFragments.Clear();
            }
        }

        internal void sortByNormalizedQuantity()
        {           
            // getFragments returns a separate copy, so clearAll can empty the owned list and
            // addFragments can refill it in sorted order.
            List<FragmentIon> sorted = getFragments();
            sorted.Sort(FragmentIon.NormalizedRankComparer);
            clearAll();
            addFragments(sorted);
        }
  
        internal void sortByEvidenceCountIntensity()
        {
            List<FragmentIon> sorted = getFragments();
            sorted.Sort(new FragmentIon.FragmentEvidenceSort());
            clearAll();
            addFragments(sorted);
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }
        #endregion


        internal void clearStorageItem()
        {
            // Releases the fragments; the next getFragments, getChildren or enumeration reloads
            // them through loadMe.
            this.observedFragments = null;
        }
    }

}
