/*
 * Base tree node with empty open and close hooks; subclasses override them to fill and empty their
 * children.
 */
using Telerik.WinControls.UI;
using SearchEngineProcessLayer.Caching;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngine_GUI.NodeObjects {
    public abstract class TransferObjectNode : RadTreeNode {
        public virtual void open() {            
        }
        public virtual void close() { 
        }
    }
}
