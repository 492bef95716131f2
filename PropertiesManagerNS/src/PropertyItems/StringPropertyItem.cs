using System.Windows.Forms;
using EnvironmentVariables;
using Telerik.WinControls;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// Text box item for a plain string; any text is accepted unless the schema is locked.
    /// </summary>
    class StringPropertyItem : AbstractTextBoxPropertyItem
    {
        private StringProperty prop;

        public StringPropertyItem(ref StringProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey) :
            base(value.get(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = value;
        }

        /// <summary>
        /// Stores the text and returns it. On a locked schema the stored value is returned
        /// instead, with a message when the text differs from it.
        /// </summary>
        public override string validate(string sValue)
        {
            if (prop != null)
            {
                // The QC version may edit even locked schemas.
                if (editable || SOFTWAREVERSION == SoftwareVersionType.QC)
                {
                    prop.set(sValue);
                }
                else if (!sValue.Equals(prop.get()))
                {
                    Form f = getControlElement().FindForm();
                    sValue = prop.get();
                    RadMessageBox.Show(f, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
            return sValue;
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        public override object get()
        {
            return prop.get();
        }

        public override void Dispose()
        {
            base.Dispose();
            prop.clearEventHandler();
        }
    }
}
