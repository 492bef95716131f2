// Stand-in for Telerik UI for WinForms, written from the project's callers: the tree view. The
// RadTreeNode objects are the model (text, value, visibility, per-node check type, check state,
// expansion, selection); RadTreeView mirrors the visible nodes into a System.Windows.Forms.TreeView
// and turns its selection, check, expand, label-edit, tool-tip and drag events into the events
// the callers handle.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// The children of a node, or the root nodes of a tree.
    /// </summary>
    public class RadTreeNodeCollection : Collection<RadTreeNode>
    {
        private readonly RadTreeNode ownerNode;
        private readonly RadTreeView ownerTree;

        internal RadTreeNodeCollection(RadTreeNode ownerNode, RadTreeView ownerTree)
        {
            this.ownerNode = ownerNode;
            this.ownerTree = ownerTree;
        }

        public RadTreeNode Add(string text)
        {
            RadTreeNode node = new RadTreeNode(text);
            Add(node);
            return node;
        }

        public void AddRange(IEnumerable<RadTreeNode> nodes)
        {
            RadTreeView tree = Tree;
            if (tree != null)
            {
                tree.BeginUpdate();
            }
            foreach (RadTreeNode node in nodes.ToList())
            {
                Add(node);
            }
            if (tree != null)
            {
                tree.EndUpdate();
            }
        }

        /// <summary>
        /// The index of the first node with this text, or -1.
        /// </summary>
        public int IndexOf(string text)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Text == text)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(string text)
        {
            return IndexOf(text) >= 0;
        }

        internal RadTreeView Tree
        {
            get { return ownerTree ?? (ownerNode != null ? ownerNode.TreeView : null); }
        }

        internal RadTreeNode OwnerNode
        {
            get { return ownerNode; }
        }

        internal void SortBy(IComparer<RadTreeNode> comparer)
        {
            List<RadTreeNode> sorted = Items.ToList();
            // A stable sort keeps nodes that compare equal in their current order.
            sorted = sorted.Select((n, i) => new KeyValuePair<int, RadTreeNode>(i, n))
                .OrderBy(p => p.Value, comparer).ThenBy(p => p.Key).Select(p => p.Value).ToList();
            Items.Clear();
            foreach (RadTreeNode node in sorted)
            {
                Items.Add(node);
            }
            Changed();
        }

        protected override void InsertItem(int index, RadTreeNode item)
        {
            if (item.owner != null)
            {
                item.owner.Remove(item);
                index = Math.Min(index, Count);
            }
            base.InsertItem(index, item);
            item.owner = this;
            Changed();
            RadTreeView tree = Tree;
            if (tree != null)
            {
                tree.OnNodeAdded(item);
            }
        }

        protected override void SetItem(int index, RadTreeNode item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            RadTreeNode node = this[index];
            RadTreeView tree = Tree;
            if (tree != null)
            {
                tree.OnNodeRemoving(node);
            }
            base.RemoveItem(index);
            node.owner = null;
            Changed();
            if (tree != null)
            {
                tree.OnNodeRemoved(node);
            }
        }

        protected override void ClearItems()
        {
            RadTreeView tree = Tree;
            List<RadTreeNode> old = Items.ToList();
            if (tree != null)
            {
                foreach (RadTreeNode node in old)
                {
                    tree.OnNodeRemoving(node);
                }
            }
            base.ClearItems();
            foreach (RadTreeNode node in old)
            {
                node.owner = null;
            }
            Changed();
        }

        private void Changed()
        {
            RadTreeView tree = Tree;
            if (tree != null)
            {
                tree.SyncChildren(ownerNode);
            }
        }
    }

    /// <summary>
    /// A node of a RadTreeView: the model the tree shows.
    /// </summary>
    public class RadTreeNode
    {
        /// <summary>
        /// A check change that does not go on to the parent.
        /// </summary>
        private const CheckedMode NoParentUpdate = (CheckedMode)(-1);

        internal RadTreeNodeCollection owner;
        internal TreeNode viewNode;
        private readonly RadTreeNodeCollection nodes;
        private string text = "";
        private bool visible = true;
        private bool enabled = true;
        private bool expanded;
        private ToggleState checkState = ToggleState.Off;
        private CheckType? checkType;
        private string toolTipText;
        private Image image;
        private int itemHeight = -1;
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;

        public RadTreeNode()
        {
            nodes = new RadTreeNodeCollection(this, null);
        }

        public RadTreeNode(string text) : this()
        {
            this.text = text ?? "";
        }

        public RadTreeNode(string text, bool expanded) : this(text)
        {
            this.expanded = expanded;
        }

        public RadTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public RadTreeNode Parent
        {
            get { return owner != null ? owner.OwnerNode : null; }
        }

        public RadTreeView TreeView
        {
            get
            {
                RadTreeNode n = this;
                while (n.Parent != null)
                {
                    n = n.Parent;
                }
                return n.owner != null ? n.owner.Tree : null;
            }
        }

        public RadTreeViewElement TreeViewElement
        {
            get
            {
                RadTreeView tree = TreeView;
                return tree != null ? tree.TreeViewElement : null;
            }
        }

        public int Index
        {
            get { return owner != null ? owner.IndexOf(this) : -1; }
        }

        public string FullPath
        {
            get
            {
                RadTreeView tree = TreeView;
                return Parent == null ? Text : Parent.FullPath + RadTreeView.PathSeparator + Text;
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Update();
            }
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                RadTreeView tree = TreeView;
                if (tree != null)
                {
                    tree.SyncChildren(Parent);
                }
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Update();
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                {
                    return;
                }
                RadTreeView tree = TreeView;
                if (tree != null && !tree.OnExpandedChanging(this))
                {
                    return;
                }
                expanded = value;
                if (tree != null)
                {
                    tree.ApplyExpanded(this);
                }
            }
        }

        public void Expand()
        {
            Expanded = true;
        }

        internal void SetExpandedFromView(bool value)
        {
            expanded = value;
        }

        /// <summary>
        /// The check type set on this node, or else the tree's: check boxes when CheckBoxes is on.
        /// </summary>
        public CheckType CheckType
        {
            get
            {
                if (checkType.HasValue)
                {
                    return checkType.Value;
                }
                RadTreeView tree = TreeView;
                return tree != null && tree.CheckBoxes ? CheckType.CheckBox : CheckType.None;
            }
            set
            {
                checkType = value;
                Update();
            }
        }

        public ToggleState CheckState
        {
            get { return checkState; }
            set
            {
                if (SetCheckStateCore(value))
                {
                    OnCheckStateChanged(CheckedMode.NotifyParentIfNeeded);
                }
            }
        }

        public bool Checked
        {
            get { return checkState == ToggleState.On; }
            set { CheckState = value ? ToggleState.On : ToggleState.Off; }
        }

        /// <summary>
        /// Sets the check state after NodeCheckedChanging; false if it was already set or a
        /// handler cancelled.
        /// </summary>
        protected bool SetCheckStateCore(ToggleState value)
        {
            if (checkState == value)
            {
                return false;
            }
            RadTreeView tree = TreeView;
            if (tree != null && !tree.OnCheckedChanging(this))
            {
                return false;
            }
            checkState = value;
            Update();
            return true;
        }

        /// <summary>
        /// Raises NodeCheckedChanged, passes the state on to the children in tri-state mode and,
        /// when asked, lets the parent follow.
        /// </summary>
        protected virtual void OnCheckStateChanged(CheckedMode mode)
        {
            RadTreeView tree = TreeView;
            if (tree != null)
            {
                tree.OnCheckedChanged(this);
                if ((tree.TriStateMode || tree.AutoCheckChildNodes) && checkState != ToggleState.Indeterminate)
                {
                    foreach (RadTreeNode child in nodes.ToList())
                    {
                        if (child.CheckType == CheckType.CheckBox && child.SetCheckStateCore(checkState))
                        {
                            child.OnCheckStateChanged(NoParentUpdate);
                        }
                    }
                }
            }
            if (mode == CheckedMode.NotifyParentIfNeeded && !(CheckType == CheckType.RadioButton && checkState != ToggleState.On))
            {
                UpdateParentCheckState();
            }
        }

        /// <summary>
        /// A checked radio button unchecks its radio siblings; in tri-state mode the parents take
        /// the state of their children.
        /// </summary>
        protected virtual void UpdateParentCheckState()
        {
            if (CheckType == CheckType.RadioButton && owner != null)
            {
                foreach (RadTreeNode sibling in owner.ToList())
                {
                    if (sibling != this && sibling.CheckType == CheckType.RadioButton && sibling.SetCheckStateCore(ToggleState.Off))
                    {
                        sibling.OnCheckStateChanged(NoParentUpdate);
                    }
                }
                return;
            }
            RadTreeView tree = TreeView;
            if (tree != null && tree.TriStateMode)
            {
                UpdateParentCheckBoxes();
            }
        }

        /// <summary>
        /// Gives each ancestor the state of its check-box children (on, off or indeterminate) and
        /// returns how many changed.
        /// </summary>
        protected int UpdateParentCheckBoxes()
        {
            int updated = 0;
            for (RadTreeNode parent = Parent; parent != null; parent = parent.Parent)
            {
                List<RadTreeNode> children = parent.nodes.Where(n => n.CheckType == CheckType.CheckBox).ToList();
                if (children.Count == 0)
                {
                    break;
                }
                ToggleState state = children.All(n => n.checkState == ToggleState.On) ? ToggleState.On
                    : children.All(n => n.checkState == ToggleState.Off) ? ToggleState.Off : ToggleState.Indeterminate;
                if (!parent.SetCheckStateCore(state))
                {
                    break;
                }
                RadTreeView tree = TreeView;
                if (tree != null)
                {
                    tree.OnCheckedChanged(parent);
                }
                updated++;
            }
            return updated;
        }

        public string ToolTipText
        {
            get { return toolTipText; }
            set { toolTipText = value; }
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Update();
            }
        }

        /// <summary>
        /// The row height wanted for this node; -1 or less leaves the tree's.
        /// </summary>
        public int ItemHeight
        {
            get { return itemHeight; }
            // In this stub the value is only stored, and rows keep the single height of the hosted
            // TreeView. Telerik sizes a node's row by this value when AllowArbitraryItemHeight is
            // on.
            set { itemHeight = value; }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                Update();
            }
        }

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                Update();
            }
        }

        /// <summary>
        /// BackColor2, BackColor3 and BackColor4 are only stored in this stub, and Apply fills the
        /// row with BackColor alone. Telerik uses these colours for a node's gradient fill.
        /// </summary>
        public Color BackColor2 { get; set; }

        public Color BackColor3 { get; set; }

        public Color BackColor4 { get; set; }

        public bool Selected
        {
            get
            {
                RadTreeView tree = TreeView;
                return tree != null && tree.IsSelected(this);
            }
            set
            {
                RadTreeView tree = TreeView;
                if (tree != null)
                {
                    tree.SetSelected(this, value);
                }
            }
        }

        public int GetNodeCount(bool includeSubTrees)
        {
            int count = nodes.Count;
            if (includeSubTrees)
            {
                foreach (RadTreeNode child in nodes)
                {
                    count += child.GetNodeCount(true);
                }
            }
            return count;
        }

        public void Remove()
        {
            if (owner != null)
            {
                owner.Remove(this);
            }
        }

        public RadTreeNode Find(Predicate<RadTreeNode> match)
        {
            foreach (RadTreeNode child in nodes)
            {
                if (match(child))
                {
                    return child;
                }
                RadTreeNode found = child.Find(match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void Sort(IComparer<RadTreeNode> comparer)
        {
            nodes.SortBy(comparer);
        }

        public void EnsureVisible()
        {
            RadTreeView tree = TreeView;
            if (tree != null)
            {
                tree.EnsureNodeVisible(this);
            }
        }

        public bool BeginEdit()
        {
            RadTreeView tree = TreeView;
            return tree != null && tree.StartEdit(this);
        }

        public override string ToString()
        {
            return text;
        }

        private void Update()
        {
            RadTreeView tree = TreeView;
            if (tree != null)
            {
                tree.UpdateViewNode(this);
            }
        }
    }

    /// <summary>
    /// The selected nodes of a tree; clearing it leaves only the current node selected.
    /// </summary>
    public class SelectedTreeNodeCollection : ReadOnlyCollection<RadTreeNode>
    {
        private readonly RadTreeView tree;

        internal SelectedTreeNodeCollection(RadTreeView tree, List<RadTreeNode> nodes) : base(nodes.ToList())
        {
            this.tree = tree;
        }

        public void Clear()
        {
            tree.ClearSelection();
        }
    }

    /// <summary>
    /// The element of a tree view: its border settings, sorting and drag service.
    /// </summary>
    public class RadTreeViewElement : LightVisualElement
    {
        private readonly RadTreeView tree;
        private IComparer<RadTreeNode> comparer;
        private SortOrder sortOrder = SortOrder.None;

        public enum UpdateActions
        {
            StateChanged
        }

        internal RadTreeViewElement(RadTreeView tree)
        {
            this.tree = tree;
            DragDropService = new RadDragDropService();
            DrawBorder = true;
            BorderWidth = 1f;
        }

        public IComparer<RadTreeNode> Comparer
        {
            get { return comparer; }
            set
            {
                comparer = value;
                tree.SyncAll();
            }
        }

        public SortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                tree.SyncAll();
            }
        }

        public RadDragDropService DragDropService { get; private set; }

        /// <summary>
        /// In this stub the node spacing is only stored, so rows sit directly under one another.
        /// Telerik adds this many pixels between node rows.
        /// </summary>
        public int NodeSpacing { get; set; }

        public RadTreeNode SelectedNode
        {
            get { return tree.SelectedNode; }
            set { tree.SelectedNode = value; }
        }

        public void Update(UpdateActions action)
        {
            tree.RefreshNodes();
        }

        public void BeginUpdate()
        {
            tree.BeginUpdate();
        }

        public void EndUpdate(bool performUpdate, UpdateActions action)
        {
            tree.EndUpdate();
            if (performUpdate)
            {
                Update(action);
            }
        }
    }

    /// <summary>
    /// The element that stands for one node in formatting and drag events; Data is the node.
    /// </summary>
    public class TreeNodeElement : LightVisualElement
    {
        private TreeNodeContentElement contentElement;

        public TreeNodeElement()
        {
            contentElement = CreateContentElement();
            if (contentElement != null)
            {
                Children.Add(contentElement);
            }
        }

        protected virtual TreeNodeContentElement CreateContentElement()
        {
            return new TreeNodeContentElement();
        }

        public TreeNodeContentElement ContentElement
        {
            get { return contentElement; }
        }

        public RadTreeNode Data { get; internal set; }

        public bool IsSelected
        {
            get { return Data != null && Data.Selected; }
        }

        /// <summary>
        /// Copies the node's values into this element and its content.
        /// </summary>
        public virtual void Synchronize()
        {
            if (Data != null)
            {
                Text = Data.Text;
                ForeColor = Data.ForeColor;
                BackColor = Data.BackColor;
                ToolTipText = Data.ToolTipText;
            }
            if (contentElement != null)
            {
                contentElement.Synchronize();
            }
        }
    }

    /// <summary>
    /// The node element a tree uses when no other is asked for.
    /// </summary>
    public class DefaultTreeNodeElement : TreeNodeElement
    {
    }

    /// <summary>
    /// The text part of a node element.
    /// </summary>
    public class TreeNodeContentElement : LightVisualElement
    {
        public TreeNodeElement NodeElement
        {
            get { return Parent as TreeNodeElement; }
        }

        public virtual void Synchronize()
        {
            TreeNodeElement element = NodeElement;
            if (element != null && element.Data != null)
            {
                Text = element.Data.Text;
            }
        }
    }

    /// <summary>
    /// The drag service of a tree: its state while a node is dragged, and the preview events
    /// raised when the node is dragged over or dropped on another control's item.
    /// </summary>
    public class RadDragDropService
    {
        public RadServiceState State { get; internal set; }

        public event EventHandler<RadDragOverEventArgs> PreviewDragOver;

        public event EventHandler<RadDropEventArgs> PreviewDragDrop;

        internal bool RaisePreviewDragOver(object hitTarget)
        {
            RadDragOverEventArgs e = new RadDragOverEventArgs(hitTarget);
            if (PreviewDragOver != null)
            {
                PreviewDragOver(this, e);
            }
            return e.CanDrop;
        }

        internal void RaisePreviewDragDrop(object hitTarget, object dragInstance)
        {
            if (PreviewDragDrop != null)
            {
                PreviewDragDrop(this, new RadDropEventArgs(hitTarget, dragInstance));
            }
        }

        internal bool HasPreviewHandlers
        {
            get { return PreviewDragOver != null || PreviewDragDrop != null; }
        }
    }

    /// <summary>
    /// What is carried while a tree node is dragged.
    /// </summary>
    internal class TreeNodeDragData
    {
        public RadTreeView Source;
        public RadTreeNode Node;
    }

    /// <summary>
    /// The editor shown while a node's text is edited; Value is the text in the edit box.
    /// </summary>
    public class BaseTextBoxEditor
    {
        private RadElement editorElement;

        public object Value { get; set; }

        public RadElement OwnerElement { get; internal set; }

        public RadElement EditorElement
        {
            get
            {
                if (editorElement == null)
                {
                    editorElement = CreateEditorElement();
                }
                return editorElement;
            }
        }

        public BaseTextBoxEditorElement TextBoxEditorElement
        {
            get { return EditorElement as BaseTextBoxEditorElement; }
        }

        internal RadTreeView Tree { get; set; }

        protected virtual RadElement CreateEditorElement()
        {
            return new BaseTextBoxEditorElement();
        }

        public virtual void BeginEdit()
        {
            if (TextBoxEditorElement != null)
            {
                TextBoxEditorElement.Text = Value != null ? Value.ToString() : "";
            }
        }

        /// <summary>
        /// Ends the edit; called while the editor is being set up it cancels the edit.
        /// </summary>
        public virtual bool EndEdit()
        {
            if (Tree != null)
            {
                Tree.CancelPendingEdit(this);
            }
            return true;
        }
    }

    public class TreeViewTextBoxEditor : BaseTextBoxEditor
    {
    }

    /// <summary>
    /// The element of a text editor; TextBoxItem is its text box.
    /// </summary>
    public class BaseTextBoxEditorElement : LightVisualElement
    {
        private readonly RadTextBoxItem textBoxItem = new RadTextBoxItem();

        public BaseTextBoxEditorElement()
        {
            Children.Add(textBoxItem);
        }

        public RadTextBoxItem TextBoxItem
        {
            get { return textBoxItem; }
        }

        public bool ShowBorder { get; set; }

        public override string Text
        {
            get { return textBoxItem.Text; }
            set { textBoxItem.Text = value; }
        }
    }

    /// <summary>
    /// A tree view over a System.Windows.Forms.TreeView that shows the visible RadTreeNodes.
    /// </summary>
    public class RadTreeView : RadControl
    {
        public delegate void RadTreeViewEventHandler(object sender, RadTreeViewEventArgs e);

        public delegate void RadTreeViewCancelEventHandler(object sender, RadTreeViewCancelEventArgs e);

        public delegate void TreeViewEventHandler(object sender, RadTreeViewEventArgs e);

        public delegate void TreeViewMouseEventHandler(object sender, RadTreeViewMouseEventArgs e);

        public delegate void EditorRequiredHandler(object sender, TreeNodeEditorRequiredEventArgs e);

        private readonly NodeView view = new NodeView();
        private readonly RadTreeNodeCollection nodes;
        private readonly RadTreeViewElement treeViewElement;
        private readonly List<RadTreeNode> selectedNodes = new List<RadTreeNode>();
        private readonly ImageList stateImages = new ImageList();
        private readonly ImageList nodeImages = new ImageList();
        private readonly Dictionary<Image, string> imageKeys = new Dictionary<Image, string>();
        private readonly ToolTip nodeToolTip = new ToolTip();
        private RadTreeNode selectedNode;
        private RadTreeNode toolTipNode;
        private bool checkBoxes;
        private bool allowEdit;
        private bool allowDragDrop;
        private int updateCount;
        private bool syncPending;
        private bool suppressViewEvents;
        private RadTreeNode editingNode;
        private BaseTextBoxEditor editor;
        private bool editCancelled;
        private TreeNodeElement formattingElement;
        private object filter;
        private RadTreeNode approvedNode;
        private bool raisingSelectedNodeChanging;

        public RadTreeView()
        {
            nodes = new RadTreeNodeCollection(null, this);
            treeViewElement = new RadTreeViewElement(this);
            RootElement.Children.Add(treeViewElement);
            BackColor = Color.White;

            stateImages.ImageSize = new Size(13, 13);
            stateImages.ColorDepth = ColorDepth.Depth32Bit;
            AddStateImage(ButtonState.Normal, false);
            AddStateImage(ButtonState.Checked, false);
            AddStateImage(ButtonState.Checked | ButtonState.Inactive, false);
            AddStateImage(ButtonState.Normal, true);
            AddStateImage(ButtonState.Checked, true);
            view.StateImageList = stateImages;

            // This ImageList stretches every node image to 16 by 16 pixels. Telerik draws a node's
            // image at the image's own size.
            nodeImages.ImageSize = new Size(16, 16);
            nodeImages.ColorDepth = ColorDepth.Depth32Bit;
            nodeImages.Images.Add(new Bitmap(16, 16));

            view.BorderStyle = BorderStyle.None;
            view.HideSelection = false;
            view.ShowLines = false;
            view.FullRowSelect = false;
            view.Indent = 20;
            view.BackColor = Color.White;
            nodeToolTip.ShowAlways = true;
            Host(view);
            UpdateBorder();

            view.BeforeSelect += View_BeforeSelect;
            view.AfterSelect += View_AfterSelect;
            view.BeforeExpand += (s, e) => e.Cancel = !ViewExpanding(e.Node, true);
            view.BeforeCollapse += (s, e) => e.Cancel = !ViewExpanding(e.Node, false);
            view.AfterExpand += (s, e) => ViewExpanded(e.Node, true);
            view.AfterCollapse += (s, e) => ViewExpanded(e.Node, false);
            view.NodeMouseClick += View_NodeMouseClick;
            view.NodeMouseDoubleClick += View_NodeMouseDoubleClick;
            view.MouseDown += View_MouseDown;
            view.MouseMove += View_MouseMove;
            view.KeyDown += View_KeyDown;
            view.BeforeLabelEdit += View_BeforeLabelEdit;
            view.AfterLabelEdit += View_AfterLabelEdit;
            view.ItemDrag += View_ItemDrag;
            view.DragOver += View_DragOver;
            view.DragDrop += View_DragDrop;
        }

        private void AddStateImage(ButtonState state, bool radio)
        {
            Bitmap b = new Bitmap(13, 13);
            using (Graphics g = Graphics.FromImage(b))
            {
                if (radio)
                {
                    ControlPaint.DrawRadioButton(g, 0, 0, 13, 13, state);
                }
                else
                {
                    ControlPaint.DrawCheckBox(g, 0, 0, 13, 13, state);
                }
            }
            stateImages.Images.Add(b);
        }

        public RadTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public RadTreeViewElement TreeViewElement
        {
            get { return treeViewElement; }
        }

        public RadTreeNode SelectedNode
        {
            get { return selectedNode; }
            set { Select(value, RadTreeViewAction.Unknown); }
        }

        public SelectedTreeNodeCollection SelectedNodes
        {
            get { return new SelectedTreeNodeCollection(this, selectedNodes); }
        }

        /// <summary>
        /// Shows only the nodes whose text holds the given text, ignoring case, and their
        /// ancestors; null or an empty text shows all.
        /// </summary>
        public object Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                SyncAll();
            }
        }

        internal bool PassesFilter(RadTreeNode node)
        {
            string text = filter as string;
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            return node.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0 || node.Nodes.Any(PassesFilter);
        }

        /// <summary>
        /// Sorts the nodes of every level with the comparer.
        /// </summary>
        public void Sort(IComparer<RadTreeNode> comparer)
        {
            BeginUpdate();
            SortRecursive(nodes, comparer);
            EndUpdate();
        }

        private static void SortRecursive(RadTreeNodeCollection collection, IComparer<RadTreeNode> comparer)
        {
            collection.SortBy(comparer);
            foreach (RadTreeNode node in collection)
            {
                SortRecursive(node.Nodes, comparer);
            }
        }

        internal void ClearSelection()
        {
            List<RadTreeNode> old = selectedNodes.ToList();
            selectedNodes.Clear();
            foreach (RadTreeNode node in old)
            {
                UpdateViewNode(node);
            }
            if (selectedNode != null)
            {
                selectedNodes.Add(selectedNode);
            }
            RaiseSelectedNodesChanged(selectedNode);
        }

        public List<RadTreeNode> CheckedNodes
        {
            get
            {
                List<RadTreeNode> list = new List<RadTreeNode>();
                CollectChecked(nodes, list);
                return list;
            }
        }

        private static void CollectChecked(RadTreeNodeCollection collection, List<RadTreeNode> list)
        {
            foreach (RadTreeNode node in collection)
            {
                if (node.Checked)
                {
                    list.Add(node);
                }
                CollectChecked(node.Nodes, list);
            }
        }

        public bool CheckBoxes
        {
            get { return checkBoxes; }
            set
            {
                checkBoxes = value;
                RefreshNodes();
            }
        }

        public bool TriStateMode { get; set; }

        public bool AutoCheckChildNodes { get; set; }

        public bool AllowEdit
        {
            get { return allowEdit; }
            set
            {
                allowEdit = value;
                view.LabelEdit = value;
            }
        }

        public bool AllowRemove { get; set; }

        public bool AllowDragDrop
        {
            get { return allowDragDrop; }
            set
            {
                allowDragDrop = value;
                view.AllowDrop = value;
            }
        }

        /// <summary>
        /// In this stub AllowArbitraryItemHeight is only stored, so every row keeps the view's
        /// ItemHeight. Telerik lets each node's ItemHeight set the height of its row when this is
        /// on.
        /// </summary>
        public bool AllowArbitraryItemHeight { get; set; }

        public bool MultiSelect { get; set; }

        public bool ShowNodeToolTips { get; set; }

        public bool ShowItemToolTips
        {
            get { return ShowNodeToolTips; }
            set { ShowNodeToolTips = value; }
        }

        public int TreeIndent
        {
            get { return view.Indent; }
            set { view.Indent = value; }
        }

        public int ItemHeight
        {
            get { return view.ItemHeight; }
            set { view.ItemHeight = value; }
        }

        /// <summary>
        /// In this stub the value is only stored and no gap is added between rows. Telerik's
        /// SpacingBetweenNodes sets the vertical space between nodes.
        /// </summary>
        public int SpacingBetweenNodes { get; set; }

        /// <summary>
        /// In this stub the separator is a fixed internal constant, used by FullPath and
        /// GetNodeByPath. Telerik exposes PathSeparator as a property that callers can set; its
        /// default is this backslash.
        /// </summary>
        internal const string PathSeparator = "\\";

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (view != null)
                {
                    view.BackColor = value;
                }
            }
        }

        public event RadTreeViewEventHandler SelectedNodeChanged;

        public event RadTreeViewCancelEventHandler SelectedNodeChanging;

        public event RadTreeViewEventHandler SelectedNodesChanged;

        public event TreeNodeCheckedEventHandler NodeCheckedChanged;

        public event RadTreeViewCancelEventHandler NodeCheckedChanging;

        public event TreeViewEventHandler NodeMouseClick;

        public event TreeViewEventHandler NodeMouseDoubleClick;

        public event TreeViewMouseEventHandler NodeMouseDown;

        public event RadTreeViewCancelEventHandler NodeExpandedChanging;

        public event RadTreeViewEventHandler NodeAdded;

        public event RadTreeViewEventHandler NodeRemoved;

        public event TreeNodeEditingEventHandler Editing;

        public event TreeNodeEditorInitializedEventHandler EditorInitialized;

        public event TreeNodeValidatingEventHandler ValueValidating;

        public event TreeNodeValueChangedEventHandler ValueChanged;

        public event TreeNodeEditedEventHandler Edited;

        public event EditorRequiredHandler EditorRequired;

        public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

        public event CreateTreeNodeElementEventHandler CreateNodeElement;

        public event TreeNodeFormattingEventHandler NodeFormatting;

        public event EventHandler<RadTreeViewDragCancelEventArgs> DragStarting;

        public event EventHandler<RadTreeViewDragCancelEventArgs> DragOverNode;

        public event EventHandler<RadTreeViewDragCancelEventArgs> DragEnding;

        public void BeginUpdate()
        {
            updateCount++;
            view.BeginUpdate();
        }

        public void EndUpdate()
        {
            if (updateCount == 0)
            {
                return;
            }
            updateCount--;
            if (updateCount == 0 && syncPending)
            {
                syncPending = false;
                SyncChildren(null);
            }
            view.EndUpdate();
        }

        public void ExpandAll()
        {
            BeginUpdate();
            SetExpandedRecursive(nodes, true);
            EndUpdate();
        }

        private static void SetExpandedRecursive(RadTreeNodeCollection collection, bool expanded)
        {
            foreach (RadTreeNode node in collection)
            {
                if (node.Nodes.Count > 0)
                {
                    node.Expanded = expanded;
                }
                SetExpandedRecursive(node.Nodes, expanded);
            }
        }

        public RadTreeNode GetNodeAt(int x, int y)
        {
            Point p = view.PointToClient(PointToScreen(new Point(x, y)));
            TreeNode viewNode = view.GetNodeAt(p);
            return viewNode != null ? viewNode.Tag as RadTreeNode : null;
        }

        public RadTreeNode GetNodeByPath(string path)
        {
            string[] parts = path.Split(new[] { PathSeparator }, StringSplitOptions.None);
            RadTreeNodeCollection level = nodes;
            RadTreeNode found = null;
            foreach (string part in parts)
            {
                found = level.FirstOrDefault(n => n.Text == part);
                if (found == null)
                {
                    return null;
                }
                level = found.Nodes;
            }
            return found;
        }

        // ----- mirroring the model into the view -----

        /// <summary>
        /// Makes the view's children of the given node (null for the roots) the node's visible
        /// children, in order, and builds the view nodes of newly shown subtrees.
        /// </summary>
        internal void SyncChildren(RadTreeNode parent)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<RadTreeNode>(SyncChildren), parent);
                return;
            }
            if (parent != null && parent.viewNode == null)
            {
                return;
            }
            if (updateCount > 0 && parent == null)
            {
                syncPending = true;
                return;
            }
            TreeNodeCollection viewNodes = parent == null ? view.Nodes : parent.viewNode.Nodes;
            RadTreeNodeCollection model = parent == null ? nodes : parent.Nodes;
            List<RadTreeNode> shown = model.Where(n => n.Visible && PassesFilter(n)).ToList();
            if (treeViewElement.SortOrder != SortOrder.None)
            {
                IComparer<RadTreeNode> comparer = treeViewElement.Comparer ?? new TextComparer();
                shown = shown.Select((n, i) => new KeyValuePair<int, RadTreeNode>(i, n))
                    .OrderBy(p => p.Value, comparer).ThenBy(p => p.Key).Select(p => p.Value).ToList();
                if (treeViewElement.SortOrder == SortOrder.Descending)
                {
                    shown.Reverse();
                }
            }
            bool wasSuppressed = suppressViewEvents;
            suppressViewEvents = true;
            view.BeginUpdate();
            try
            {
                HashSet<RadTreeNode> keep = new HashSet<RadTreeNode>(shown);
                for (int i = viewNodes.Count - 1; i >= 0; i--)
                {
                    RadTreeNode m = viewNodes[i].Tag as RadTreeNode;
                    if (m == null || !keep.Contains(m) || m.viewNode != viewNodes[i])
                    {
                        if (m != null && m.viewNode == viewNodes[i])
                        {
                            Detach(m);
                        }
                        viewNodes.RemoveAt(i);
                    }
                }
                for (int i = 0; i < shown.Count; i++)
                {
                    RadTreeNode m = shown[i];
                    if (m.viewNode == null)
                    {
                        viewNodes.Insert(i, Build(m));
                        ApplyExpandedDeep(m);
                    }
                    else if (i >= viewNodes.Count || viewNodes[i] != m.viewNode)
                    {
                        TreeNode vn = m.viewNode;
                        bool expanded = m.Expanded;
                        if (vn.TreeView != null)
                        {
                            vn.Remove();
                        }
                        viewNodes.Insert(i, vn);
                        if (expanded)
                        {
                            vn.Expand();
                        }
                    }
                }
                if (parent != null)
                {
                    ApplyExpanded(parent);
                }
            }
            finally
            {
                view.EndUpdate();
                suppressViewEvents = wasSuppressed;
            }
        }

        internal void SyncAll()
        {
            BeginUpdate();
            SyncRecursive(null);
            EndUpdate();
        }

        private void SyncRecursive(RadTreeNode parent)
        {
            SyncChildren(parent);
            foreach (RadTreeNode child in parent == null ? nodes : parent.Nodes)
            {
                if (child.viewNode != null)
                {
                    SyncRecursive(child);
                }
            }
        }

        private TreeNode Build(RadTreeNode node)
        {
            TreeNode vn = new TreeNode(node.Text);
            vn.Tag = node;
            node.viewNode = vn;
            Apply(node, vn);
            foreach (RadTreeNode child in node.Nodes)
            {
                if (child.Visible && PassesFilter(child))
                {
                    vn.Nodes.Add(Build(child));
                }
            }
            return vn;
        }

        private void ApplyExpandedDeep(RadTreeNode node)
        {
            if (node.viewNode == null)
            {
                return;
            }
            foreach (RadTreeNode child in node.Nodes)
            {
                ApplyExpandedDeep(child);
            }
            ApplyExpanded(node);
        }

        private static void Detach(RadTreeNode node)
        {
            node.viewNode = null;
            foreach (RadTreeNode child in node.Nodes)
            {
                Detach(child);
            }
        }

        internal void ApplyExpanded(RadTreeNode node)
        {
            if (node.viewNode == null || node.viewNode.TreeView == null)
            {
                return;
            }
            bool wasSuppressed = suppressViewEvents;
            suppressViewEvents = true;
            if (node.Expanded && !node.viewNode.IsExpanded)
            {
                node.viewNode.Expand();
            }
            else if (!node.Expanded && node.viewNode.IsExpanded)
            {
                node.viewNode.Collapse();
            }
            suppressViewEvents = wasSuppressed;
        }

        internal void UpdateViewNode(RadTreeNode node)
        {
            if (node.viewNode == null)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<RadTreeNode>(UpdateViewNode), node);
                return;
            }
            Apply(node, node.viewNode);
        }

        internal void RefreshNodes()
        {
            BeginUpdate();
            RefreshRecursive(nodes);
            EndUpdate();
        }

        private void RefreshRecursive(RadTreeNodeCollection collection)
        {
            foreach (RadTreeNode node in collection)
            {
                if (node.viewNode != null)
                {
                    Apply(node, node.viewNode);
                    RefreshRecursive(node.Nodes);
                }
            }
        }

        /// <summary>
        /// Copies the node's text, colours, image and check box into its view node, after the
        /// NodeFormatting handlers have seen it.
        /// </summary>
        private void Apply(RadTreeNode node, TreeNode vn)
        {
            if (editingNode != node && vn.Text != node.Text)
            {
                vn.Text = node.Text;
            }
            Color fore = node.ForeColor;
            Color back = node.BackColor;
            Font font = null;
            if (NodeFormatting != null)
            {
                TreeNodeElement element = GetNodeElement(node);
                NodeFormatting(this, new TreeNodeFormattingEventArgs(element));
                if (!element.ForeColor.IsEmpty)
                {
                    fore = element.ForeColor;
                }
                if (!element.BackColor.IsEmpty)
                {
                    back = element.BackColor;
                }
                if (element.HasFont)
                {
                    font = element.Font;
                }
            }
            if (!node.Enabled)
            {
                fore = SystemColors.GrayText;
            }
            if (MultiSelect && selectedNodes.Contains(node) && node != selectedNode)
            {
                back = SystemColors.Highlight;
                fore = SystemColors.HighlightText;
            }
            vn.ForeColor = fore;
            vn.BackColor = back;
            if (font != null)
            {
                vn.NodeFont = font;
            }
            vn.StateImageIndex = StateIndex(node);
            string key = ImageKey(node.Image);
            if (vn.ImageKey != key)
            {
                vn.ImageKey = key;
                vn.SelectedImageKey = key;
            }
            vn.ToolTipText = "";
        }

        private TreeNodeElement GetNodeElement(RadTreeNode node)
        {
            TreeNodeElement element = null;
            if (CreateNodeElement != null)
            {
                CreateTreeNodeElementEventArgs e = new CreateTreeNodeElementEventArgs(node);
                CreateNodeElement(this, e);
                element = e.NodeElement;
            }
            if (element == null)
            {
                element = formattingElement ?? (formattingElement = new TreeNodeElement());
            }
            element.Data = node;
            element.Synchronize();
            return element;
        }

        private int StateIndex(RadTreeNode node)
        {
            switch (node.CheckType)
            {
                case CheckType.CheckBox:
                    return node.CheckState == ToggleState.On ? 1 : node.CheckState == ToggleState.Indeterminate ? 2 : 0;
                case CheckType.RadioButton:
                    return node.CheckState == ToggleState.On ? 4 : 3;
                default:
                    return -1;
            }
        }

        private string ImageKey(Image image)
        {
            if (image == null)
            {
                if (view.ImageList == null)
                {
                    return "";
                }
                return "blank";
            }
            string key;
            if (!imageKeys.TryGetValue(image, out key))
            {
                key = "img" + imageKeys.Count;
                imageKeys[image] = key;
                if (nodeImages.Images.Count == 1)
                {
                    nodeImages.Images.SetKeyName(0, "blank");
                }
                nodeImages.Images.Add(key, image);
            }
            if (view.ImageList == null)
            {
                view.ImageList = nodeImages;
                view.ImageKey = "blank";
                view.SelectedImageKey = "blank";
            }
            return key;
        }

        private class TextComparer : IComparer<RadTreeNode>
        {
            public int Compare(RadTreeNode a, RadTreeNode b)
            {
                return string.Compare(a.Text, b.Text, StringComparison.CurrentCulture);
            }
        }

        internal void EnsureNodeVisible(RadTreeNode node)
        {
            for (RadTreeNode p = node.Parent; p != null; p = p.Parent)
            {
                if (!p.Expanded)
                {
                    p.Expanded = true;
                }
            }
            if (node.viewNode != null)
            {
                node.viewNode.EnsureVisible();
            }
        }

        // ----- node collection changes -----

        internal void OnNodeAdded(RadTreeNode node)
        {
            if (NodeAdded != null)
            {
                NodeAdded(this, new RadTreeViewEventArgs(node));
            }
        }

        internal void OnNodeRemoving(RadTreeNode node)
        {
            if (selectedNode != null && (selectedNode == node || IsDescendant(selectedNode, node)))
            {
                selectedNode = null;
            }
            selectedNodes.RemoveAll(n => n == node || IsDescendant(n, node));
            if (editingNode != null && (editingNode == node || IsDescendant(editingNode, node)))
            {
                editingNode = null;
            }
        }

        internal void OnNodeRemoved(RadTreeNode node)
        {
            if (NodeRemoved != null)
            {
                NodeRemoved(this, new RadTreeViewEventArgs(node));
            }
        }

        private static bool IsDescendant(RadTreeNode node, RadTreeNode ancestor)
        {
            for (RadTreeNode p = node.Parent; p != null; p = p.Parent)
            {
                if (p == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        // ----- selection -----

        internal bool IsSelected(RadTreeNode node)
        {
            return node == selectedNode || selectedNodes.Contains(node);
        }

        internal void SetSelected(RadTreeNode node, bool selected)
        {
            if (selected)
            {
                if (MultiSelect && selectedNode != null)
                {
                    if (!selectedNodes.Contains(node))
                    {
                        selectedNodes.Add(node);
                        UpdateViewNode(node);
                        RaiseSelectedNodesChanged(node);
                    }
                }
                else
                {
                    SelectedNode = node;
                }
            }
            else if (node == selectedNode)
            {
                SelectedNode = null;
            }
            else if (selectedNodes.Remove(node))
            {
                UpdateViewNode(node);
                RaiseSelectedNodesChanged(node);
            }
        }

        private bool Select(RadTreeNode node, RadTreeViewAction action)
        {
            if (node == selectedNode)
            {
                return true;
            }
            if (!AllowSelectionChange(node, action))
            {
                return false;
            }
            // A changing handler may have selected the node itself.
            if (node != selectedNode)
            {
                Commit(node, action);
            }
            return true;
        }

        /// <summary>
        /// Raises SelectedNodeChanging; a selection that a changing handler makes itself is not
        /// asked about again.
        /// </summary>
        private bool AllowSelectionChange(RadTreeNode node, RadTreeViewAction action)
        {
            RadTreeViewCancelEventArgs e = new RadTreeViewCancelEventArgs(node, action);
            if (SelectedNodeChanging != null && !raisingSelectedNodeChanging)
            {
                raisingSelectedNodeChanging = true;
                SelectedNodeChanging(this, e);
                raisingSelectedNodeChanging = false;
            }
            return !e.Cancel;
        }

        /// <summary>
        /// Makes the node the selected one and raises the changed events.
        /// </summary>
        private void Commit(RadTreeNode node, RadTreeViewAction action)
        {
            List<RadTreeNode> previous = selectedNodes.ToList();
            selectedNode = node;
            selectedNodes.Clear();
            if (node != null)
            {
                selectedNodes.Add(node);
            }
            foreach (RadTreeNode old in previous)
            {
                UpdateViewNode(old);
            }
            if (node != null && node.TreeView == this)
            {
                EnsureNodeVisible(node);
            }
            bool wasSuppressed = suppressViewEvents;
            suppressViewEvents = true;
            view.SelectedNode = node != null ? node.viewNode : null;
            suppressViewEvents = wasSuppressed;
            if (SelectedNodeChanged != null)
            {
                SelectedNodeChanged(this, new RadTreeViewEventArgs(node));
            }
            RaiseSelectedNodesChanged(node);
        }

        private void RaiseSelectedNodesChanged(RadTreeNode node)
        {
            if (SelectedNodesChanged != null)
            {
                SelectedNodesChanged(this, new RadTreeViewEventArgs(node));
            }
        }

        private static RadTreeViewAction ToAction(TreeViewAction action)
        {
            switch (action)
            {
                case TreeViewAction.ByMouse: return RadTreeViewAction.ByMouse;
                case TreeViewAction.ByKeyboard: return RadTreeViewAction.ByKeyboard;
                default: return RadTreeViewAction.Unknown;
            }
        }

        private void View_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (suppressViewEvents)
            {
                return;
            }
            RadTreeNode node = e.Node != null ? e.Node.Tag as RadTreeNode : null;
            if (node != null && !node.Enabled)
            {
                e.Cancel = true;
                return;
            }
            // This stub only supports Control-click. Telerik's multi-select also extends the
            // selection over a range of nodes with Shift-click, which this stub does not handle.
            if (MultiSelect && (ModifierKeys & Keys.Control) == Keys.Control && selectedNode != null && node != null)
            {
                // Control-click adds or removes a node from the selection and keeps the current
                // node.
                e.Cancel = true;
                SetSelected(node, !selectedNodes.Contains(node));
                return;
            }
            // The change is only approved here; AfterSelect makes it.
            approvedNode = null;
            if (node != selectedNode)
            {
                if (AllowSelectionChange(node, ToAction(e.Action)))
                {
                    approvedNode = node;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void View_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (suppressViewEvents)
            {
                return;
            }
            RadTreeNode node = e.Node != null ? e.Node.Tag as RadTreeNode : null;
            if (node == selectedNode)
            {
                return;
            }
            if (node == approvedNode || AllowSelectionChange(node, ToAction(e.Action)))
            {
                approvedNode = null;
                Commit(node, ToAction(e.Action));
                return;
            }
            // A refused change puts the view back on the selected node.
            bool wasSuppressed = suppressViewEvents;
            suppressViewEvents = true;
            view.SelectedNode = selectedNode != null ? selectedNode.viewNode : null;
            suppressViewEvents = wasSuppressed;
        }

        // ----- expansion -----

        internal bool OnExpandedChanging(RadTreeNode node)
        {
            if (NodeExpandedChanging == null)
            {
                return true;
            }
            RadTreeViewCancelEventArgs e = new RadTreeViewCancelEventArgs(node, RadTreeViewAction.Unknown);
            NodeExpandedChanging(this, e);
            return !e.Cancel;
        }

        private bool ViewExpanding(TreeNode vn, bool expand)
        {
            if (suppressViewEvents)
            {
                return true;
            }
            RadTreeNode node = vn.Tag as RadTreeNode;
            return node == null || OnExpandedChanging(node);
        }

        private void ViewExpanded(TreeNode vn, bool expanded)
        {
            RadTreeNode node = vn.Tag as RadTreeNode;
            if (node == null || suppressViewEvents)
            {
                return;
            }
            node.SetExpandedFromView(expanded);
        }

        // ----- check boxes -----

        internal bool OnCheckedChanging(RadTreeNode node)
        {
            if (NodeCheckedChanging == null)
            {
                return true;
            }
            RadTreeViewCancelEventArgs e = new RadTreeViewCancelEventArgs(node, RadTreeViewAction.Unknown);
            NodeCheckedChanging(this, e);
            return !e.Cancel;
        }

        internal void OnCheckedChanged(RadTreeNode node)
        {
            if (NodeCheckedChanged != null)
            {
                NodeCheckedChanged(treeViewElement, new TreeNodeCheckedEventArgs(node));
            }
        }

        // ----- mouse, keys and tool tips -----

        private void View_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            RadTreeNode node = e.Node.Tag as RadTreeNode;
            if (node == null)
            {
                return;
            }
            if (e.Button == MouseButtons.Left && node.Enabled && node.CheckType != CheckType.None
                && view.HitTest(e.Location).Location == TreeViewHitTestLocations.StateImage)
            {
                ToggleCheck(node);
            }
            if (NodeMouseClick != null)
            {
                NodeMouseClick(this, new RadTreeViewEventArgs(node));
            }
        }

        private void ToggleCheck(RadTreeNode node)
        {
            if (node.CheckType == CheckType.RadioButton)
            {
                node.CheckState = ToggleState.On;
            }
            else
            {
                node.CheckState = node.CheckState == ToggleState.On ? ToggleState.Off : ToggleState.On;
            }
        }

        private void View_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            RadTreeNode node = e.Node.Tag as RadTreeNode;
            if (node != null && NodeMouseDoubleClick != null)
            {
                NodeMouseDoubleClick(this, new RadTreeViewEventArgs(node));
            }
        }

        private void View_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode vn = view.GetNodeAt(e.Location);
            RadTreeNode node = vn != null ? vn.Tag as RadTreeNode : null;
            if (node != null && e.Button == MouseButtons.Right)
            {
                // A right click selects the node under the pointer, as a left click does.
                SelectedNode = node;
            }
            if (node != null && NodeMouseDown != null)
            {
                NodeMouseDown(this, new RadTreeViewMouseEventArgs(node, e));
            }
        }

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && selectedNode != null && selectedNode.Enabled && selectedNode.CheckType != CheckType.None)
            {
                ToggleCheck(selectedNode);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F2 && selectedNode != null)
            {
                selectedNode.BeginEdit();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete && AllowRemove && selectedNode != null)
            {
                selectedNode.Remove();
                e.Handled = true;
            }
        }

        private void View_MouseMove(object sender, MouseEventArgs e)
        {
            TreeNode vn = view.GetNodeAt(e.Location);
            RadTreeNode node = vn != null ? vn.Tag as RadTreeNode : null;
            if (node == toolTipNode)
            {
                return;
            }
            toolTipNode = node;
            string text = null;
            if (node != null && (ShowNodeToolTips || ToolTipTextNeeded != null))
            {
                ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs(nodeToolTip, ShowNodeToolTips ? node.ToolTipText : null);
                if (ToolTipTextNeeded != null)
                {
                    ToolTipTextNeeded(GetNodeElement(node), args);
                }
                text = args.ToolTipText;
            }
            nodeToolTip.SetToolTip(view, string.IsNullOrEmpty(text) ? null : text);
        }

        // ----- editing -----

        /// <summary>
        /// Starts editing a node: Editing may cancel and EditorInitialized sets the text the edit
        /// box starts with.
        /// </summary>
        internal bool StartEdit(RadTreeNode node)
        {
            if (!allowEdit || node.viewNode == null || !node.Enabled)
            {
                return false;
            }
            TreeNodeEditingEventArgs editing = new TreeNodeEditingEventArgs(node);
            if (Editing != null)
            {
                Editing(treeViewElement, editing);
            }
            if (editing.Cancel)
            {
                return false;
            }
            if (EditorRequired != null)
            {
                // The handler's event arguments are never read after the call. The editor is
                // always a new TreeViewTextBoxEditor. In Telerik, a handler of EditorRequired can
                // supply the editor or its type, and that editor is used instead.
                EditorRequired(this, new TreeNodeEditorRequiredEventArgs());
            }
            editor = new TreeViewTextBoxEditor();
            editor.Tree = this;
            editor.OwnerElement = GetNodeElement(node);
            editor.Value = node.Text;
            editCancelled = false;
            editingNode = node;
            editor.BeginEdit();
            if (EditorInitialized != null)
            {
                EditorInitialized(treeViewElement, new TreeNodeEditorInitializedEventArgs(node, editor));
            }
            if (editCancelled || editingNode != node)
            {
                editingNode = null;
                editor = null;
                return false;
            }
            node.EnsureVisible();
            bool wasSuppressed = suppressViewEvents;
            suppressViewEvents = true;
            view.SelectedNode = node.viewNode;
            node.viewNode.Text = editor.Value != null ? editor.Value.ToString() : "";
            suppressViewEvents = wasSuppressed;
            view.LabelEdit = true;
            node.viewNode.BeginEdit();
            return true;
        }

        internal void CancelPendingEdit(BaseTextBoxEditor requester)
        {
            if (requester == editor)
            {
                editCancelled = true;
                if (editingNode != null && editingNode.viewNode != null && editingNode.viewNode.IsEditing)
                {
                    editingNode.viewNode.EndEdit(true);
                }
            }
        }

        private void View_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            RadTreeNode node = e.Node.Tag as RadTreeNode;
            if (node != null && node == editingNode)
            {
                return;
            }
            // An edit started by the view itself (a click on the selected node) goes through
            // StartEdit so that the editing events are raised.
            e.CancelEdit = true;
            if (node != null && allowEdit)
            {
                BeginInvoke(new Func<RadTreeNode, bool>(StartEdit), node);
            }
        }

        private void View_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            RadTreeNode node = e.Node.Tag as RadTreeNode;
            e.CancelEdit = true;
            if (node == null || node != editingNode)
            {
                return;
            }
            BaseTextBoxEditor currentEditor = editor;
            editingNode = null;
            editor = null;
            view.LabelEdit = allowEdit;
            if (e.Label != null)
            {
                TreeNodeValidatingEventArgs validating = new TreeNodeValidatingEventArgs(node, e.Label);
                if (ValueValidating != null)
                {
                    ValueValidating(treeViewElement, validating);
                }
                if (!validating.Cancel)
                {
                    string newText = validating.NewValue != null ? validating.NewValue.ToString() : "";
                    if (currentEditor != null)
                    {
                        currentEditor.Value = newText;
                    }
                    if (newText != node.Text)
                    {
                        node.Text = newText;
                        if (ValueChanged != null)
                        {
                            ValueChanged(treeViewElement, new TreeNodeValueChangedEventArgs(node));
                        }
                    }
                }
            }
            e.Node.Text = node.Text;
            if (Edited != null)
            {
                Edited(treeViewElement, new TreeNodeEditedEventArgs(node));
            }
        }

        // ----- drag and drop -----

        private void View_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode vn = e.Item as TreeNode;
            RadTreeNode node = vn != null ? vn.Tag as RadTreeNode : null;
            if (!allowDragDrop || node == null)
            {
                return;
            }
            RadTreeViewDragCancelEventArgs starting = new RadTreeViewDragCancelEventArgs(node, null);
            if (DragStarting != null)
            {
                DragStarting(this, starting);
            }
            if (starting.Cancel)
            {
                return;
            }
            treeViewElement.DragDropService.State = RadServiceState.Working;
            try
            {
                DataObject data = new DataObject(typeof(TreeNodeDragData).FullName, new TreeNodeDragData { Source = this, Node = node });
                data.SetText(node.Text);
                view.DoDragDrop(data, DragDropEffects.Move | DragDropEffects.Copy);
            }
            finally
            {
                treeViewElement.DragDropService.State = RadServiceState.Stopped;
            }
        }

        internal static TreeNodeDragData GetDragData(IDataObject data)
        {
            if (data == null || !data.GetDataPresent(typeof(TreeNodeDragData).FullName))
            {
                return null;
            }
            return data.GetData(typeof(TreeNodeDragData).FullName) as TreeNodeDragData;
        }

        internal TreeNodeElement CreateDragInstance(RadTreeNode node)
        {
            TreeNodeElement element = new TreeNodeElement();
            element.Data = node;
            element.Synchronize();
            return element;
        }

        private RadTreeNode DropTarget(DragEventArgs e, TreeNodeDragData drag)
        {
            TreeNode vn = view.GetNodeAt(view.PointToClient(new Point(e.X, e.Y)));
            RadTreeNode target = vn != null ? vn.Tag as RadTreeNode : null;
            // A drop is only accepted when the node came from this same tree, and never on the
            // dragged node or its own descendants. Telerik also accepts nodes dragged from another
            // RadTreeView.
            if (target == null || drag == null || drag.Source != this || target == drag.Node || IsDescendant(target, drag.Node))
            {
                return null;
            }
            return target;
        }

        private void View_DragOver(object sender, DragEventArgs e)
        {
            TreeNodeDragData drag = GetDragData(e.Data);
            RadTreeNode target = DropTarget(e, drag);
            if (target == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            RadTreeViewDragCancelEventArgs over = new RadTreeViewDragCancelEventArgs(drag.Node, target);
            if (DragOverNode != null)
            {
                DragOverNode(this, over);
            }
            e.Effect = over.Cancel ? DragDropEffects.None : DragDropEffects.Move;
        }

        private void View_DragDrop(object sender, DragEventArgs e)
        {
            TreeNodeDragData drag = GetDragData(e.Data);
            RadTreeNode target = DropTarget(e, drag);
            if (target == null)
            {
                return;
            }
            RadTreeViewDragCancelEventArgs ending = new RadTreeViewDragCancelEventArgs(drag.Node, target);
            if (DragEnding != null)
            {
                DragEnding(this, ending);
            }
            if (ending.Cancel || target.owner == null)
            {
                return;
            }
            // The node is placed after the target, among the target's siblings.
            RadTreeNodeCollection destination = target.owner;
            drag.Node.Remove();
            destination.Insert(destination.IndexOf(target) + 1, drag.Node);
            SelectedNode = drag.Node;
        }

        // ----- border -----

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            BorderPainter.Paint(e.Graphics, ClientRectangle, treeViewElement);
        }

        internal override void ElementChanged()
        {
            UpdateBorder();
            base.ElementChanged();
        }

        private void UpdateBorder()
        {
            Padding p = BorderPainter.Thickness(treeViewElement);
            Padding wanted = new Padding(p.Left + treeViewElement.Padding.Left, p.Top + treeViewElement.Padding.Top,
                p.Right + treeViewElement.Padding.Right, p.Bottom + treeViewElement.Padding.Bottom);
            if (Padding != wanted)
            {
                Padding = wanted;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                nodeToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The System.Windows.Forms tree that shows the nodes.
        /// </summary>
        private class NodeView : TreeView
        {
            public NodeView()
            {
                DoubleBuffered = true;
            }
        }
    }

    /// <summary>
    /// Paints the border that an element's Border* settings describe around a control.
    /// </summary>
    internal static class BorderPainter
    {
        public static Padding Thickness(LightVisualElement element)
        {
            if (element.BorderBoxStyle == BorderBoxStyle.FourBorders)
            {
                return new Padding((int)Math.Ceiling(element.BorderLeftWidth), (int)Math.Ceiling(element.BorderTopWidth),
                    (int)Math.Ceiling(element.BorderRightWidth), (int)Math.Ceiling(element.BorderBottomWidth));
            }
            int w = element.DrawBorder ? (int)Math.Ceiling(element.BorderWidth) : 0;
            return new Padding(w);
        }

        public static void Paint(Graphics g, Rectangle r, LightVisualElement element)
        {
            Padding t = Thickness(element);
            Color color = element.BorderColor.IsEmpty ? Color.FromArgb(156, 170, 186) : element.BorderColor;
            Fill(g, element.BorderBoxStyle == BorderBoxStyle.FourBorders ? element.BorderLeftColor : color, color, new Rectangle(r.Left, r.Top, t.Left, r.Height));
            Fill(g, element.BorderBoxStyle == BorderBoxStyle.FourBorders ? element.BorderTopColor : color, color, new Rectangle(r.Left, r.Top, r.Width, t.Top));
            Fill(g, element.BorderBoxStyle == BorderBoxStyle.FourBorders ? element.BorderRightColor : color, color, new Rectangle(r.Right - t.Right, r.Top, t.Right, r.Height));
            Fill(g, element.BorderBoxStyle == BorderBoxStyle.FourBorders ? element.BorderBottomColor : color, color, new Rectangle(r.Left, r.Bottom - t.Bottom, r.Width, t.Bottom));
        }

        private static void Fill(Graphics g, Color c, Color fallback, Rectangle r)
        {
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(c.IsEmpty ? fallback : c))
            {
                g.FillRectangle(brush, r);
            }
        }
    }
}
