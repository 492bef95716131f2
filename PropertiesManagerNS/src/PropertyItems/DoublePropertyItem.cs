/*
 * Edits a DoubleProperty through the shared text box. validate parses the typed text, checks it
 * against the optional min and max copied from the property, and either stores it or shows an
 * error and returns the property's current text so the box reverts. When editing is not allowed
 * and the version is not QC, any text that differs from the current value is refused with a
 * permission message.
 */
using System;
using EnvironmentVariables;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace PropertiesManagerNS.PropertyItems
{
    class DoublePropertyItem : AbstractTextBoxPropertyItem
    {
        private DoubleProperty prop;
        /// <summary>
        /// A null bound means no limit on that side; both are copied once in the constructor, so
        /// later changes to the property's bounds are not seen here.
        /// </summary>
        private Nullable<double> min = null;
        private Nullable<double> max = null;

        public DoublePropertyItem(ref DoubleProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey) :
            base(value.get().ToString(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.min = value.min;
            this.max = value.max;
            this.prop = value;
        }

        public override string validate(string sValue)
        {
            // validate returns the text the box should hold: the input unchanged when accepted,
            // otherwise the property's current value as text.
            double val = Double.NaN;
            if (prop != null)
            {
                Form f = getControlElement().FindForm();
                if (editable || SOFTWAREVERSION == SoftwareVersionType.QC)
                {
                    // The text is checked with TrySafeParse and stored through a second SafeParse
                    // of the same string. With min 0 and max 10, "12.5" passes the lower test,
                    // fails the upper one, reports "between 0 and 10", and the returned text
                    // reverts to the stored value; "-1" fails the lower test and gets the same
                    // message.
                    if (Util.TrySafeParse(sValue,true, out val))
                    {
                        // A lifted comparison such as val >= min is false when min has no value,
                        // which is why the !min.HasValue alternative is needed for an open lower
                        // bound.
                        if ((min.HasValue && val >= min) || !min.HasValue)
                        {
                            if ((max.HasValue && val <= max) || !max.HasValue)
                            {
                                prop.set(Util.SafeParse(sValue));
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
                                    // Covers a bound on max only; this branch is reached only
                                    // after the upper test failed, which requires max to have a
                                    // value.
                                    minmaxString = " <= " + max;
                                }
                                RadMessageBox.Show(f, "Value out of Range\nValue must be " + minmaxString, "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
                                sValue = prop.get().ToString();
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
                            RadMessageBox.Show(f, "Value out of Range\nValue must be " + minmaxString, "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
                            sValue = prop.get().ToString();
                        }
                    }
                    else
                    {
                        RadMessageBox.Show( f, "Value is not a valid decimal number!", "Parameter Error", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Error);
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
                        RadMessageBox.Show( f, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Info);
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
