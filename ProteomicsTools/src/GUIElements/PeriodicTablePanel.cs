/*
 * Places one element button per listed element on a grid of period rows and group columns, and
 * raises ElementSelected when a button's action part is pressed. Each button lists the element's
 * isotopes in its drop-down, and picking one makes it the button's DefaultItem. The press handler
 * reads DefaultItem at press time, so the event carries the isotope chosen most recently.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// The elements of the isotope table laid out by period and group of the periodic table, one
    /// element button each; a click on a button's action part selects its chosen isotope.
    /// </summary>
    public class PeriodicTablePanel : UserControl
    {
        private const int BUTTON_WIDTH = 54;
        private const int BUTTON_HEIGHT = 52;
        private const int SPACING = 2;

        /// <summary>
        /// Symbol, period and group of each element.
        /// </summary>
        private static readonly object[,] ELEMENTS =
        {
            { "H", 1, 1 },
            { "Li", 2, 1 }, { "B", 2, 13 }, { "C", 2, 14 }, { "N", 2, 15 }, { "O", 2, 16 }, { "F", 2, 17 },
            { "Na", 3, 1 }, { "Mg", 3, 2 }, { "Al", 3, 13 }, { "Si", 3, 14 }, { "P", 3, 15 }, { "S", 3, 16 }, { "Cl", 3, 17 },
            { "K", 4, 1 }, { "Ca", 4, 2 }, { "Cr", 4, 6 }, { "Mn", 4, 7 }, { "Fe", 4, 8 }, { "Co", 4, 9 }, { "Ni", 4, 10 },
            { "Cu", 4, 11 }, { "Zn", 4, 12 }, { "Se", 4, 16 }, { "Br", 4, 17 },
            { "Mo", 5, 6 }, { "Ag", 5, 11 }, { "I", 5, 17 },
            { "Pt", 6, 10 }, { "Au", 6, 11 }, { "Hg", 6, 12 }
        };

        public event ElementSelectedEventHandler ElementSelected;

        public PeriodicTablePanel()
        {
            BackColor = Color.White;
            for (int i = 0; i < ELEMENTS.GetLength(0); i++)
            {
                ChemicalElementSplitButton button = new ChemicalElementSplitButton((string)ELEMENTS[i, 0], true);
                button.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
                // Column comes from the group and row from the period, both one-based. For
                // example, C (period 2, group 14) lands at x = 2 + 13 × 56 = 730 and y = 2 + 1 ×
                // 54 = 56.
                button.Location = new Point(SPACING + ((int)ELEMENTS[i, 2] - 1) * (BUTTON_WIDTH + SPACING),
                                            SPACING + ((int)ELEMENTS[i, 1] - 1) * (BUTTON_HEIGHT + SPACING));
                // The button is declared inside the loop body, so each lambda captures its own
                // button.
                button.DropDownButtonElement.ActionButton.MouseDown += (sender, e) => OnElementSelected((ChemicalElement)button.DefaultItem);
                Controls.Add(button);
            }
        }

        protected virtual void OnElementSelected(ChemicalElement element)
        {
            // An element with no isotope in the table leaves DefaultItem null, and such a press is
            // ignored.
            if (ElementSelected != null && element != null)
            {
                ElementSelected(this, element);
            }
        }
    }
}
