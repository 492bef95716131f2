using System.Collections.Generic;

namespace ReportManager.Reporting
{
    /// <summary>
    /// generic tree implementation for the dependency resolution
    /// </summary>
    /// <typeparam name="T">The type of the Data</typeparam>
    /// <typeparam name="V">The Type of the GUID</typeparam>
    public class ReportableTree<T, V>
    {
        private readonly List<Node<T, V>> leaves;

        private readonly string identifier;

        public ReportableTree(string id)
        {
            leaves = new List<Node<T, V>>();
            identifier = id;
        }

        /// <summary>
        /// gets the identifier of the tree
        /// </summary>
        /// <returns></returns>
        public string getIdentifier()
        {
            return identifier;
        }

        /// <summary>
        /// gets the list of all node keys in the tree organized in a flat fashion from root node to leaf.
        /// uses a BFS search on the tree
        /// </summary>
        /// <returns></returns>
        public List<V> getTreeData()
        {
            // Breadth-first walk from the single root found by getRootNode, so a parent's data
            // always comes before its children's data. Nodes in a second parentless subtree are
            // never visited.
            Queue<Node<T, V>> executionQueue = new Queue<Node<T, V>>();
            List<V> returnValue = new List<V>();

            // With no nodes the root is null; the null check below skips it and an empty list is
            // returned.
            executionQueue.Enqueue(getRootNode());
            while (executionQueue.Count > 0)
            {
                Node<T, V> toGet = executionQueue.Dequeue();
                if (toGet != null)
                {
                    List<Node<T, V>> children = toGet.getChildren();
                    foreach (Node<T, V> child in children)
                    {
                        executionQueue.Enqueue(child);
                    }

                    // A node created only as a child holds default(V) until it is later added as a
                    // parent, so the result can contain default values.
                    returnValue.Add(toGet.getData());
                }
            }

            return returnValue;
        }

        /// <summary>
        /// add a node to the tree at the appripriate location
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="childID"></param>
        /// <param name="data"></param>
        public void addNode(T parentID, T childID, V data)
        {
            // Node lookup is a linear scan by ID over every node, so each call costs O(n).
            Node<T, V> parent = findNode(parentID);
            if (parent != null)
            {
                // An existing parent's data is overwritten, so adding the same parent again keeps
                // only the last data.
                parent.setData(data);
                if (childID != null)
                {
                    // Linking an existing child does not detach it from an earlier parent, so it
                    // can end up in two children lists.
                    Node<T, V> child = findNode(childID);
                    if (child != null)
                    {
                        child.setParent(parent);
                        parent.setChild(child);
                    }
                    else
                    {
                        child = new Node<T, V>(childID, default(V));
                        child.setParent(parent);
                        parent.setChild(child);

                        leaves.Add(child);
                    }
                }
            }
            else
            {
                // The parent is absent but the child already exists: the child was added earlier
                // as a parent, and the new node becomes its parent.
                if (childID != null)
                    // if data has a parent but it is not found, that parent must be in the tree below this node (out of order elements)
                {
                    Node<T, V> child = findNode(childID);
                    if (child != null)
                    {
                        parent = new Node<T, V>(parentID, data);
                        parent.setChild(child);
                        child.setParent(parent);

                        // Every node is added to this flat list, not only true leaves; findNode
                        // and getRootNode rely on that.
                        leaves.Add(parent);
                    }
                    else
                    {
                        parent = new Node<T, V>(parentID, data);
                        child = new Node<T, V>(childID, default(V));
                        leaves.Add(parent);
                        leaves.Add(child);

                        parent.setChild(child);
                        child.setParent(parent);
                    }
                }
                else
                {
                    // With no child, the node stands alone with no parent and can be returned as
                    // the root.
                    parent = new Node<T, V>(parentID, data);
                    leaves.Add(parent);
                }
            }
        }

        /// <summary>
        /// find a node in the tree with the relevent node data
        /// </summary>
        /// <param name="nodeData"></param>
        /// <returns></returns>
        private Node<T, V> findNode(object nodeData)
        {
            foreach (Node<T, V> foundNode in leaves)
            {
                // Equals is called on the stored ID, so a node whose ID is null throws here.
                if (foundNode.getID().Equals(nodeData))
                {
                    return foundNode;
                }
            }

            return null;
        }

        /// <summary>
        /// iterates over all nodes in the tree until it finds a node with no parent, indicating the root node for the dependency tree.
        /// </summary>
        /// <returns></returns>
        private Node<T, V> getRootNode()
        {
            foreach (Node<T, V> foundNode in leaves)
            {
                // The first parentless node in insertion order is taken as the root.
                if (foundNode.getParentNode() == null)
                {
                    return foundNode;
                }
            }

            return null;
        }
    }
}
