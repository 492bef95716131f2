/*
 * A tree node that holds a fixed ID, replaceable data, one parent link and a list of children.
 * setChild and setParent each change only their own side of the link, so callers must call both to
 * keep parent and child consistent.
 */
using System.Collections.Generic;

namespace ReportManager.Reporting
{
    /// <summary>
    /// generic node class for the dependency resolution graph.  
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="V"></typeparam>
    internal class Node<T, V>
    {
        /// <summary>
        /// getChildren returns this list itself rather than a copy, so a caller's changes alter
        /// this node's children.
        /// </summary>
        private readonly List<Node<T, V>> childrenNodes;
        private Node<T, V> parentNode;
        private readonly T nodeID;
        private V data;

        internal Node(T nodeID, V data)
        {
            this.parentNode = null;
            childrenNodes = new List<Node<T, V>>();
            this.nodeID = nodeID;
            this.data = data;
        }

        #region getters and setters

        internal T getID()
        {
            return nodeID;
        }

        internal V getData()
        {
            return data;
        }

        internal void setData(V data)
        {
            this.data = data;
        }

        internal void setChild(Node<T, V> childNode)
        {
            // No duplicate check is made: adding the same child twice lists it twice.
            childrenNodes.Add(childNode);
        }

        internal void setParent(Node<T, V> parentNode)
        {
            this.parentNode = parentNode;
        }

        internal Node<T, V> getParentNode()
        {
            return parentNode;
        }

        internal List<Node<T, V>> getChildren()
        {
            return childrenNodes;
        }

        internal bool hasChildren()
        {
            return childrenNodes != null && childrenNodes.Count > 0;
        }

        #endregion
    }
}
