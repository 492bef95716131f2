using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvironmentVariables;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// Drop-down item for a ChoiceProperty, StringChoiceProperty or EnumProperty, listing the
    /// choices by their display names. With sub-collections shown, the property fields of the
    /// selected choice object become nested options beneath the drop-down.
    /// </summary>
    internal class MultipleChoiceItem : AbstractPropertyItem, ISubCollectionAble
    {
        private AProperty<object> prop;
        private PropertiesCollection parent;
        private bool showSubCollection;
        private RadDropDownList dropDown = new RadDropDownList();

        /// <summary>
        /// Nested options per choice; choices without property fields have no entry.
        /// </summary>
        private Dictionary<object, PropertiesCollection> choiceProperties = new Dictionary<object, PropertiesCollection>();

        /// <summary>
        /// Set while the drop-down is filled or follows the property, so that this does not count
        /// as a user selection.
        /// </summary>
        private bool syncing = false;

        public MultipleChoiceItem(ref ChoiceProperty value, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, bool showSubCollection, string sortingKey)
            : this(value, parent, softwareVersion, editable, showSubCollection, sortingKey)
        {
            value.choicesChanged += prop_choicesChanged;
        }

        public MultipleChoiceItem(ref StringChoiceProperty value, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : this(value, parent, softwareVersion, editable, false, sortingKey)
        {
            value.choicesChanged += prop_choicesChanged;
        }

        public MultipleChoiceItem(ref EnumProperty value, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : this(value, parent, softwareVersion, editable, false, sortingKey)
        {
        }

        private MultipleChoiceItem(AProperty<object> value, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, bool showSubCollection, string sortingKey)
            : base(value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = value;
            this.parent = parent;
            this.showSubCollection = showSubCollection;
            this.dropDown.DropDownStyle = RadDropDownStyle.DropDownList;

            initChoices();

            // Keeps the selection in step when the property is changed from code, or when a
            // listener cancels a change.
            prop.ValueChangedInternal += new ValueChangedEventHandler(prop_ValueChangedInternal);
            dropDown.SelectedIndexChanging += dropDown_SelectedIndexChanging;
            dropDown.SelectedIndexChanged += dropDown_SelectedIndexChanged;
        }

        private List<object> getChoices()
        {
            if (prop is ChoiceProperty)
            {
                return ((ChoiceProperty)prop).getChoices();
            }
            if (prop is StringChoiceProperty)
            {
                return ((StringChoiceProperty)prop).getChoices();
            }
            return ((EnumProperty)prop).getChoices();
        }

        /// <summary>
        /// Rebuilds the list and the nested options from the property's choices and selects the
        /// current value.
        /// </summary>
        private void initChoices()
        {
            // Choices may change on another thread, e.g. from a file system watcher.
            if (dropDown.InvokeRequired)
            {
                dropDown.Invoke(new Action(initChoices));
                return;
            }
            syncing = true;
            dropDown.Items.Clear();
            choiceProperties.Clear();
            foreach (object o in getChoices())
            {
                dropDown.Items.Add(new RadListDataItem(prop.getDisplayName(o), o));
                if (showSubCollection)
                {
                    PropertiesCollection pc = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
                    pc.ValueChanged += new ValueChangedEventHandler(parent.subCollectionChanged);
                    PropertiesCollection.parse(o, pc);
                    if (pc.Count() > 0)
                    {
                        choiceProperties[o] = pc;
                    }
                }
            }
            selectValue(prop.get());
            syncing = false;
        }

        private void selectValue(object v)
        {
            bool wasSyncing = syncing;
            syncing = true;
            int index = -1;
            for (int i = 0; i < dropDown.Items.Count && index < 0; i++)
            {
                if (Equals(dropDown.Items[i].Value, v))
                {
                    index = i;
                }
            }
            dropDown.SelectedIndex = index;
            syncing = wasSyncing;
        }

        private void prop_choicesChanged(object sender, EventArgs e)
        {
            initChoices();
            updateParent();
        }

        void prop_ValueChangedInternal(object sender, ValueChangedEventArgs e)
        {
            selectValue(e.value);
        }

        /// <summary>
        /// A locked schema refuses the new selection, except on the QC version.
        /// </summary>
        private void dropDown_SelectedIndexChanging(object sender, PositionChangingCancelEventArgs e)
        {
            if (!syncing && !(editable || SOFTWAREVERSION == SoftwareVersionType.QC))
            {
                Form owner = dropDown.FindForm();
                RadMessageBox.Show(owner, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Stores the selected choice; the panel is rebuilt because the nested options change with
        /// the choice.
        /// </summary>
        private void dropDown_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            if (!syncing && dropDown.SelectedItem != null)
            {
                prop.set(dropDown.SelectedItem.Value);
                updateParent();
            }
        }

        /// <summary>
        /// Returns the nested options of the selected choice, or null when they are not shown or
        /// the choice has none.
        /// </summary>
        public PropertiesCollection getChoice()
        {
            PropertiesCollection pc = null;
            if (showSubCollection && prop.get() != null && choiceProperties.TryGetValue(prop.get(), out pc))
            {
                return pc;
            }
            return null;
        }

        /// <summary>
        /// counts the choices
        /// </summary>
        public int countCoices()
        {
            return dropDown.Items.Count;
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
            return dropDown;
        }

        public override string ToString()
        {
            return prop.getDisplayName(prop.get());
        }

        public override void Dispose()
        {
            if (dropDown != null)
            {
                dropDown.Dispose();
                dropDown = null;
                if (prop is ChoiceProperty)
                {
                    ((ChoiceProperty)prop).choicesChanged -= prop_choicesChanged;
                }
                else if (prop is StringChoiceProperty)
                {
                    ((StringChoiceProperty)prop).choicesChanged -= prop_choicesChanged;
                }
                prop.clearEventHandler();
            }
        }
    }
}
