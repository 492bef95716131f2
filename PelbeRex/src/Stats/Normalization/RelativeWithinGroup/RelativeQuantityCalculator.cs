using System;
using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats.Normalization.RelativeWithinGroup
{
    /// <summary>
    /// Class for Scaling row normalized TMT quantities in condensed entries
    /// 
    /// This is not a generic class because of the assumptions used in normalizing data.
    /// During normalization we sum the quantity values for all of the entities with the same key, we can make comparisons with them because of this assumption.
    /// The assumption that the child of an entity is: multiple SAMEs, multiple CHILDREN LIKE an entity, a single CHILD TOTALLY UNLIKE an entity, or a single SAME entity.
    /// We cannot have a case of multiple CHILDREN LIKE and a single different child unless we use ordering sets and check sets per entity.
    /// This case introduces a situation where the method breaks down.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="K"></typeparam>
    public class RelativeQuantityCalculator<T, K> where T : IComparable where K : IComparable
    {
        /// <summary>
        /// Largest normalized quantity across all parents; NaN until setNormalizedBasePeak has run.
        /// </summary>
        private double baseQuantity = double.NaN;

        /// <summary>
        /// Stores the sums of the observed values for an given entity key
        /// <id, observations>
        /// </summary>
        private Dictionary<T, List<double>> entityHash = new Dictionary<T, List<double>>();

        /// <summary>
        /// Stores every peak normalized against the biggest peak in the data set, the key is the ? entity key and we look up by that keys parent entity key
        /// <ParentId, <id, observations>
        /// We need a master dictionary to keep track of the <entity, quantity> dictionary for a parent entity key.
        /// This allows us to traverse the data structure more conviniently
        /// </summary>
        private Dictionary<K, Dictionary<T, double>> masterNormalizedQuantityDictionary = new Dictionary<K, Dictionary<T, double>>();

        /// <summary>
        /// Stores the first element and collection of the elements that have the first element in their set.
        /// <K, List<<T, Q>>
        /// </summary>
        private Dictionary<K, List<IGroupEntry<T,K>>> groupEntityValues = new Dictionary<K, List<IGroupEntry<T, K>>>();

        /// <summary>
        /// Parent key of the template group that other groups are scaled to.
        /// </summary>
        private K templateKey = default(K);

        private double normalizedPeakSum = double.NaN;
        private string valueType;
        private bool recalculate;
        /// <summary>
        /// Never assigned, so it always stays false and the short grouping key is used when
        /// building the hashes.
        /// </summary>
        private bool longKey;
        private List<T> rankOrderedTransitionList;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="valueType">set to null if validValue or the type for predicted value</param>
        /// <param name="recalculate"></param>
        public RelativeQuantityCalculator(string valueType = null, bool recalculate = true)
        {
            this.valueType = valueType;
            this.recalculate = recalculate;
        }

        /// <summary>
        /// Takes all of the entities in a one dimension list and normalize the list per parent key
        /// Calculates QUantity, RelativeQuantity, and Rank
        /// This calulates RelativeQuantity order
        /// </summary>
        /// <param name="entityList"></param>
        public void setNormalizedBasePeak(List<IGroup<T, K>> entityList)
        {
            if (entityList != null && entityList.Count > 0)
            {
                // Resets the running sum here.
                this.normalizedPeakSum = 0;
                // The order matters: the groups must exist before a template is picked, and the
                // template before the scaling factors.
                this.initializeGroups(entityList);
                this.assignTemplateGroup();
                this.calculateBaseQuantity();
            }
        }

        /// <summary>
        /// Takes all of the entities in a two dimensional list, and normalize the list per parent key
        /// Calculates QUantity, RelativeQuantity, and Rank
        /// This calulates RelativeQuantity order 
        /// </summary>
        /// <param name="entityList"></param>
        public void setNormalizedBasePeak(List<List<IGroup<T, K>>> entityGroupList)
        {
            if (entityGroupList != null && entityGroupList.Count > 0)
            {
                this.normalizedPeakSum = 0;
                this.initializeGroups(entityGroupList);
                this.assignTemplateGroup();
                this.calculateBaseQuantity();
            }
        }

        /// <summary>
        /// Outputs the normalized value, transformed then calculates Relative Quantity over the entityList using the setNormalizedBasePeak values
        /// 
        /// This is used for normalizing multiple entries of a single transition for a protein entity
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="refine"></param>
        /// <returns></returns>
        public Dictionary<T, double> getScaledRefinedRelativeQuantity(List<IGroup<T, K>> entityList, IGroupPelbeRex refine)
        {
            /// Initialize a temp datastructure
            Dictionary<T, List<double>> localHash = new Dictionary<T, List<double>>();

            foreach (IGroup<T, K> entity in entityList)
            {
                /// sets the relative quantity for the a entity using the last max value
                double relativeQuantity = this.getRelativeQuantity(entity);
                if (!double.IsNaN(relativeQuantity))
                {
                    ///Get the entity list
                    List<double> entityDoubles;
                    // Short keys are used here while the nested-list overload uses long keys; the
                    // result keys follow whichever form was used.
                    if (localHash.TryGetValue(entity.getEntityGroupingKey(false), out entityDoubles))
                    {
                        /// update the list
                        entityDoubles.Add(relativeQuantity);
                    } else
                    {
                        ///add a new list
                        entityDoubles = new List<double>();
                        entityDoubles.Add(relativeQuantity);
                        localHash.Add(entity.getEntityGroupingKey(false), entityDoubles);
                    }
                }
            }
            return getScaledRefinedRelativeQuantity(localHash, refine);
        }

        /// <summary>
        /// Outputs the normalized value, transformed then calculates Relative Quantity over the entityGroupList using the setNormalizedBasePeak values
        /// 
        /// This is used for normalizing multiple entries of a single transition for a protein entity
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="refine"></param>
        /// <returns></returns>
        public Dictionary<T, double> getScaledRefinedRelativeQuantity(List<List<IGroup<T, K>>> entityGroupList, IGroupPelbeRex refine)
        {
            Dictionary<T, List<double>> localHash = new Dictionary<T, List<double>>();

            foreach (List<IGroup<T, K>> entityList in entityGroupList)
            {
                foreach (IGroup<T, K> entity in entityList)
                {
                    double relativeQuantity = this.getRelativeQuantity(entity);
                    if (!double.IsNaN(relativeQuantity))
                    {
                        List<double> entityDoubles;
                        if (localHash.TryGetValue(entity.getEntityGroupingKey(true), out entityDoubles))
                        {
                            entityDoubles.Add(relativeQuantity);
                        }
                        else
                        {
                            entityDoubles = new List<double>();
                            entityDoubles.Add(relativeQuantity);
                            localHash.Add(entity.getEntityGroupingKey(true), entityDoubles);
                        }
                    }
                }
            }
            return getScaledRefinedRelativeQuantity(localHash, refine);
        }

        public double getRelativeQuantity(IGroup<T, K> entity)
        {
            Dictionary<T, double> normalizedQuantity;
            double relativeQuantity;

            // A base quantity of zero, NaN or unset gives NaN, as does an entity whose parent or
            // key was never seen.
            if(this.baseQuantity > 0
                && this.masterNormalizedQuantityDictionary != null
                && this.masterNormalizedQuantityDictionary.TryGetValue(entity.getEntityParentGroupingKey(true), out normalizedQuantity)
                && normalizedQuantity != null
                && normalizedQuantity.TryGetValue(entity.getEntityGroupingKey(true), out relativeQuantity))
            {
                // Expressed as a percentage of the overall peak; for example 400 against a base of
                // 8000 gives 5.
                return (relativeQuantity / this.baseQuantity) * 100;
            }

            return double.NaN;
        }

        public int getRelativeQuantityRank(IGroup<T, K> entity)
        {
            if (this.rankOrderedTransitionList != null
                && this.rankOrderedTransitionList.Count > 0)
            {
                // Ranks start at one; an unknown key gives 0 because IndexOf returns -1.
                int index = this.rankOrderedTransitionList.IndexOf(entity.getEntityGroupingKey(false));
                if (index < 0)
                {
                    index = this.rankOrderedTransitionList.IndexOf(entity.getEntityGroupingKey(true));
                }
                return index + 1;
            }

            return -1;
        }

        /// <summary>
        /// This needs to be called after getScaledRefinedRelativeQuantity
        /// 
        /// Only use this value as the sum of the normalized peaks for the entire sample group if you call setNormalizedBasePeak with all of the data
        /// </summary>
        public double getNormalizedPeakSum()
        {
            return normalizedPeakSum;
        }

        /// <summary>
        /// Initializes the data structures so that we can work with them easier
        /// 
        /// Makes no reference to processing efficiency
        /// </summary>
        /// <param name="groups"></param>
        private void initializeGroups(List<IGroup<T, K>> groups)
        {
            this.groupEntityValues.Clear();
            this.entityHash.Clear();

            foreach (IGroup<T, K> entity in groups)
            {
                /// add up all of the entity quantities in a flat hashed list
                T entityKey = entity.getEntityGroupingKey(this.longKey);
                double q = entity.getEntityObservedQuantity(this.valueType, this.recalculate);

                List<double> endDoubles;
                // A key is listed even when all of its quantities are NaN or infinite, which still
                // counts towards the number of keys in assignTemplateGroup.
                if(!this.entityHash.TryGetValue(entityKey, out endDoubles))
                {
                    endDoubles = new List<double>();
                    this.entityHash[entityKey] = endDoubles;
                }

                if(!double.IsNaN(q) && !double.IsInfinity(q))
                {
                    this.entityHash[entityKey].Add(q);
                }
            }

            /// for every entity determine the average of entity quantities and organize them by parent key
            foreach (IGroup<T, K> entity in groups)
            {
                T entityKey = entity.getEntityGroupingKey(this.longKey);
                List<double> entityDoubles;

                if (this.entityHash.TryGetValue(entityKey, out entityDoubles)
                    && entityDoubles.Count > 0)
                {
                    // Every entity sharing a key gets the same average, so duplicates within a
                    // parent add equal entries.
                    double qAverage = entityDoubles.Average();
                    K parentEntityKey = entity.getEntityParentGroupingKey(true);

                    if (!this.groupEntityValues.ContainsKey(parentEntityKey))
                    {
                        this.groupEntityValues[parentEntityKey] = new List<IGroupEntry<T,K>>();
                    }
                    this.groupEntityValues[parentEntityKey].Add(new IGroupEntry<T,K>(entity, qAverage));
                }
            }

            /// Need to sort the values that I get out for comparison later on.
            foreach(KeyValuePair<K, List<IGroupEntry<T,K>>> parentIdPair in this.groupEntityValues)
            {
                // Sorting by key lets getCommonSetSums use binary search.
                parentIdPair.Value.Sort();
            }
        }

        /// <summary>
        /// Initializes the data structures so that we can work with them easier
        /// 
        /// Makes no reference to processing efficiency
        /// </summary>
        /// <param name="groups"></param>
        private void initializeGroups(List<List<IGroup<T, K>>> groups)
        {
            this.groupEntityValues.Clear();
            this.entityHash.Clear();

            foreach (List<IGroup<T, K>> entityList in groups)
            {
                foreach (IGroup<T, K> entity in entityList)
                {
                    /// add them up
                    T entityKey = entity.getEntityGroupingKey(this.longKey);
                    double q = entity.getEntityObservedQuantity(this.valueType, this.recalculate);

                    List<double> entityDoubles;
                    if (!this.entityHash.TryGetValue(entityKey, out entityDoubles))
                    {
                        entityDoubles = new List<double>();
                        this.entityHash[entityKey] = entityDoubles;
                    }

                    if (!double.IsNaN(q) && !double.IsInfinity(q))
                    {
                        this.entityHash[entityKey].Add(q);
                    }
                }
            }

            /// for all of the entities determine the average entity quantity 
            /// and organize them by parent entity key
            foreach (List<IGroup<T, K>> entityList in groups)
            {
                foreach (IGroup<T, K> entity in entityList)
                {
                    T entityKey = entity.getEntityGroupingKey(this.longKey);
                    List<double> entityDoubles;

                    if (this.entityHash.TryGetValue(entityKey, out entityDoubles)
                        && entityDoubles.Count > 0)
                    {

                        double qAverage = entityDoubles.Average();

                        K parentEntityKey = entity.getEntityParentGroupingKey(true);
                        if (!this.groupEntityValues.ContainsKey(parentEntityKey))
                        {
                            this.groupEntityValues[parentEntityKey] = new List<IGroupEntry<T, K>>();
                        }
                        this.groupEntityValues[parentEntityKey].Add(new IGroupEntry<T, K>(entity, qAverage));
                    }
                }
            }

            /// Need to sort the values that I get out for comparison later on.
            foreach (KeyValuePair<K, List<IGroupEntry<T, K>>> parentIdPair in this.groupEntityValues)
            {
                parentIdPair.Value.Sort();
            }
        }

        /// <summary>
        /// Picks the template group: the group with the most entities, ties broken by the highest average quantity
        /// </summary>
        private void assignTemplateGroup()
        {
            // Smallest count of keys missing from a group, so the template is the group covering
            // the most keys.
            int maxCommonSetSize = Int32.MaxValue;
            double maxQuantity = double.NaN;

            foreach(KeyValuePair<K, List<IGroupEntry<T, K>>> entityGroupKey in this.groupEntityValues)
            {
                K key = entityGroupKey.Key;
                // Number of distinct keys the group lacks; for example 11 keys with 6 in the group
                // gives 5.
                int pCommonSetSize = this.entityHash.Count - entityGroupKey.Value.Count;
                double averageQuantity = entityGroupKey.Value.Average(x => x.quantity);

                /// setting it to the smallest we have based on the paper we are working off of
                if (pCommonSetSize < maxCommonSetSize)
                {
                    maxCommonSetSize = pCommonSetSize;
                    maxQuantity = averageQuantity;
                    this.templateKey = key;
                }
                /// if we have a case that is the same, we break that decision by secondarily seeing which one has the highest average quantity
                else if (pCommonSetSize == maxCommonSetSize)
                {
                    // Equal coverage is broken by the higher average quantity; on a full tie the
                    // first group enumerated stays.
                    if (double.IsNaN(maxQuantity) || averageQuantity > maxQuantity)
                    {
                        maxQuantity = averageQuantity;
                        this.templateKey = key;
                    }
                }
            }
        }

        private void getCommonSetSums(ref double slaveQuantitySum, ref double templateQuantitySum, K slaveKey)
        {
            int commonSetSize = 0;
            // The template compared with itself leaves the count at zero, so its sums come from
            // the fallback below.
            if (!this.templateKey.Equals(slaveKey))
            {
                int startOffset = 0;
                
                foreach(IGroupEntry<T,K> templateEntry in this.groupEntityValues[this.templateKey])
                {
                    /// looking only at elements in the common set
                    List<IGroupEntry<T, K>> slaveEntries = this.groupEntityValues[slaveKey];
                    // A miss returns a negative value and the template entry is skipped.
                    int index = binaryFindFirstIndex(startOffset, slaveEntries, templateEntry);

                    if(index >= 0)
                    {
                        /// get all the items with the same key
                        while(index < slaveEntries.Count && slaveEntries[index].CompareTo(templateEntry) == 0)
                        {
                            /// summing all of them up on a per entity basis
                            double slaveQ = slaveEntries[index].Group.getEntityObservedQuantity(this.valueType, this.recalculate);
                            double templateQ = templateEntry.Group.getEntityObservedQuantity(this.valueType, this.recalculate);
                            if (!double.IsNaN(slaveQ) && !double.IsInfinity(slaveQ)
                                && !double.IsNaN(templateQ) && !double.IsInfinity(templateQ))
                            {
                                slaveQuantitySum += slaveQ;
                                templateQuantitySum += templateQ;
                                commonSetSize++;
                            }

                            index++;
                        }

                        /// we found elements that match template element
                        startOffset = index - 1;
                    }
                    /// we did not find the item i.e. no match to our common set assumption, we try the next item until there isnt any more or we find the match
                }
            }

            /// This result validates our ASSUMPTION, do not change this, IT IS IMPORTANT
            ///
            /// 
            /// Our assumption is that unpaired entities are separated from the sum calculation. The unpaired entity would be processed in isolation.
            /// We do make note there there are cases that are false positives for this calculation, however there is a
            /// validation step in the protein summation where we verify that the correct ones are being summed up.
            /// The multiple SAME, if another is SAME then there is nothing to worry about, but if another is UNPAIRED, then we do have a problem with calculation error
            /// If an UNPAIRED solo, then we do have a problem of calculation error
            if (commonSetSize == 0)
            {
                // With no keys in common, the ratio compares whole-group sums of the averaged
                // quantities instead.
                slaveQuantitySum = this.groupEntityValues[slaveKey].Sum(x => x.quantity);
                templateQuantitySum = this.groupEntityValues[templateKey].Sum(x => x.quantity);
            }
        }

        private int binaryFindFirstIndex(int startIndex, List<IGroupEntry<T,K>> set, IGroupEntry<T,K> key)
        {
            int index = set.BinarySearch(startIndex, set.Count - startIndex, key, IGroupEntry<T,K>.Comparer);
            
            // BinarySearch can hit any of several equal entries, so this walks back to the first;
            // a hit at index 0 needs no walk.
            while(index > 0 && set[index - 1].CompareTo(key) == 0)
            {
                index--;
            }

            return index;
        }

        /// <summary>
        /// Getting the base quantity means to get a good opinion of what the highest normalized quantity should be
        /// </summary>
        private void calculateBaseQuantity()
        {
            // Cleared so that parents from an earlier call do not remain.
            this.masterNormalizedQuantityDictionary.Clear();

            /// Takes the normalized quantity, and sorts the values into the correct 'parent' grouping
            Dictionary<T, List<double>> localHash = new Dictionary<T, List<double>>();

            if (this.groupEntityValues != null && this.groupEntityValues.Count > 0)
            {
                double normalizedBasePeak = double.NaN;

                foreach (KeyValuePair<K, List<IGroupEntry<T, K>>> entityGroup in this.groupEntityValues)
                {
                    double templateQuantitySum = 0;
                    double slaveQuantitySum = 0;
                    this.getCommonSetSums(ref slaveQuantitySum, ref templateQuantitySum, entityGroup.Key);

                    foreach (IGroupEntry<T,K> groupEntryValue in entityGroup.Value)
                    {
                        IGroup<T, K> entity = groupEntryValue.Group;
                        double q = groupEntryValue.quantity;

                        T entityKey = entity.getEntityGroupingKey(true);
                        double normalizedQuantity = double.NaN;

                        if (EqualityComparer<K>.Default.Equals(entityGroup.Key, this.templateKey))
                        {
                            normalizedQuantity = q;
                        }
                        /// this is a different type of entity that we need to worry about
                        else
                        {
                            /// normalizing the slave to the template peak set
                            if(slaveQuantitySum > 0)
                            {
                                // Scales by template sum over slave sum on the common keys; for
                                // example sums 3000 and 300 multiply each slave quantity by 10.
                                normalizedQuantity = q * (templateQuantitySum / slaveQuantitySum);
                            }
                            /// we have a case where the entity has no provided support so we need to zero it out
                            /// from what I have read in the paper, this situation should not happen, but it can happen.
                            else
                            {
                                // A slave with no positive support is set to zero rather than left
                                // as NaN.
                                normalizedQuantity = 0;
                            }
                        }

                        saveNormalizedQuantity(entityKey, entityGroup.Key, normalizedQuantity);

                        /// setting local protein max values
                        if (double.IsNaN(normalizedBasePeak) || normalizedBasePeak < normalizedQuantity)
                        {
                            // NaN values never become the peak, so the base stays NaN only if
                            // every value is NaN.
                            if (!double.IsNaN(normalizedQuantity))
                            {
                                normalizedBasePeak = normalizedQuantity;
                            }
                        }

                        /// group the entities up by entity key for scaling
                        if (localHash.ContainsKey(entityKey))
                        {
                            localHash[entityKey].Add(normalizedQuantity);
                        }
                        else
                        {
                            localHash.Add(entityKey, new List<double>() { normalizedQuantity });
                        }
                    }
                }
                this.baseQuantity = normalizedBasePeak;
            }
        }

        private Dictionary<T, double> getScaledRefinedRelativeQuantity(Dictionary<T, List<double>> entityDictionary, IGroupPelbeRex refine)
        {
            Dictionary<T, double> relativeQuantityDictionary = new Dictionary<T, double>();
            double maxSampleNormalizedQuantity = double.NaN;
            List<T> keys = entityDictionary.Keys.ToList();
            ///add up all the individual entries together and set the max quantity so we can normalize them 0 -> 100%
            for(int i = 0; i < keys.Count; i++)
            {
                List<double> entries = entityDictionary[keys[i]];
                if(entries.Count > 0)
                {
                    /// the class instance used to scale the entries
                    double refinedRelativeQuantitySum = refine.getSummaryStatistic(entries);
                    relativeQuantityDictionary.Add(keys[i], refinedRelativeQuantitySum);
                    
                    if(double.IsNaN(maxSampleNormalizedQuantity) || maxSampleNormalizedQuantity < refinedRelativeQuantitySum)
                    {
                        maxSampleNormalizedQuantity = refinedRelativeQuantitySum;
                    }
                }
            }

            keys = relativeQuantityDictionary.Keys.ToList();
            /// normalizing all the entries
            for (int i = 0; i < keys.Count; i++)
            {
                /// Normalizing relative quantity 0 -> 100%
                if (!double.IsNaN(maxSampleNormalizedQuantity) 
                     && maxSampleNormalizedQuantity > 0)
                {
                    relativeQuantityDictionary[keys[i]] = relativeQuantityDictionary[keys[i]] / maxSampleNormalizedQuantity * 100;
                    this.normalizedPeakSum += relativeQuantityDictionary[keys[i]];
                }
            }

            /// now adding the quantity rank 
            relativeQuantityDictionary = relativeQuantityDictionary.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

            this.rankOrderedTransitionList = relativeQuantityDictionary.Keys.ToList();

            return relativeQuantityDictionary;
        }

        /// <summary>
        /// Save the relative quantity value
        /// </summary>
        /// <param name="entityGroupingKey"></param>
        /// <param name="parentEntityGroupingKey"></param>
        /// <param name="normalizedQuantity"></param>
        private void saveNormalizedQuantity(T entityGroupingKey, K parentEntityGroupingKey, double normalizedQuantity)
        {
            Dictionary<T, double> sampleTransitionDictionary;
            if (this.masterNormalizedQuantityDictionary.TryGetValue(parentEntityGroupingKey, out sampleTransitionDictionary))
            {
                // A repeated key within the same parent overwrites the earlier value; duplicates
                // hold the same average, so the stored value does not change.
                sampleTransitionDictionary[entityGroupingKey] = normalizedQuantity;
            }
            else
            {
                sampleTransitionDictionary = new Dictionary<T, double>();
                sampleTransitionDictionary.Add(entityGroupingKey, normalizedQuantity);
                this.masterNormalizedQuantityDictionary.Add(parentEntityGroupingKey, sampleTransitionDictionary);
            }
        }
    }
}
