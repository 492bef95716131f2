using System;
using Telerik.WinControls.UI;

namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// One isotope of an element as an item of an element button, with a signed atom count when it
    /// is part of a composition. Elements compare by symbol, then by mass number, so one isotope
    /// is one key of a composition.
    /// </summary>
    public class ChemicalElement : RadMenuItem, IComparable<ChemicalElement>
    {
        public ChemicalElement(string symbol, int massNumber, bool isPrimaryIsotope)
        {
            Symbol = symbol;
            MassNumber = massNumber;
            IsPrimaryIsotope = isPrimaryIsotope;
            Text = IsotopeSymbol;
        }

        public string Symbol { get; private set; }

        public int MassNumber { get; private set; }

        /// <summary>
        /// True for the most abundant isotope, which is written without its mass number.
        /// </summary>
        public bool IsPrimaryIsotope { get; private set; }

        /// <summary>
        /// Atoms added (positive) or removed (negative).
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The symbol with the mass number in front for a heavy isotope, e.g. "C" or "13C".
        /// </summary>
        public string IsotopeSymbol
        {
            get { return (IsPrimaryIsotope ? "" : MassNumber.ToString()) + Symbol; }
        }

        public ChemicalElement Copy()
        {
            ChemicalElement copy = new ChemicalElement(Symbol, MassNumber, IsPrimaryIsotope);
            copy.Count = Count;
            return copy;
        }

        public int CompareTo(ChemicalElement other)
        {
            int result = String.CompareOrdinal(Symbol, other.Symbol);
            return result != 0 ? result : MassNumber.CompareTo(other.MassNumber);
        }

        /// <summary>
        /// The signed term of the delta formula notation, e.g. "+H2" or "-13C"; empty for a zero
        /// count.
        /// </summary>
        public string getFormula()
        {
            if (Count == 0)
            {
                return "";
            }
            int abundance = Math.Abs(Count);
            return (Count > 0 ? "+" : "-") + IsotopeSymbol + (abundance > 1 ? abundance.ToString() : "");
        }

        /// <summary>
        /// The term without its sign, mass number raised and count lowered, e.g. "&lt;sup&gt;13&lt;/sup&gt;C&lt;sub&gt;2&lt;/sub&gt;".
        /// </summary>
        public string getHTMLFormula()
        {
            int abundance = Math.Abs(Count);
            return (IsPrimaryIsotope ? "" : "<sup>" + MassNumber + "</sup>") + Symbol + (abundance > 1 ? "<sub>" + abundance + "</sub>" : "");
        }
    }
}
