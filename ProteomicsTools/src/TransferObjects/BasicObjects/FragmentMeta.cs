/*
 * Describes a fragment's identity (ion type, position, charge and neutral loss) without measured
 * values, built from explicit parts or from an existing FragmentIon. The loss is kept only as its
 * mass delta, and a string Id is built once in each non-default constructor from type, position,
 * charge and that delta.
 */
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;


namespace ProteomicsTools.TransferObjects.BasicObjects
{
    public class FragmentMeta
    {
        private float deltaMassLosstype;
        private IonTypes ionType = IonTypes.a;
        private ushort fragmentNumber;
        private string shortFragmentId;

        public FragmentMeta()
        {
        }

        public FragmentMeta(ushort position, byte charge, LossType lossType, IonTypes iontype)
        {
            this.Position = position;
            this.Charge = charge;
            this.deltaMassLosstype = lossType.DeltaMass;
            this.ionType = iontype;
            // Example: type y, position 5, charge 1, delta 0 gives "y5+10"; charge and delta are
            // joined with no separator.
            this.shortFragmentId = getFragmentMetaId(iontype.ToString(), position.ToString(), charge, deltaMassLosstype);
        }

        public FragmentMeta(FragmentIon baseIon)
        {
            this.Position = baseIon.Position;
            this.Charge = (byte)baseIon.Charge;
            this.deltaMassLosstype = baseIon.LossType.DeltaMass; ;
            this.ionType = baseIon.Type;
            // Uses the properties assigned above, so it must stay after them.
            this.shortFragmentId = getFragmentMetaId(this.ionType.ToString(),this.Position.ToString(), this.Charge, deltaMassLosstype);
        }


        public IonTypes Type { get { return ionType; } set { ionType = value; } }

        public ushort Position { get { return fragmentNumber; }
                       set { fragmentNumber = value; } }
        public LossType LossType
        {
            get
            {
                // Each read looks the stored delta up in the factory singleton, so callers get the
                // factory's entry for that mass rather than the object passed to the setter.
                return CommonFragmentLossTypesFactory.getInstance().getLossType(deltaMassLosstype);
            }
            set
            {
                // Setting this, Type, Position or Charge does not rebuild Id, which keeps the
                // value from construction.
                deltaMassLosstype = value.DeltaMass;
            }
        }
        public byte Charge { get; set; }
        
        public string Id { get { return shortFragmentId; } set { shortFragmentId = value; } }

        public int MetaKey { get; set; }

        public static string getFragmentMetaId(string type, string position, int charge, float deltaMassLossType)
        {
            return type + position + "+" + charge + deltaMassLossType;
        }

    }
}
