/*
 * Shows or hides RadTreeView nodes by running the filters set through setMode. Filter takes the
 * filters whose Available flag is set, calls initFilter on each, and walks every root recursively.
 * FilterNode combines the filters for one node into an include flag and a descend flag.
 * FilterRecursive then keeps a node visible when it or any searched descendant matched, and with
 * no available filter every node is made visible instead. BeforeFilterering fires before the tree
 * update begins, FilteringFinished fires before EndUpdate, and NodeProcessed fires for each
 * visited node.
 */
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.WinControls.UI;

namespace GuiTemplates.GenericTreeFiltering
{
    public class TreeFiltering
    {
        private AbstractFilterMethod[] filters;

        public event NodeProcessedEventHandler NodeProcessed;
        public event EventHandler FilteringFinished;
        public event EventHandler BeforeFilterering;

        /// <summary>
        /// Replaces the whole filter set; until this is called, Filter does nothing and raises no
        /// events.
        /// </summary>
        public void setMode(AbstractFilterMethod[] mode)
        {
            this.filters = mode;
        }

        public void Filter(RadTreeView treeView)
        {
            if (filters != null)
            {
                OnBeforeFiltering();

                treeView.BeginUpdate();

                // SelectedFilterCount builds a new list on every read, and the loop below checks
                // Available again to build the list it actually uses.
                if (SelectedFilterCount > 0)
                {
                    List<AbstractFilterMethod> selFilt = new List<AbstractFilterMethod>();
                    for (int i = 0; i < filters.Length; i++)
                    {
                        if (filters[i].Available)
                        {
                            // initFilter runs once per pass, before any node is tested, and only
                            // on the filters that take part.
                            filters[i].initFilter();
                            selFilt.Add(filters[i]);
                        }
                    }

                    foreach (RadTreeNode n in treeView.Nodes)
                    {
                        FilterRecursive(n, selFilt);
                    }
                }
                else
                {
                    // With no active filter, every node is made visible again so that no earlier
                    // filtering stays in effect.
                    foreach (RadTreeNode n in treeView.Nodes)
                    {
                        clearFiltersRecursive(n);
                    }
                }
                // FilteringFinished handlers run while the tree is still inside BeginUpdate.
                OnFilteringFinished();
                treeView.EndUpdate();
            }

        }

        void clearFiltersRecursive(RadTreeNode n)
        {
            n.Visible = true;
            foreach (RadTreeNode sn in n.Nodes)
            {
                clearFiltersRecursive(sn);
            }
        }

        /// <summary>
        /// Raises the event for node processing
        /// </summary>
        /// <param name="node">node that has been processed</param>
        private void OnNodeProcessed(RadTreeNode node)
        {
            if (NodeProcessed != null)
                NodeProcessed(this, new NodeProcessedEventArgs(node, getAssociatedObject(node)));
        }

        /// <summary>
        /// Raises the event for filtering done
        /// </summary>
        private void OnFilteringFinished()
        {
            if (FilteringFinished != null)
                FilteringFinished(this, new EventArgs());
        }

        private void OnBeforeFiltering()
        {
            if (BeforeFilterering != null)
                BeforeFilterering(this, new EventArgs());
        }

        /// <summary>
        /// Recursively applies the filter to the nodeCollection.
        /// </summary>
        /// <param name="treeNode">Collection that is to be filterd.</param>
        /// <param name="selectedFilter">currently selected Filters</param>
        private bool FilterRecursive(RadTreeNode treeNode, List<AbstractFilterMethod> selectedFilter)
        {
            bool foundMatch = false;


            if (selectedFilter != null && selectedFilter.Count > 0)
            {
                Tuple<bool, bool> res = FilterNode(treeNode, selectedFilter);
                foundMatch = res.Item1;
                bool goDeeper = res.Item2;
                // Children are searched only when FilterNode allows it; a node whose own test
                // failed still stays visible if any child matched, for example own result false
                // with the second child true gives foundMatch true.
                if (goDeeper)
                {
                    // try filtering for children
                    bool anyChildMatched = false;

                    // Every child is visited without stopping early, so each one gets its own
                    // visibility and its own NodeProcessed event.
                    foreach (RadTreeNode sn in treeNode.Nodes)
                    {
                        anyChildMatched = FilterRecursive(sn, selectedFilter) ? true : anyChildMatched;

                    }
                    foundMatch = foundMatch ? true : anyChildMatched;

                }
                else
                {
                    if (foundMatch) // if no match and allowGoDeeper=false then there is no need to clean all sub nodes as they will be hidden any how
                    {
                        // reset the node and its children to a visible state
                        clearFiltersRecursive(treeNode);
                    }
                }
            }
            else
            {
                foundMatch = true;
            }
            treeNode.Visible = foundMatch;

            this.OnNodeProcessed(treeNode);
            // The parent's loop uses this result to stay visible when one of its children is
            // shown.
            return treeNode.Visible;
        }



        /// <summary>
        /// Returns (include, goDeeper). Only filters whose dealsWithThisKindOfNode accepts the node
        /// affect include, which is the AND of their doFilter results, while filters that ignore
        /// the node can still enable descent through allowGoDeeper. A failing filter that does not
        /// allow inclusion through a matching child stops the loop with goDeeper false, dropping
        /// any descent set by earlier filters. Example: filter A ignores the node but allows going
        /// deeper, and filter B handles it, fails, and allows both child inclusion and going
        /// deeper, which gives (false, true).
        /// </summary>
        public Tuple<bool, bool> FilterNode(RadTreeNode node, List<AbstractFilterMethod> selectedFilter)
        {
            bool shouldBeIncluded = true;
            bool goDeeper = false;
            foreach (AbstractFilterMethod m in selectedFilter)
            {
                if (m.dealsWithThisKindOfNode(node, this.getAssociatedObject(node)))
                {
                    bool filterResult = m.doFilter(node, this.getAssociatedObject(node));
                    bool allowInclusion = m.AllowsInclusionIfAtLeastAChildFits();

                    shouldBeIncluded = (!shouldBeIncluded) ? false : filterResult;
                    if (!filterResult && !allowInclusion)
                    {
                        goDeeper = false;
                        break;
                    }
                    else
                    {
                        // A passing filter never turns descent on by itself; only a failing one
                        // whose allowGoDeeper agrees can do that.
                        goDeeper = ((!filterResult) && m.allowGoDeeper(node, this.getAssociatedObject(node))) ? true : goDeeper;
                    }
                }
                else
                {
                    goDeeper = m.allowGoDeeper(node, this.getAssociatedObject(node)) ? true : goDeeper;
                }
            }
            return new Tuple<bool, bool>(shouldBeIncluded, goDeeper);
        }

        /// <summary>
        /// An ObjectValueTreeNode supplies its own object, and every other node falls back to its
        /// Value.
        /// </summary>
        private object getAssociatedObject(RadTreeNode node)
        {
            if (node is ObjectValueTreeNode)
            {
                return ((ObjectValueTreeNode)node).getAssociatedObject();
            }
            else
            {
                return node.Value;
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current Available flags, and empty when setMode has not
        /// been called.
        /// </summary>
        public List<AbstractFilterMethod> SelectedFilter
        {
            get
            {
                List<AbstractFilterMethod> selected = new List<AbstractFilterMethod>();
                if (filters != null)
                {
                    for (int i = 0; i < filters.Length; i++)
                    {
                        if (filters[i].Available)
                        {
                            selected.Add(filters[i]);
                        }
                    }
                }
                return selected;
            }
        }

        public int SelectedFilterCount { get { return SelectedFilter.Count; } }
    }
}
