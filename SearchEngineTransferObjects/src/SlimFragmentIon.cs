/*
 * Holds one matched fragment ion in compact form: measured and theoretical m/z, intensity, ion
 * type, position and charge, with the loss type kept only as its delta mass. It serves this data
 * through the AFragmentIon overrides and through IReportable members used for the fragment report.
 * An instance is built either from a full FragmentIon or from a MemoryStream written by
 * ToByteArray, so the read order in the stream constructor and the write order in ToByteArray must
 * match exactly. The report members reach the owning PSM through the base class owner, so an ion
 * used in a report needs a PSM owner.
 */
using System;
using System.Collections.Generic;
using ReportManager.ReportAttributes;
using ReportableInterface;
using SearchEngine_TransferObjects.CachingObjects;
using FragLib.TransferObjects;
using System.Security.Permissions;
using System.Linq;
using ProteomicsTools.TransferObjects.BasicObjects;
using System.IO;
using CachingFramework;
using ProteomicsTools.Molecule;

namespace SearchEngine_TransferObjects
{
    [ReportableClass("Fragment Report", "FragmentIon", typeof(SlimFragmentIon), null, 0, "REPORT_TRANSITIONGROUP_ICO", true, false, 1)]
    public class SlimFragmentIon : AFragmentIon, IReportable
    {
        private double theoreticalMZ;
        /// <summary>
        /// Only the loss's delta mass is stored; LossType rebuilds the loss object from it on every
        /// read.
        /// </summary>
        private float deltaMassLosstype;
        private UInt16 fragmentNumber;
        /// <summary>
        /// Stored as UInt16 for the binary layout, but the Charge property casts it to byte, so a
        /// value above 255 would lose its high bits there.
        /// </summary>
        private UInt16 charge;
        private IonTypes ionType = IonTypes.NotSetIonType;

        /// <summary>
        /// Copies the values out of the full ion; intensity and measuredMZ are fields inherited
        /// from AFragmentIon, since this class does not declare them.
        /// </summary>
        public SlimFragmentIon(ProteomicsTools.Molecule.FragmentIon baseIon)
        {
            intensity = baseIon.MeasuredIntensity;
            theoreticalMZ = baseIon.Mz;
            measuredMZ = baseIon.MeasuredMz;
            deltaMassLosstype = baseIon.LossType.DeltaMass;
            ionType = baseIon.Type;
            fragmentNumber = baseIon.Position;
            charge = baseIon.Charge;
        }

        public SlimFragmentIon()
        {
        }

        public override float Intensity
        {
            get
            {
                return intensity;
            }
        }

        public override float MeasuredMZ
        {
            get
            {
                return measuredMZ;
            }
        }

        public override ushort Position
        {
            get
            {
                return fragmentNumber;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override byte Charge
        {
            get
            {
                return (byte)charge;
            }
        }

        public override ProteomicsTools.Molecule.LossType LossType
        {
            get
            {
                // The factory singleton is asked again on each access, so the result is whatever
                // it returns for this delta mass at that moment.
                return CommonFragmentLossTypesFactory.getInstance().getLossType(deltaMassLosstype);
            }
        }

        public override IonTypes Type
        {
            get
            {
                return ionType;
            }

            set
            {

                new NotImplementedException();
            }
        }

        public override double TheoreticalMZ
        {
            get
            {
                return theoreticalMZ;
            }
        }

        public override double AbsDeltaMZ
        {
            get
            {
                // Works in either direction: theoretical 500.25 and measured 500.20 give 0.05, and
                // so would the two values swapped.
                return Math.Abs(TheoreticalMZ - measuredMZ);
            }
        }

        /// <summary>
        /// Reads in ToByteArray's order: float measured m/z, double theoretical m/z, float
        /// intensity, float loss delta mass, one byte ion type, then UInt16 position and UInt16
        /// charge.
        /// </summary>
        public SlimFragmentIon(MemoryStream stream)
        {
            ionType = IonTypes.NotSetIonType;
            measuredMZ  = BinaryConverter.readFloat(stream);
            theoreticalMZ = BinaryConverter.readDouble(stream);
            intensity = BinaryConverter.readFloat(stream);
            deltaMassLosstype = BinaryConverter.readFloat(stream);
            ionType = (IonTypes)BinaryConverter.readByte(stream);
            fragmentNumber = BinaryConverter.readUShort(stream);
            charge = BinaryConverter.readUShort(stream);
        }


        /// <summary>
        /// This byte layout is what the MemoryStream constructor parses. The ion type is narrowed
        /// to one byte, so its enum values must fit in 0 to 255.
        /// </summary>
        public byte[] ToByteArray()
        {
            List<Byte> result = new List<byte>();
            result.AddRange(BinaryConverter.toByte(this.MeasuredMZ));
            result.AddRange(BinaryConverter.toByte(this.TheoreticalMZ));
            result.AddRange(BinaryConverter.toByte(this.Intensity));
            result.AddRange(BinaryConverter.toByte(this.deltaMassLosstype));
            result.AddRange(BinaryConverter.toByte((byte)this.ionType));
            result.AddRange(BinaryConverter.toByte(this.fragmentNumber));
            result.AddRange(BinaryConverter.toByte(this.charge));

            return result.ToArray();
        }

        public override string ToString()
        {
            // Yields the ion type's enum name, position, "+", charge, loss label, "m/z" and
            // measured m/z run together, such as <type>7+2<label>m/z812.4.
            return ((this.ionType) + this.Position.ToString() + "+" + this.charge.ToString() + this.LossType.Label + "m/z" + this.measuredMZ.ToString());
        }

        #region IReportable Member

        /// <summary>
        /// With full set, the id is prefixed by the owning PSM's FragmentGroup.CMIDCharge; the
        /// owner must then be a PSM.
        /// </summary>
        public string getFragmentID(bool full)
        {
            if (full)
                return ((PSM)base.getOwner()).FragmentGroup.CMIDCharge + ToString();
            else
                return ToString();
        }

        public List<object> getChildren(ReportableConsumer consumer)
        {
            // The ion is a leaf in the report; its parent is the owning PSM returned by
            // getReportableParent.
            return null;
        }

        public object getReportableParent()
        {
            return (PSM)base.getOwner();
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            // Only the FG_Report consumer gets a container id, the short one without the
            // CMIDCharge prefix; every other consumer gets null.
            if (consumer == ReportableConsumer.FG_Report)
                return getFragmentID(false);
            else
                return null;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }

        #endregion

    }

}
