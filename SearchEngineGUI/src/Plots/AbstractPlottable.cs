/*
 * Base for plot selections that turn a selected tree node into a panel and remember both the
 * current and the previous node. Subclasses supply doGetPanel, doRefresh and resetAll. Callers can
 * ask subscribers for a refresh through RefreshRequested.
 */
using System;
using ChartLib;
using GuiTemplates;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;
using ZedGraph;

namespace SearchEngine_GUI.Plots {
    public abstract class AbstractPlottable : PlottingSelectionItem, IDisposable {

        protected RadTreeNode selectedNode;
        protected RadTreeNode lastSelected;

        protected bool isEmpty = true;

        public override Telerik.WinControls.UI.RadPanel getPanel(object selectedObject) {
            // Anything other than a tree node, including null, returns null and leaves both stored
            // selections unchanged.
            if ( selectedObject != null && selectedObject is RadTreeNode) {
                RadTreeNode newNode = (RadTreeNode) selectedObject;
                lastSelected = selectedNode;
                selectedNode = newNode;
                return doGetPanel( newNode );
            }
            return null;
        }

        protected abstract RadPanel doGetPanel(RadTreeNode node);

        public abstract void resetAll();

        public void refresh() {
            isEmpty = true;
            // After a refresh the previous selection equals the current one, and isEmpty stays
            // true until a subclass sets it to false.
            lastSelected = selectedNode;
            doRefresh();
        }

        protected abstract void doRefresh();

        public event RefreshRequestedEventHandler RefreshRequested;

        /// <summary>
        /// Returns true only when at least one handler was subscribed and called.
        /// </summary>
        public virtual bool OnRefreshRequested(RefreshRequestedEventArgs e) {
            if (RefreshRequested != null ) {
                RefreshRequested( this, e );
                return true;
            }
            return false;
        }

        public void Dispose() {
            RefreshRequested = null;
        }

        public RadTreeNode getSelectedNode() {
            return selectedNode;
        }

        public bool IsEmpty {
            get { return isEmpty; }
        }
    }
}
