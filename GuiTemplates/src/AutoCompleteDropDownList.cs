/*
 * Drop-down list whose suggest-mode autocomplete keeps items containing the typed text anywhere,
 * ignoring case. The constructor installs CustomAutoAppendHelper on the list element, and
 * ThemeClassName reports the base RadDropDownList theme so the subclass is styled like the base
 * control.
 */
using System.ComponentModel;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    #region using


    #endregion

    public class AutoCompleteDropDownList : RadDropDownList
    {
        #region Fields

        #endregion

        #region Constructs/Destructor

        public AutoCompleteDropDownList()
        {
            this.CaseSensitive = false;
            this.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.SortStyle = Telerik.WinControls.Enumerations.SortStyle.None;
            this.DropDownListElement.AutoCompleteSuggest = new CustomAutoAppendHelper(this);
            this.FixMultipleMonitorsIssue();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden from the designer's property grid; the getter always returns the base control's
        /// theme name, while the setter still passes through to the base.
        /// </summary>
        [Browsable(false)]
        public override string ThemeClassName { get { return "Telerik.WinControls.UI.RadDropDownList"; } set { base.ThemeClassName = value; } }

        #endregion

        #region Methods


        #endregion

        #region InnerClasses

        public class CustomAutoAppendHelper : AutoCompleteSuggestHelper
        {
            public CustomAutoAppendHelper(RadDropDownList dropDown)
                : base(dropDown.DropDownListElement)
            {

            }
            /// <summary>
            /// Both sides are lowercased before the substring test, so filter "ARC" keeps item
            /// "Search" because "search" contains "arc".
            /// </summary>
            protected override bool DefaultFilter(RadListDataItem item)
            {
                var lowercasedItemText = item.Text.ToLower();
                var lowercasedFilter = this.Filter.ToLower();
                return lowercasedItemText.Contains(lowercasedFilter);

            }
        }

        #endregion


    }
}
