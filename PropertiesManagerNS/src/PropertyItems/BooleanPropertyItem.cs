/*
 * Presents a BoolProperty as a CheckBox and keeps the two in step both ways: property changes set
 * Checked, and user toggles are written back when editing is allowed or reverted with a message
 * otherwise. If the property has a true object, its fields are parsed into a nested
 * PropertiesCollection whose changes bubble to the parent, and getChoice returns it while the
 * value is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using PropertiesManagerNS.GUIElements;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.PropertyItems
{
    class BooleanPropertyItem : AbstractPropertyItem , ISubCollectionAble
    {
        private BoolProperty prop;

        private CheckBox checkBox = new CheckBox();

        /// <summary>
        /// Only a true key is ever added, so getChoice yields a collection only while the property
        /// is true.
        /// </summary>
        private Dictionary<bool, PropertiesCollection> choiceProperties = new Dictionary<bool, PropertiesCollection>();

        public BooleanPropertyItem(ref BoolProperty value, PropertiesCollection parent, SoftwareVersionType softwareVerion, bool editable, string sortingKey)
            : base(value.getDescription(), softwareVerion, editable, sortingKey)
        {
            this.prop = value;
            checkBox.Checked = value.get();
            checkBox.AutoSize = false;
            checkBox.Height = 25;
            
            checkBox.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            prop.ValueChangedInternal += new ValueChangedEventHandler(prop_ValueChangedInternal);
            checkBox.CheckStateChanged += new EventHandler(checkBox_CheckStateChanged);

            // The nested collection uses the item's own version and editable flag, and is stored
            // only if parsing found at least one property; a true object with no property fields
            // gives no sub-collection.
            if (value.GetTrueObject() != null)
            {
                PropertiesCollection pc = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
                pc.ValueChanged += new ValueChangedEventHandler(parent.subCollectionChanged);

                object oTrue = value.GetTrueObject();
                PropertiesCollection.parse(oTrue, pc);

                if (pc.Count() > 0)
                {
                    choiceProperties.Add(true, pc);
                }
            }
        }

        void prop_ValueChangedInternal(object sender, ValueChangedEventArgs e)
        {
            // Setting Checked fires checkBox_CheckStateChanged when the state actually differs, so
            // an external change also passes through that handler.
            checkBox.Checked = (bool)e.value;
        }

        private void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (editable || SOFTWAREVERSION == SoftwareVersionType.QC)
            {
                prop.set(checkBox.Checked);
                updateParent();
            }
            else
            {
                // When editing is refused, the box is reset to the property's value before the
                // message is shown; the reset fires this handler again, but then Checked equals
                // prop.get() and nothing further happens.
                if (checkBox.Checked != prop.get())
                {
                    Form form = getControlElement().FindForm();
                    checkBox.Checked = prop.get();
                    RadMessageBox.Show(form, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, Telerik.WinControls.RadMessageIcon.Info);

                    
                }
            }
        }

        public PropertiesCollection getChoice()
        {
            if (choiceProperties.ContainsKey(prop.get()))
            {
                return (choiceProperties[prop.get()]);
            }
            return null;
        }

        public override object get()
        {
            return prop.get();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        public override Control getControlElement()
        {
            return checkBox;
        }

        public override void Dispose()
        {
            if (checkBox != null)
            {
                checkBox.Dispose();
                checkBox = null;
                prop.clearEventHandler();
            }
        }
    }
}
