/*
 * Supplies, for each fragment number, the loss types contributed by modified positions on each
 * side of the peptide, including every combination of the losses met so far on that side.
 * Positions are indices into the sequence wrapped in '_', so 0 and the last index are the termini.
 * Two dictionaries collect left-side and right-side losses across calls and are never cleared, so
 * each result also holds everything gathered by earlier calls on the same instance.
 */
using System;
using System.Collections.Generic;
using ProteomicsTools.Molecule;

namespace FragLib.Fragments
{
    public class ModificationOptions
    {
        string strippedSequence;
        int strippedSequenceLength;
        Dictionary<int, List<LossType>> modificationSpecificLossTypes = new Dictionary<int, List<LossType>>();

        Dictionary<string, LossType> leftSidePreviousDict = new Dictionary<string, LossType>();
        Dictionary<string, LossType> rightSidePreviousDict = new Dictionary<string, LossType>();

        public ModificationOptions(string strippedSequence, Dictionary<int, List<LossType>> modSpecificLossTypes)
        {
            if (String.IsNullOrEmpty(strippedSequence))
            {
                this.strippedSequence = null;
            }
            else
            {
                // A sequence without '_' is wrapped in underscores, so 'ACK' becomes '_ACK_' with
                // length 5.
                this.strippedSequence = strippedSequence.Contains("_") ? strippedSequence : '_' + strippedSequence + '_';
            }
            this.strippedSequenceLength = this.strippedSequence == null ? 0 : this.strippedSequence.Length;
            this.modificationSpecificLossTypes = modSpecificLossTypes;
        }

        //returns the combination loss type list for the fragment position
        public Dictionary<string, LossTypeWithDirection> getFragmentNumberSpecificLossType(int fragmentNumber)
        {
            List<LossType> currentPositionLossTypeList = new List<LossType>();
            // Key n is the n-th residue from the left, and fragment 1 also takes key 0, the
            // leading terminus. On the right, key length-(n+1) is the n-th residue from the end,
            // and fragment 1 also takes length-1. For '_ACK_', fragment 1 reads keys 1 and 0 on
            // the left and 3 and 4 on the right; fragment 2 reads key 2 on both sides.
            if (modificationSpecificLossTypes.TryGetValue(fragmentNumber, out currentPositionLossTypeList))
            {
                enumerateLeftCombo(currentPositionLossTypeList);
            }
            if (fragmentNumber == 1)
            {
                //also check for N-term modification
                if (modificationSpecificLossTypes.TryGetValue(0, out currentPositionLossTypeList))
                {
                    enumerateLeftCombo(currentPositionLossTypeList);
                }
            }
            if (modificationSpecificLossTypes.TryGetValue(strippedSequenceLength - (fragmentNumber + 1), out currentPositionLossTypeList))
            {
                enumerateRightCombo(currentPositionLossTypeList);
            }
            if (fragmentNumber == 1)
            {
                //also check for C-term modification
                if (modificationSpecificLossTypes.TryGetValue(strippedSequenceLength - 1, out currentPositionLossTypeList))
                {
                    enumerateRightCombo(currentPositionLossTypeList);
                }
            }

            // Merges the two sides by formula string: left-only losses become FIRST_SIDE and
            // right-only losses SECOND_SIDE. A formula found on both sides becomes BOTH_SIDE by
            // changing the shared entry object.
            Dictionary<string, LossTypeWithDirection> allLossTypes = new Dictionary<string, LossTypeWithDirection>();
            List<LossType> leftLossTypeList = new List<LossType>(leftSidePreviousDict.Values);
            List<LossType> rightLossTypeList = new List<LossType>(rightSidePreviousDict.Values);

            foreach (LossType lossType in leftLossTypeList)
            {
                allLossTypes[lossType.LossChemicalFormulaString] = new LossTypeWithDirection(lossType, TransferObjects.FragmentDirection.FIRST_SIDE);
            }
            LossTypeWithDirection alreadyAddedLossType;
            foreach (LossType lossType in rightLossTypeList)
            {
                if (allLossTypes.TryGetValue(lossType.LossChemicalFormulaString, out alreadyAddedLossType))
                {
                    alreadyAddedLossType.direction = TransferObjects.FragmentDirection.BOTH_SIDE;
                }
                else
                {
                    allLossTypes[lossType.LossChemicalFormulaString] = new LossTypeWithDirection(lossType, TransferObjects.FragmentDirection.SECOND_SIDE);
                }
            }

            return allLossTypes;
        }

        /// <summary>
        /// For each loss a at the new position, first combines a with every loss already stored,
        /// using a snapshot so the dictionary can change inside the loop, then stores a itself.
        /// With {x} stored and new [a, b], the result is {x, ax, a, bx, bax, ba, b}, all keyed by
        /// formula string, so equal formulas collapse.
        /// </summary>
        private void enumerateLeftCombo(List<LossType> currentPositionLossTypeList)
        {
            foreach (LossType plt in currentPositionLossTypeList)
            {
                //generate and store a*b combination
                foreach (LossType lt in new List<LossType>(leftSidePreviousDict.Values))
                {
                    //a*b combination
                    List<LossType> newLossTypeFactorList = new List<LossType>();
                    newLossTypeFactorList.Add(plt);
                    newLossTypeFactorList.Add(lt);
                    LossType newLossType = CommonFragmentLossTypesFactory.getInstance().getNewLossType(newLossTypeFactorList);
                    leftSidePreviousDict[newLossType.LossChemicalFormulaString] = newLossType;
                }
                //add a
                leftSidePreviousDict[plt.LossChemicalFormulaString] = plt;
            }
        }

        /// <summary>
        /// Same enumeration as enumerateLeftCombo, but for the right-side dictionary.
        /// </summary>
        private void enumerateRightCombo(List<LossType> currentPositionLossTypeList)
        {
            foreach (LossType plt in currentPositionLossTypeList)
            {
                //generate and store a*b combination
                foreach (LossType lt in new List<LossType>(rightSidePreviousDict.Values))
                {
                    //a*b combination
                    List<LossType> newLossTypeFactorList = new List<LossType>();
                    newLossTypeFactorList.Add(plt);
                    newLossTypeFactorList.Add(lt);
                    LossType newLossType = CommonFragmentLossTypesFactory.getInstance().getNewLossType(newLossTypeFactorList);
                    rightSidePreviousDict[newLossType.LossChemicalFormulaString] = newLossType;
                }
                //add a
                rightSidePreviousDict[plt.LossChemicalFormulaString] = plt;
            }
        }
    }

    /// <summary>
    /// Pairs a loss type with the fragment side it applies to; direction is settable so the merge
    /// above can widen it to BOTH_SIDE.
    /// </summary>
    public class LossTypeWithDirection
    {
        public LossTypeWithDirection(LossType lType, TransferObjects.FragmentDirection direction)
        {
            this.lType = lType;
            this.direction = direction;
        }

        public LossType lType { get; set; }
        public TransferObjects.FragmentDirection direction { get; set; }

        public override string ToString()
        {
            return lType.Label + " (direction: " + direction + ")";
        }
    }
}
