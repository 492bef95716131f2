/*
 * Tree node for one reportable class that builds its child nodes from a source object when a class
 * is added. It keeps the class, its parent index and the software version so later child building
 * uses the same version.
 */
using Telerik.WinControls.UI;
using ReportableInterface;
using EnvironmentVariables;
using ReportManager.ReportAttributes;
using ReportManager.DataModel;
using ReportManager.Reporting;

namespace ReportManager.GUIElements {
	public class ReportableNode : AbstractReportableContainerNode {

		private ReportableClass classObject = null;
		private readonly int classIndex;
        private readonly int softwareVersion;

		/// <summary>
		/// The class index and software version are stored for getDeepestClassIndex and
		/// addReportableClass.
		/// </summary>
		public ReportableNode(ReportableClass c, ReportableObject reportableObject, int currParentObjectIndex, int softwareVersion) {
			this.classObject = c;
            Text = classObject.getClassLabel();
            this.classIndex = currParentObjectIndex;
			Visible = reportableObject.getVisibility();
            this.softwareVersion = softwareVersion;
		}

		/// <summary>
		/// A label-only node has no class, so getDeepestClass returns null and the index is 0.
		/// </summary>
		public ReportableNode(string label) {
			Text = label;
		}

		public override int getDeepestClassIndex() { return classIndex; }

		public override ReportableClass getDeepestClass() { return this.classObject; }

        /// <summary>
        /// Children are built for the generated-report format with the parent treated as visible,
        /// then initialized.
        /// </summary>
        public override void addReportableClass(object source, ReportableObject reportableObject, ReportValueType reportValueType)
        {
            buildChildren(source, ReportFormat.GeneratedReport, reportValueType, reportableObject, true, softwareVersion);
            initializeChildNodes();

        }

        /// <summary>
        /// Only the checkbox path is handled; radio-button nodes get no sibling updates here.
        /// </summary>
        protected override void UpdateParentCheckState() {
          if (CheckType == CheckType.None || (Parent == null && CheckType == CheckType.CheckBox)) {
            return;
          }
          TreeViewElement?.BeginUpdate();
          var updatedSibling = 0;

          // Update parent checkbox recursively starting from itself
          updatedSibling += UpdateParentCheckBoxes();
          TreeViewElement?.EndUpdate(updatedSibling > 0, RadTreeViewElement.UpdateActions.StateChanged);
        }


    }

}
