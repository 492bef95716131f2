/*
 * Holds one ontology term: its fixed id, names, synonyms, subsets, cross-references, free-form
 * attributes and typed links to parent and child terms, each filled one entry at a time by the add
 * methods or through the exposed collections. Links are stored as Relation objects and filtered on
 * demand by their relation-type string, with fixed-string wrappers for the common types. The is_a
 * neighbour count walks outward from this term, using each reached term's parent list to go up and
 * its child list to go down. addParent and addChild change only this term, so linking both
 * directions needs a call on each term.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CustomDataStructures;

namespace ProteomicsTools.TransferObjects.GOManager
{
    /// <summary>
    /// One Gene Ontology term with its typed links to parent and child terms.
    /// </summary>
    public class GOTerm
    {
        private string id;
        private List<string> secondaryIds = new List<string>();
        private List<Synonym> synonyms = new List<Synonym>();
        private List<Relation> parents = new List<Relation>();
        private List<Relation> children = new List<Relation>();
        private Dictionary<string, List<string>> dbxRefs = new Dictionary<string, List<string>>();
        private List<string> subsets = new List<string>();
        private Dictionary<string, List<string>> otherAttributes = new Dictionary<string, List<string>>();

        /// <summary>
        /// The id is set once here; Id has no setter, so it cannot change afterwards.
        /// </summary>
        public GOTerm(string id)
        {
            this.id = id;
        }

        public string Id
        {
            get { return this.id; }
        }

        public string Name { get; set; }
        public GONamespace NameSpace { get; set; }
        public Definition Def { get; set; }

        public bool IsObsolete { get; set; }

        /// <summary>
        /// Returns the dictionary itself, so callers add attributes directly into this term.
        /// </summary>
        public Dictionary<string, List<string>> OtherAttributes
        {
            get { return this.otherAttributes; }
        }

        public List<Relation> Children
        {
            get { return this.children; }
        }


        /// <summary>
        /// Appends without checking for duplicates, so a relation added twice shows up twice in
        /// getParents results.
        /// </summary>
        public void addParent(Relation rel)
        {
            this.parents.Add(rel);
        }
        public void addChild(Relation rel)
        {
            this.children.Add(rel);
        }

        public void addSecondaryId(string id)
        {
            this.secondaryIds.Add(id);
        }
        public void addSynonym(Synonym synonym)
        {
            this.synonyms.Add(synonym);
        }
        public void addSubset(string subset)
        {
            this.subsets.Add(subset);
        }

        /// <summary>
        /// Matches relation types exactly, e.g. "is_a".
        /// </summary>
        public List<Relation> getParents(string relType)
        {
            // Compares the relation type by exact, case-sensitive string equality and returns a
            // new list, so changing the result does not alter this term.
            return this.parents.Where(rel => { return rel.getRelationType() == relType; }).ToList();
        }
        public List<Relation> getChildren(string relType)
        {
            return this.children.Where(rel => { return rel.getRelationType() == relType; }).ToList();
        }
        /// <summary>
        /// Unlike getParents, this and the two getters below return the stored list itself, so
        /// changes a caller makes are kept by the term.
        /// </summary>
        public List<string> getSecondaryIds()
        {
            return this.secondaryIds;
        }
        public List<Synonym> getSynonyms()
        {
            return this.synonyms;
        }
        public List<string> getSubsets()
        {
            return this.subsets;
        }

        public Dictionary<string, List<string>> DbxRefs
        {
            get { return dbxRefs; }
            private set { dbxRefs = value; }
        }


        /// <summary>
        /// Counts ancestors and descendants within k is_a steps; a term reached both ways is
        /// counted twice.
        /// </summary>
        public int countNeighboursUpToDistanceK_IsA(int k)
        {
            // Example: with k = 1, a term with 2 is_a parents and 3 is_a children returns 2 + 3 =
            // 5.
            return countAncestorsUpToDistanceK_IsA(k, true) + countAncestorsUpToDistanceK_IsA(k, false);
        }

        /// <summary>
        /// Breadth-first walk over is_a links from this term, up to k steps away.
        /// </summary>
        private int countAncestorsUpToDistanceK_IsA(int k, bool isParents)
        {

            // Each queued entry pairs a term with its step distance from the starting term.
            Queue<Pair<GOTerm, int>> currentTerms = new Queue<Pair<GOTerm, int>>();
            HashSet<GOTerm> visitedTerms = new HashSet<GOTerm>();

            currentTerms.Enqueue(new Pair<GOTerm, int>(this, 0));

            while (currentTerms.Count > 0)
            {

                Pair<GOTerm, int> current = currentTerms.Dequeue();
                // A term can be queued twice before it is dequeued; the set keeps the count from
                // doubling.
                visitedTerms.Add(current.First);

                // Only terms closer than k are expanded; with k = 2, a parent at distance 1 queues
                // its own parents, but those grandparents at distance 2 are counted without being
                // expanded.
                if (current != null && current.Second < k)
                {

                    List<Relation> allAncestors = isParents ? current.First.getParents_IsA() : current.First.getChildren_IsA();

                    foreach (Relation rel in allAncestors)
                    {
                        GOTerm parent = rel.getTerm();
                        // This skips only terms already dequeued, so a term can still sit in the
                        // queue more than once; the set keeps it counted once.
                        if (!visitedTerms.Contains(parent))
                        {
                            currentTerms.Enqueue(new Pair<GOTerm, int>(parent, current.Second + 1));
                        }
                    }
                }
            }
            // Minus one leaves out this term itself, so k = 0 gives 0.
            return visitedTerms.Count - 1;
        }



        public override string ToString()
        {
            // The name and definition lines are left out when null, while the namespace line is
            // always written.
            return "id: " + this.id + "\n" + (Name != null ? "name: " + this.Name + "\n" : "") + "namespace: " + NameSpace + "\n" + (Def != null ? "Definition: " + Def.ToString() + "\n" : "");
        }


        /// <summary>
        /// These wrappers pass fixed relation-type strings to getParents and getChildren, so they
        /// match only relations whose type is exactly that string.
        /// </summary>
        public List<Relation> getParents_IsA()
        {
            return getParents("is_a");
        }
        public List<Relation> getChildren_IsA()
        {
            return getChildren("is_a");
        }

        public List<Relation> getParents_PartOf()
        {
            return getParents("part_of");
        }
        public List<Relation> getChildren_PartOf()
        {
            return getChildren("part_of");
        }

        public List<Relation> getParents_HasPart()
        {
            return getParents("has_part");
        }
        public List<Relation> getChildren_HasPart()
        {
            return getChildren("has_part");
        }

        public List<Relation> getParents_Regulates()
        {
            return getParents("regulates");
        }
        public List<Relation> getChildren_Regulates()
        {
            return getChildren("regulates");
        }

        public List<Relation> getParents_PositivelyRegulates()
        {
            return getParents("positively_regulates");
        }
        public List<Relation> getChildren_PositivelyRegulates()
        {
            return getChildren("positively_regulates");
        }

        public List<Relation> getParents_NegativelyRegulates()
        {
            return getParents("negatively_regulates");
        }
        public List<Relation> getChildren_NegativelyRegulates()
        {
            return getChildren("negatively_regulates");
        }
    }
}
