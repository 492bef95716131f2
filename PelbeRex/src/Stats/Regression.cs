/*
 * Provides a regression base class that stores training points, computes R² through the subclass's
 * predict, and serializes to a pipe-separated line that ParseRegression rebuilds.
 * PolinomialRegression fits factors by solving the least-squares normal equations, highest-degree
 * factor first; ExponentialRegression reuses two factors as k and d in k * e^(d * x). On parsing,
 * the type tag selects MovingAverageLocalRegression.Parse, ExponentialRegression or a plain
 * PolinomialRegression.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Linq;
using System.Text;
using EnvironmentVariables;
namespace PelbeRex.Stats {
    /// <summary>
    /// simply holds the result of the regression and does NOT alter the regressor in any possible way
    /// </summary>
    public abstract class ARegression
    {
        private double rSquared;
        protected double[] xValues;
        protected double[] yValues;
        /// <summary>
        /// Tags written first by Serialize; ParseRegression only tells LocalReg and ExpReg apart
        /// and treats every other tag, including TheilReg, LinReg and n.def., as a plain
        /// PolinomialRegression.
        /// </summary>
        private static String LOCALREGRESSIONID = "LocalReg";
        private static String THEILSENREGRESSIONID = "TheilReg";
        private static String LINEARREGRESSIONID = "LinReg";
        private static String POLINOMREGRESSIONID = "PolyReg"; //note, linear is just another poly!
        private static String EXPONENTIALREGRESSIONID = "ExpReg";
        public ARegression()
        {
        }

        /// <summary>
        /// Stores the arrays by reference, so later changes such as fudgeWithRandomness reach the
        /// caller's arrays.
        /// </summary>
        public ARegression(double[] xValues, double[] yValues) {
            this.xValues = xValues;
            this.yValues = yValues;
        }

        /// <summary>
        /// predict must already work when this runs. E.g. y = {1, 3} with predictions {2, 2} gives
        /// ssRes = 2, ssTot = 2, R² = 0; constant y makes ssTot 0, giving -Infinity or NaN.
        /// </summary>
        public void calcRSquared(double[] xValues, double[] yValues)
        {//r^2 = 1 - sum_i(yi - f(xi))^2/sum_i(yi - avg(yi))^2
            double ssRes = 0.0;
            double ssTot = 0.0;
            double yAvg = 0.0;
            for (int i = 0; i < yValues.Length; i++) {
                yAvg = yAvg + yValues[i];
            }
            yAvg = yAvg / (double)yValues.Length;

            for (int i = 0; i < yValues.Length; i++) {
                ssTot = ssTot + Math.Pow(yValues[i] - yAvg, 2);
                ssRes = ssRes + Math.Pow(yValues[i] - predict(xValues[i]), 2);
            }
            rSquared = 1.0 - ssRes / ssTot;
        }
        public abstract double predict(double x);

        protected abstract string serializeRegressionParameter();

        /// <summary>
        /// not all regression are revertable!
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        /// <exception cref="ArithmeticException"></exception>
        public virtual double revert(double y) {
            throw new ArithmeticException(this.GetType().Name + " is not revertable!");
        }

        /// <summary>
        /// gets the r²
        /// </summary>
        /// <returns></returns>
        public double getRSquared() {
            return rSquared;
        }

        /// <summary>
        /// Always true here; PolinomialRegression.isValid() is a separate method this property does
        /// not call.
        /// </summary>
        public virtual Boolean IsValid {
            get {
                return true;
            }
        }

        /// <summary>
        /// Afterwards Serialize writes False for training data and fudgeWithRandomness throws on
        /// the null array.
        /// </summary>
        public virtual void clearStoredDataPoints() {
            xValues = null;
            yValues = null;
        }
        /// <summary>
        /// Random.Next(-1, 1) excludes its upper bound, so each y stays or drops by 1, reproducibly
        /// for a seed; factors and R² are not recomputed.
        /// </summary>
        public void fudgeWithRandomness(int seed) {
            Random r = new Random(seed);
            for (int i = 0; i < yValues.Length; i++) {
                yValues[i] = yValues[i] + r.Next(-1, 1);
            }
        }


        /// <summary>
        /// Save as line of text
        /// </summary>
        /// <param name="withTrainingData">if set to <c>true</c> [with training data].</param>
        /// <param name="precission">The precission.<c>Null or Negative</c> for no rounding. <c>> -1</c> rounding to x decimal points</param>
        /// <returns></returns>
        public String Serialize(Boolean withTrainingData=true, int? precission=null) {
            StringBuilder sb = new StringBuilder();
            String identifier = RegIdentifier(this);
            // Pairs are written only when both arrays exist, are non-empty and match in length.
            // E.g. a PolinomialRegression with x = {1, 2}, y = {3, 5} and factors {2, 1} gives
            // PolyReg|True|2|1|3|2|5|[2|2|1].
            withTrainingData = withTrainingData && xValues != null && xValues.Length > 0 && yValues != null && yValues.Length == xValues.Length;
            sb.Append(identifier + "|");
            sb.Append(withTrainingData.ToString());
            if (withTrainingData) {
                sb.Append("|" + xValues.Length);
                for (int i = 0; i < xValues.Length; i++) {
                    sb.Append("|" + ValueToString(xValues[i], precission));
                    sb.Append("|" + ValueToString(yValues[i], precission));
                }
            }
            sb.Append("|["+serializeRegressionParameter()+"]");

            return sb.ToString();
        }

        private static string ValueToString(double v, int? precission) {
            if (precission.HasValue && precission.Value >= 0) {
                // Math.Round defaults to round-half-to-even, so 0.125 at precision 2 becomes 0.12;
                // both branches format with the current culture.
                return Math.Round(v, precission.Value).ToString();
            }
            return v.ToString();
        }

        private static String RegIdentifier(ARegression reg) {
            // Subclasses must be checked before their base types.
            if (reg is MovingAverageLocalRegression) {
                return LOCALREGRESSIONID;
            }
            if (reg is TheilSenRegression) {
                return THEILSENREGRESSIONID;
            }
            if (reg is LinearRegression) {
                return LINEARREGRESSIONID;
            }
            if (reg is ExponentialRegression) {
                return EXPONENTIALREGRESSIONID;
            }
            if (reg is PolinomialRegression) {
                return POLINOMREGRESSIONID;
            }
            return "n.def.";
        }

        public double[] getXValues() {
            return xValues;
        }

        public double[] getYValues() {
            return yValues;
        }

        /// <summary>
        /// Parses a single regression
        /// </summary>
        /// <param name="serializedString"></param>
        /// <returns></returns>
        public static ARegression ParseRegression(String serializedString) {
            ARegression reg=null;
            // Null or empty input returns null.
            if (!String.IsNullOrEmpty(serializedString)) {
                String[] split = serializedString.Split('|');
                int pos = 0;
                // Fields are read in Serialize's order: tag, training flag, pair count, then
                // alternating x and y; the bracketed part is sliced separately from the first [ to
                // the last ] because its factor list also contains |.
                String typeIdentifier = split[pos++];
                double[] xValues=null;
                double[] yValues=null;
                Boolean withTDP=Boolean.Parse(split[pos++]);
                if (withTDP) {
                    int count = int.Parse(split[pos++]); //TDP count
                    xValues = new double[count];
                    yValues = new double[count];
                    for(int i=0;i<count;i++){
                        xValues[i]= Util.SafeParse(split[pos++]);
                        yValues[i]=Util.SafeParse(split[pos++]);
                    }
                }
                int beginIdxBracket=serializedString.IndexOf('[');
                int endIdxBracket = serializedString.LastIndexOf(']');
                String subSerialization = serializedString.Substring(beginIdxBracket+1, endIdxBracket-beginIdxBracket-1);
                if (typeIdentifier.Equals(LOCALREGRESSIONID)) {
                    reg = MovingAverageLocalRegression.Parse(subSerialization);
                } else if (typeIdentifier.Equals(EXPONENTIALREGRESSIONID)) {
                    // Exponential factors were written in PolinomialRegression's parameter format,
                    // so they are parsed that way and passed to the two-argument constructor.
                    double[] factors = PolinomialRegression.ParseRegression(subSerialization).getFactors();
                    reg = new ExponentialRegression(factors[0], factors[1]);
                } else {
                    reg = PolinomialRegression.ParseRegression(subSerialization);
                }
                // Training data is reattached but R² is not recomputed, so getRSquared stays at
                // its default for parsed polynomial and exponential regressions.
                reg.xValues = xValues;
                reg.yValues = yValues;

            }
            return reg;
        }
    }


    [Serializable]
    public class PolinomialRegression : ARegression {
        protected double[] factors;
        protected int degree = 1;
        /// <summary>
        /// Separate from ARegression's private rSquared, which calcRSquared sets and getRSquared
        /// returns.
        /// </summary>
        protected double rSquared;
        public PolinomialRegression() {
        }
        public PolinomialRegression(double[] factors) {
            this.factors = factors;
            this.degree = factors.Length - 1;
        }
        /// <summary>
        /// calculates the polynomial regression.
        /// MUST BE REFINED FOR ERROR CATCHING
        /// MUST BE REFINED REGARDING SPEED
        /// </summary>
        /// <param name="xValues">the x values</param>
        /// <param name="yValues">the y values</param>
        /// <param name="degree">the polynomial degree</param>
        /// <returns>returns row wise the factors. first at index 0 = highest degree at index k (k = degree)</returns>
        public PolinomialRegression(double[] xValues, double[] yValues, int degree) : base(xValues,yValues) {
            this.degree = degree;
            this.factors = new double[degree + 1];
            // Factors must be fitted before calcRSquared, which calls predict on them.
            parse(xValues, yValues);
            this.calcRSquared(xValues, yValues);
        }
        protected virtual void parse(double[] xValues, double[] yValues) {
            // Row degree - i holds x^i, so row 0 is x^degree and the last row is all ones, which
            // puts the highest-degree factor at index 0.
            double[,] matX = new double[this.degree + 1, xValues.Length];

            double[,] matY = new double[1, xValues.Length];
            for (int i = 0; i <= degree; i++) {
                for (int j = 0; j < xValues.Length; j++) {
                    matX[degree - i, j] = Math.Pow(xValues[j], i);
                    matY[0, j] = yValues[j];
                }
            }
            Matrix<double> X = DenseMatrix.OfArray(matX);
            Matrix<double> XT = X.Transpose();
            Matrix<double> Y = DenseMatrix.OfArray(matY).Transpose();
            // Solves the normal equations (X * XT)^-1 * X * y; X * XT is invertible only with at
            // least degree + 1 distinct x values. E.g. x = {0, 1, 2}, y = {1, 3, 5}, degree 1
            // gives factors {2, 1}, y = 2x + 1.
            Matrix<double> product = (X.Multiply(XT));
            product = product.Inverse();

            Matrix<double> M = (product.Multiply(X));
            Matrix<double> res = M.Multiply(Y);
            for (int i = 0; i <= degree; i++) {
                factors[i] = res[i, 0];
            }
        }
        /// <summary>
        /// Predict a value for given x.
        /// </summary>
        /// <param name="x"></param>
        /// <returns>predicted value for x</returns>
        public override double predict(double x) {
            double tmp = 0.0;
            double xT = 1.0;
            // Walks from the constant term upward with a running power of x; factors {2, 1} at x =
            // 3 give 1 + 2 * 3 = 7.
            for (int i = factors.Length - 1; i >= 0; i--) {
                tmp = tmp + factors[i] * xT;
                xT = xT * x;
            }
            return tmp;
        }
        /// <summary>
        /// returns the x value for the y
        /// only implemented for linear regression
        /// </summary>
        /// <param name="y">the y value</param>
        /// <returns>the calculated x value</returns>
        public override double revert(double y) {
            // Only a straight line is inverted: factors {2, 1} and y = 7 give x = 3; other lengths
            // throw ArithmeticException through the base.
            if (factors.Length == 2) {
                double x = (y - factors[1]) / factors[0];
                return x;
            }
            return base.revert(y);
        }

        public override string ToString() {
            string s = "y = ";
            string pm = "";
            // E.g. factors {2, 1} print as y = 2.00 * x + 1.00, using the 0.00 format and the
            // current culture.
            for (int i = 0; i <= degree; i++) {
                int x = degree - i;
                pm = i == 0 ? "" : (factors[i] > 0.0 ? " + " : " - ");
                s = s + pm+String.Format("{0:0.00}", factors[i]) + (x == 1 ? " * x" : (x == 0 ? "" : " * x^" + x));
            }
            return s;
        }

        public Boolean isDefault() {
            // True only for the identity line y = x.
            return factors.Length == 2 && (factors[0] ==1.0 && factors[1]==0.0);
        }

        public double[] getFactors() {
            return factors;
        }

        public virtual void setFactors(double[] factors) {
            this.factors = factors;
            if (factors != null) {
                // Keeps degree in step with the factor count; null gives degree 0.
                this.degree = factors.Length - 1;
            } else {
                this.degree = 0;
            }
        }

        public Boolean isValid() {
            if (factors != null && factors.Length > 0) {
                Boolean valid=true;
                // Stops at the first NaN or infinite factor; null or empty factors count as
                // invalid.
                for(int i=0;i<factors.Length && valid!=false;i++){
                    valid = !Double.IsNaN(factors[i]) && !Double.IsInfinity(factors[i]);
                }
                return valid;
            }
            return false;
        }

        protected override string serializeRegressionParameter() {
            // Writes the factor count, then each factor, pipe-separated; ParseRegression below
            // skips the count and sizes the array from the token count.
            String res = factors.Length.ToString();
            for (int i = 0; i < factors.Length; i++) {
                res = res + "|" + factors[i].ToString();
            }
            return res;
        }

        public static PolinomialRegression ParseRegression(String s) {
            String[] split = s.Split('|');
            // E.g. 2|2|1 gives factors {2, 1}, a degree-1 polynomial.
            double[] factors = new double[split.Length - 1];
            for (int i = 1; i < split.Length; i++) {
                factors[i - 1] = Util.SafeParse(split[i]);
            }
            return new PolinomialRegression(factors);
        }
    }



    /// <summary>
    /// Reuses two factors as y = factors[0] * e^(factors[1] * x). revert inverts the exponential.
    /// </summary>
    public class ExponentialRegression : PolinomialRegression {
        /// <summary>
        /// Leaves factors null until setFactors is called.
        /// </summary>
        public ExponentialRegression() {
        }

        public ExponentialRegression(double k, double d)
            : base(new double[] { k, d }) {
                this.degree = 1;
        }

        public override double predict(double x) {
            // E.g. k = 2, d = 0.5, x = 2 gives 2e, about 5.44.
            double y = factors[0] * Math.Exp(factors[1] * x);
            return y;
        }

        public override double revert(double y) {
            // Needs y / k > 0 and d not 0; y = 2e with k = 2, d = 0.5 gives ln(e) / 0.5 = 2.
            double x = Math.Log(y / factors[0]) / factors[1];
            return x;
        }

        public override string ToString() {

            // Three decimals, e.g. 2.000 * e^(0.500 * x).
            return String.Format("{0:0.000}", factors[0]) + " * e^(" + String.Format("{0:0.000}", factors[1]) + " * x)";
        }
    }
}
