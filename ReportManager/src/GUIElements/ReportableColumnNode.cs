/*
 * Tree node for one reportable value, taking its text, names and deprecated keys from the value's
 * metadata unless a label overrides them. Its initial check state comes from the metadata for the
 * report format and software version, but only while the parent is visible. Checking it updates
 * radio-button siblings or parent checkboxes in one batched tree update.
 */
using System;
using System.Windows.Forms;
using ReportManager.DataModel;
using Telerik.WinControls.UI;
using ReportableInterface;
using EnvironmentVariables;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;

namespace ReportManager.GUIElements {
	public class ReportableColumnNode : CustomColumnRadTreeNode {

		private readonly string[] deprecatedKeys = null;
		private readonly string reportableName = "";
		private readonly string reportableCollectionName = "";

		public ReportableColumnNode(ReportableValue metaAttribute, ReportFormat reportFormat, 
			ReportableObject reportableClass, int currSoftwareVersion, bool parentVisible, string label = "")
        {

			// With a label, the label serves as text and both names and no tooltip is set;
			// otherwise all come from the metadata.
			if (label.Equals(""))
			{
				this.Text = metaAttribute.getLabel();
				this.ToolTipText = metaAttribute.getReportableToolTip();
				this.reportableName = metaAttribute.getReportableId();
				this.reportableCollectionName = metaAttribute.getReportableId();

			}
			else
			{
				this.Text = label;
				this.reportableName = label;
				this.reportableCollectionName = label;
			}

			this.Meta = metaAttribute;
			this.ReportableClassObject = reportableClass;
			this.deprecatedKeys = metaAttribute.getDeprecatedKeys();

			// A node under a hidden parent always starts unchecked, whatever the metadata says.
			if (parentVisible)
            {
				this.Checked = metaAttribute.isChecked(reportFormat, (SoftwareVersionType)currSoftwareVersion);
            }
			else
            {
				this.Checked = false;
			}

		}

		public ReportableValue Meta { get; set; }

		public string ReportableName {
			get => reportableName;
		}
		public string ReportableCollectionName
		{
			get => reportableCollectionName;
		}

		/// <summary>
		/// Exact, case-sensitive match against the deprecated keys; with no keys it always returns
		/// false.
		/// </summary>
		public bool findDeprecatedName(string l) {
			if (deprecatedKeys != null) {
				foreach (string s in deprecatedKeys) {
					if (l.Equals(s)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// For radio buttons each sibling of the same check type is switched off and notified;
		/// every sibling is cast to ReportableColumnNode, so a parent holding other node types
		/// throws here. Checkboxes propagate upward instead. The batched update refreshes the tree
		/// only if at least one node changed.
		/// </summary>
		protected override void UpdateParentCheckState() {
			if (CheckType == CheckType.None || (Parent == null && CheckType == CheckType.CheckBox)) {
				return;
			}
			TreeViewElement?.BeginUpdate();
			var updatedSibling = 0;

			// In case of radio button, disable all the other checkbox first
			if (CheckType == CheckType.RadioButton) {
				if (Parent != null) {
					foreach (ReportableColumnNode sibling in Parent.Nodes) {
						if (sibling == this) {
							continue;
						}

						if (sibling.CheckType != CheckType ||
							!sibling.SetCheckStateCore(Telerik.WinControls.Enumerations.ToggleState.Off)) {
							continue;
						}

						sibling.OnCheckStateChanged(CheckedMode.NotifyParentIfNeeded);
						updatedSibling++;
					}
				}
			} else {
				// Update parent checkbox recursively starting from itself
				updatedSibling += UpdateParentCheckBoxes();
			}
			TreeViewElement?.EndUpdate(updatedSibling > 0, RadTreeViewElement.UpdateActions.StateChanged);
		}

		public ReportableObject ReportableClassObject { get; set; }

	}

}
