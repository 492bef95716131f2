/*
 * MultiSelectObjectCheckboxItem shows an ObjectMultiSelectProperty as a checkbox list with one row
 * per choice. A row is checked when an element of Selected equals it. Check changes are cancelled
 * with a message unless the item is editable or the version is Investor. Allowed changes write all
 * checked values back as the selection and rebuild the parent view. A choicesChanged from the
 * property rebuilds the rows, moving to the UI thread when needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;
using EnvironmentVariables;
namespace PropertiesManagerNS.PropertyItems
{
    internal class MultiSelectObjectCheckboxItem : AbstractPropertyItem
    {
        /// <summary>
        /// Assigned in initChoices.
        /// </summary>
        private AProperty<object> prop;
        private PropertiesCollection parent;
        private RadListView selectionList = new RadListViewTemplate();

        public MultiSelectObjectCheckboxItem(ref ObjectMultiSelectProperty selected, PropertiesCollection parent,
            SoftwareVersionType softwareVersion, Boolean editable, String sortingKey) : base(selected.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.parent = parent;
            this.selectionList.Height = 150;
            this.selectionList.ShowCheckBoxes = true;
            this.selectionList.ListViewElement.BorderColor = TemplateColors.BORDER_LIGHT;

            initChoices(selected, selected.getChoices());
        }

		private void initChoices(ObjectMultiSelectProperty selected, List<Object> propChoices)
		{
			// Invoke runs the rebuild synchronously on the list's UI thread, since rows may only
			// be changed there.
			if (this.selectionList.InvokeRequired)
			{
				this.selectionList.Invoke(new Action<ObjectMultiSelectProperty, List<object>>(this.initChoices), new object[] { selected, propChoices });
			}
			else
			{			
				if (selected != null)
				{
					// Rows are rebuilt from scratch. With choices [a,b,c] and Selected [c], only c
					// is On. Selected must not hold null, because o.Equals would throw.
					selectionList.Items.Clear();
					foreach (Object obj in propChoices)
					{
						ListViewDataItem lvi = new ListViewDataItem(obj);
						Boolean prepared = false;
						foreach (Object o in selected.Selected)
						{
							prepared = prepared || o.Equals(obj);
						}
						lvi.CheckState = prepared ? Telerik.WinControls.Enumerations.ToggleState.On : Telerik.WinControls.Enumerations.ToggleState.Off;

						selectionList.Items.Add(lvi);
						// local p collections for checked items
						PropertiesCollection n = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
					}

					// Removing before adding keeps one subscription of each handler across repeated
					// rebuilds.
					selectionList.ItemCheckedChanging -= selectionList_ItemCheckedChanging;
					// Removing before adding keeps one subscription of each handler across
					// repeated rebuilds.
					selectionList.ItemCheckedChanging += selectionList_ItemCheckedChanging;
					selectionList.ItemCheckedChanged -= selectionList_ItemCheckedChanged;
					selectionList.ItemCheckedChanged += selectionList_ItemCheckedChanged;

					selected.ValueChanged -= parent.subCollectionChanged;
					selected.ValueChanged += parent.subCollectionChanged;

					// This is the event declared in ObjectMultiSelectProperty, so its
					// updateChoices triggers a rebuild.
					selected.choicesChanged -= selected_choicesChanged;
					selected.choicesChanged += selected_choicesChanged;

					if (selected != null)
					{
						this.prop = selected;
					}
				}
			}
		}

        private void selected_choicesChanged(object sender, EventArgs e)
        {
            // The list is rebuilt from the sender's current choices, not from a stored copy.
            initChoices((ObjectMultiSelectProperty)sender, ((ObjectMultiSelectProperty)sender).getChoices());
        }

        /// <summary>
        /// Cancelling here leaves the checkbox unchanged, so ItemCheckedChanged does not run for
        /// it.
        /// </summary>
        private void selectionList_ItemCheckedChanging(object sender, ListViewItemCancelEventArgs e)
        {
            //check wheter the schemas is editable if not subversion
            if (!editable && this.SOFTWAREVERSION != SoftwareVersionType.Investor)
            {
                Form owner = this.selectionList.FindForm();
                RadMessageBox.Show(owner, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The whole selection is rebuilt from every checked row in row order, not only from the
        /// toggled one.
        /// </summary>
        private void selectionList_ItemCheckedChanged(object sender, ListViewItemEventArgs e)
        {
            //check wheter the schemas is editable if not subversion
            if (editable || this.SOFTWAREVERSION == SoftwareVersionType.Investor)
            {
                List<Object> list = new List<object>();
                foreach (ListViewDataItem lvi in selectionList.Items)
                {
                    if (lvi.CheckState == ToggleState.On)
                    {
                        list.Add(lvi.Value);
                    }
                }
                // An Object[] is stored, the type that ObjectMultiSelectProperty.get casts back
                // to.
                prop.set(list.ToArray());
                updateParent();
            }
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            bool visible = prop.show(softwareVersion) && !(this.selectionList.Items.Count < 0);
            return visible;
        }

        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        /// <summary>
        /// The list is detached from any earlier container so the caller can add it to a new one.
        /// </summary>
        public override Control getControlElement()
        {
            if(selectionList.Parent != null)
            {
                this.selectionList.Parent.Controls.Remove(this.selectionList);
            }
            this.selectionList.Size = new System.Drawing.Size(20, 150);

            return selectionList;
        }

        public override object get()
        {
            return prop.get();
        }
        /// <summary>
        /// counts the choices
        /// </summary>
        public int countCoices()
        {
            return selectionList.Items.Count;
        }

        public override void Dispose()
        {
            if (selectionList != null)
            {
                selectionList.Dispose();
                selectionList = null;
                prop.clearEventHandler();
            }
        }

        /// <summary>
        /// Each row's value is paired with whether it is checked, in row order.
        /// </summary>
        public List<Tuple<Object,Boolean>> getSelectionChoiceSet()
        {
            List<Tuple<Object, Boolean>> l = new List<Tuple<Object,Boolean>>();
            foreach(ListViewDataItem lvi in this.selectionList.Items)
            {
                l.Add(new Tuple<Object,Boolean>(lvi.Value, lvi.CheckState == ToggleState.On));
            }
            return l;
        }

        public override string ToString()
        {
            if(prop != null)
            {
                // The display text comes from the property's own formatting of the current
                // selection.
                return prop.getDisplayName(prop.get());
            }
            return base.ToString();
        }
    }
}
