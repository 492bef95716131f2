/*
 * Holds the settings Fragmentation reads: selected ion types, loss types, an inclusive m/z window,
 * a fragment number cap and whether the full-length fragment is emitted. The constructor turns
 * null or out-of-range inputs into usable values. The ion set and its boolean mask must stay in
 * step, which AddIonTypes and RemoveIonTypes both do.
 */
using System.Collections.Generic;
using ProteomicsTools.Molecule;
using FragLib.TransferObjects;

namespace FragLib.Fragments
{
    public class FragmentationOptions
    {
        private LossType[] _lossTypes;
        private double _minFragmentMz;
        public bool allowPrecursorIon;
        /// <summary>
        /// Boolean copy of the selection indexed by enum value, which lets ContainsIonType use an
        /// array lookup.
        /// </summary>
        private bool[] selectedIonsMask = new bool[System.Enum.GetValues(typeof(IonTypes)).Length];

        private HashSet<IonTypes> selectedIons = new HashSet<IonTypes>();
        private double _maxFragmentMz = double.MaxValue;

        public FragmentationOptions(HashSet<IonTypes> ionTypes, LossType[] lossTypes, double minFragmentMz = 0, double maxFragmentMz = double.MaxValue, int maxFragmentNumber = int.MaxValue, bool allowPrecursorIon = false)
        {
            if (ionTypes == null)
            {
                ionTypes = new HashSet<IonTypes>();
            }

            foreach(IonTypes type in ionTypes)
            {
                selectedIonsMask[(int)type] = true;
            }
            // Stores the caller's set object itself, so edits made to it outside this class are
            // not reflected in the mask.
            selectedIons = ionTypes;

            // A null or empty loss list becomes a single NoLoss entry, so fragment generation
            // always has at least one loss type to iterate.
            if (lossTypes == null || lossTypes.Length == 0)
            {
                lossTypes = new LossType[]
                {
                    CommonFragmentLossTypesFactory.getInstance()
                        .getCommonLossType(CommonLossTypes.NoLoss)
                };
            }
            _lossTypes = lossTypes;

            // Clamps the window: a negative minimum becomes 0, and a maximum below the minimum is
            // raised to it, so min -5 with max -1 gives 0 and 0. The setters below do not clamp.
            if (minFragmentMz < 0)
            {
                minFragmentMz = 0;
            }

            _minFragmentMz = minFragmentMz;

            if (maxFragmentMz < _minFragmentMz)
            {
                maxFragmentMz = _minFragmentMz;
            }
            _maxFragmentMz = maxFragmentMz;

            this.MaxFragmentNumber = maxFragmentNumber;

            this.allowPrecursorIon = allowPrecursorIon;
        }

        public bool ContainsIonType(IonTypes type)
        {
            return selectedIonsMask[(int)type];
        }

        public void AddIonTypes(params IonTypes[] types)
        {
            foreach(IonTypes type in types)
            {
                selectedIonsMask[(int)type] = true;
                selectedIons.Add(type);
            }
        }

        public void RemoveIonTypes(params IonTypes[] types)
        {
            foreach (IonTypes type in types)
            {
                selectedIonsMask[(int)type] = false;
                selectedIons.Remove(type);
            }
        }

        public int IonTypeCount
        {
            get
            {
                return selectedIons.Count;
            }
        }

        public HashSet<IonTypes> SelectedIons
        {
            get
            {
                return selectedIons;
            }
        }

        public LossType[] LossTypes
        {
            get
            {
                return _lossTypes;
            }
        }

        public double MinFragmentMz
        {
            get
            {
                return _minFragmentMz;
            }

            set
            {
                this._minFragmentMz = value;
            }
        }

        public double MaxFragmentMz
        {
            get
            {
                return _maxFragmentMz;
            }

            set
            {
                _maxFragmentMz = value;
            }
        }

        public int MaxFragmentNumber { get; set; }

        public bool isInMzRange(double mz)
        {
            return this._minFragmentMz <= mz && mz <= this._maxFragmentMz;
        }
    }
}
