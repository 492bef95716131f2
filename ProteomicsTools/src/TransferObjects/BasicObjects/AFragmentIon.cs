/*
 * Base for one observed fragment ion: it stores the measured m/z and intensity, while subclasses
 * supply ion type, position, charge, loss type and theoretical m/z. AbsDeltaMZ combines the
 * subclass's theoretical value with the stored measurement, and CompareTo ranks ions by intensity
 * alone.
 */
using FragLib.TransferObjects;
using OwnedListLib;
using ProteomicsTools.Molecule;
using System;


namespace ProteomicsTools.TransferObjects.BasicObjects
{

    public abstract class AFragmentIon : AOwnedItem, IComparable<AFragmentIon>, IFragmentIon
    {


        protected float measuredMZ;
        protected float intensity;

        public abstract IonTypes Type { get; set; }

        public abstract ushort Position { get; set;  }

        public virtual float MeasuredMZ
        {
            get { return measuredMZ; }
            set { measuredMZ = value; }
        }

        public virtual double AbsDeltaMZ
        {
            // For example, theoretical 500.25 and measured 500.20 give 0.05; the float measurement
            // is widened to double first.
            get { return Math.Abs(TheoreticalMZ - measuredMZ); }
        }

        public virtual float Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }

        public int CompareTo(AFragmentIon other)
        {
            // Equal intensities compare as 0 whatever the m/z; a null other throws
            // NullReferenceException.
            return intensity.CompareTo(other.intensity);
        }


        public abstract LossType LossType { get; }

        #region IFragmentIon Members

            public abstract byte Charge { get; }


            public abstract double TheoreticalMZ { get; }

        #endregion
    }
}
