using System.Drawing;
using ProteomicsTools.Molecule;
using Telerik.WinControls.UI;

namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// A button for one element: its action part stands for the chosen isotope (the most abundant
    /// one at first) and its drop-down lists the element's stable isotopes to choose from.
    /// </summary>
    public class ChemicalElementSplitButton : RadSplitButton
    {
        public ChemicalElementSplitButton(string symbol, bool withIsotopes)
        {
            // The isotopes in order of abundance, written as the rank letters of the isotope
            // table: none for the most abundant, then "x", "y", "z".
            string[] ranks = withIsotopes ? new string[] { "", "x", "y", "z" } : new string[] { "" };
            foreach (string rank in ranks)
            {
                short? massNumber = Isotopes.getInstance().getMassNumberByNaturalIsotopeRankandPrimaryIsotopeAtomicSymbol(rank, symbol);
                if (massNumber.HasValue)
                {
                    Items.Add(new ChemicalElement(symbol, massNumber.Value, rank == ""));
                }
            }
            initElementButtionGUI(this);
            if (Items.Count > 0)
            {
                DefaultItem = Items[0];
                Text = DefaultItem.Text;
            }
        }

        /// <summary>
        /// Gives a split button the behaviour of an element button: picking an item makes it the
        /// default item shown on the button, and the action part knows its button through Tag.
        /// </summary>
        public static void initElementButtionGUI(RadSplitButton button)
        {
            button.DropDownButtonElement.ActionButton.Tag = button;
            button.DropDownButtonElement.TextAlignment = ContentAlignment.MiddleCenter;
            foreach (RadItem item in button.Items)
            {
                item.Click += (sender, e) =>
                {
                    button.DefaultItem = (RadItem)sender;
                    button.Text = ((RadItem)sender).Text;
                };
            }
        }
    }
}
