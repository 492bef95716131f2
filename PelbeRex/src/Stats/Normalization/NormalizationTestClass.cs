/*
 * Console entry point that builds two parents with disjoint child keys and runs them through
 * RelativeQuantityCalculator with the median strategy. Parent supplies an integer key, and Child
 * adapts a string id and a settable quantity to the IGroup interface the calculator reads.
 */
using System;
using System.Collections.Generic;

namespace PelbeRex.Stats.Normalization
{
    class NormalizationTestClass
    {
        /// <summary>
        /// Testing the normalization test class over special cases that we have new parent but old children 
        /// and we can not normalize them because they don't have a common set.
        /// we set the parent normalized peak over 100% and recalculate the new parent using the old normalized 
        /// ones.
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            System.Console.WriteLine("Normalization Test");

            /// old protein msRun
            Parent ParentA = new Parent(1);
            
            Child A1 = new Child(ParentA);
            A1.ChildId = "y1";
            A1.ChildQuantity = 1000;

            Child A2 = new Child(ParentA);
            A2.ChildId = "y2";
            A2.ChildQuantity = 2000;

            Child A3 = new Child(ParentA);
            A3.ChildId = "y3";
            A3.ChildQuantity = 3000;

            Child A4 = new Child(ParentA);
            A4.ChildId = "y4";
            A4.ChildQuantity = 4000;

            Child A5 = new Child(ParentA);
            A5.ChildId = "y5";
            A5.ChildQuantity = 5000;

            Child A6 = new Child(ParentA);
            A6.ChildId = "y6";
            A6.ChildQuantity = 8000;

            /// new protein msRun
            Parent ParentB = new Parent(2);

            Child A10 = new Child(ParentB);
            A10.ChildId = "y10";
            A10.ChildQuantity = 100;

            Child A20 = new Child(ParentB);
            A20.ChildId = "y20";
            A20.ChildQuantity = 200;

            Child A30 = new Child(ParentB);
            A30.ChildId = "y30";
            A30.ChildQuantity = 300;

            Child A40 = new Child(ParentB);
            A40.ChildId = "y40";
            A40.ChildQuantity = 400;

            Child A50 = new Child(ParentB);
            A50.ChildId = "y50";
            A50.ChildQuantity = 500;

            Child A60 = new Child(ParentB);
            A60.ChildId = "y60";
            A60.ChildQuantity = 800;

            /// calculator parent
            Parent ParentC = new Parent(3);

            // ParentC's children get ids but keep quantity 0, and they are never added to the list
            // below.
            Child B1 = new Child(ParentC);
            B1.ChildId = "y1";

            Child B2 = new Child(ParentC);
            B2.ChildId = "y2";

            Child B3 = new Child(ParentC);
            B3.ChildId = "y3";

            Child B4 = new Child(ParentC);
            B4.ChildId = "y4";

            Child B5 = new Child(ParentC);
            B5.ChildId = "y5";

            Child B6 = new Child(ParentC);
            B6.ChildId = "y6";

            // A60 is left out, so parent 2 contributes five entries and parent 1 six.
            var list = new List<RelativeWithinGroup.IGroup<string, int>>() { A1, A2, A3, A4, A5, A6, A10, A20, A30, A40, A50 };
            RelativeWithinGroup.RelativeQuantityCalculator<string, int> r = new RelativeWithinGroup.RelativeQuantityCalculator<string, int>();

            // Parent 1 leaves 11 - 6 = 5 keys outside its group against 11 - 5 = 6 for parent 2,
            // so parent 1 becomes the template. No keys are shared, so parent 2 is scaled by the
            // group-sum ratio 23000 / 1500. That makes y50 about 7666.7, and the base quantity is
            // y6's 8000.
            r.setNormalizedBasePeak(list);
            // Each relative quantity is the normalized value over 8000 times 100, so y1 is 12.5
            // and y10 about 19.2. These then go through the median strategy and the final 0 to 100
            // rescaling, and the result is not printed.
            var result = r.getScaledRefinedRelativeQuantity(list, new RelativeWithinGroup.GroupMedianStrategy());
        }
    }

    public class Parent
    {
        private int parentId;

        public Parent(int id)
        {
            this.parentId = id;
        }

        public int getParentID()
        {
            return this.parentId;
        }

        public override string ToString()
        {
            return getParentID().ToString();
        }
    }

    public class Child : RelativeWithinGroup.IGroup<string, int>
    {
        public string ChildId { get; set; }

        public double ChildQuantity { get; set; }
        private Parent myParent;

        public Child(Parent p)
        {
            this.myParent = p;
        }

        public override string ToString()
        {
            return ChildId;
        }

        /// <summary>
        /// Ignores longKey, so the short and long keys are the same id.
        /// </summary>
        public string getEntityGroupingKey(bool longKey = true)
        {
            return ChildId;
        }

        public int getEntityParentGroupingKey(bool longKey = true)
        {
            // The parent key comes from the Parent given at construction; a null parent throws
            // here.
            return myParent.getParentID();
        }

        /// <summary>
        /// Returns the stored quantity whatever valueType and recalculate are.
        /// </summary>
        public double getEntityObservedQuantity(string valueType, bool recalculate)
        {
            return ChildQuantity;
        }

        public double getEntityPredictedQuantity(string valueType = null)
        {
            throw new NotImplementedException();
        }
    }
}
