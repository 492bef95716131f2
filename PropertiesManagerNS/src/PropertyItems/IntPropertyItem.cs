/*
 * Edits an integer property through the shared text box. validate parses the typed text as Int32,
 * checks it against the optional min and max copied from the IntProperty, and either stores it or
 * shows an error and returns the property's current text so the box reverts. When editing is not
 * allowed and the version is not QC, any text that differs from the current value is refused with
 * a permission message.
 */
using System;
using EnvironmentVariables;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace PropertiesManagerNS.PropertyItems
{
    class IntPropertyItem : AbstractTextBoxPropertyItem
    {
        /// <summary>
        /// Bounds are taken from the IntProperty argument in the constructor, while validate,
        /// visible, get and Dispose work only through this AProperty&lt;int&gt; reference.
        /// </summary>
        private AProperty<int> prop;
        /// <summary>
        /// A null bound means no limit on that side; the value is copied at construction.
        /// </summary>
        private Nullable<int> min = null;
        private Nullable<int> max = null;

        public IntPropertyItem(ref IntProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey) :
            base(value.get().ToString(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.min = value.min;
            this.max = value.max;
            this.prop = value;
        }

        /// <summary>
        /// Returns the text the box should hold: the input when accepted, otherwise the stored
        /// value as text.
        /// </summary>
        public override string validate(string sValue)
        {
            if (prop != null)
            {
                int val = -1; 
                Form f = getControlElement().FindForm();
                if (editable || SOFTWAREVERSION == SoftwareVersionType.QC)
                {
                    // Int32.TryParse rejects decimals such as "2.5" and numbers outside the Int32
                    // range such as "3000000000", which reach the "not a valid Integer" message;
                    // the Int32.Parse below reads text that has just parsed.
                    if (Int32.TryParse(sValue, out val))
                    {
                        // A lifted comparison is false when min has no value, hence the
                        // !min.HasValue alternative. With min 1 and no max, "0" fails here and the
                        // message reads "Value must be  >= 1", with the extra space coming from
                        // the literal.
                        if ((min.HasValue && val >= min) || !min.HasValue)
                        {
                            if ((max.HasValue && val <= max) || !max.HasValue)
                            {
                                prop.set(Int32.Parse(sValue));
                            }
                            else
                            {
                                string minmaxString;
                                if (min.HasValue && max.HasValue)
                                {
                                    minmaxString = "between " + min + " and " + max;
                                }
                                else if (min.HasValue)
                                {
                                    minmaxString = " >= " + min;
                                }
                                else
                                {
                                    minmaxString = " <= " + max;
                                }
                                // The returned text is reset before the message is shown; with max
                                // 100, "150" reports " <= 100" if min is unset, or "between" both
                                // bounds if it is set.
                                sValue = prop.get().ToString();
                                RadMessageBox.Show(f, "Value out of Range\nValue must be " + minmaxString, "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);

                            }
                        }
                        else
                        {
                            string minmaxString;
                            if (min.HasValue && max.HasValue)
                            {
                                minmaxString = "between " + min + " and " + max;
                            }
                            else if (min.HasValue)
                            {
                                minmaxString = " >= " + min;
                            }
                            else
                            {
                                minmaxString = " <= " + max;
                            }
                            sValue = prop.get().ToString();
                            RadMessageBox.Show(f, "Value out of Range\nValue must be " + minmaxString, "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
                        }
                    }
                    else
                    {
                        RadMessageBox.Show(f, "Value is not a valid Integer!", "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
                        sValue = prop.get().ToString();
                    }
                }
                else
                {
                    // Read-only path: retyping the current value is accepted silently; any other
                    // text is reset and reported.
                    if (!sValue.Equals(prop.get().ToString()))
                    {
                        sValue = prop.get().ToString();
                        RadMessageBox.Show(f, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK , Telerik.WinControls.RadMessageIcon.Info );
                    }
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
