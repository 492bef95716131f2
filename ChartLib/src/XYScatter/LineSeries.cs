namespace ChartLib.XYScatter
{
    /// <summary>
    /// The x and y values of one line, filled slot by slot. A slot never written keeps x 0 and
    /// y NaN, so it shows no point.
    /// </summary>
    public class LineSeries
    {
        public readonly double[] X;
        public readonly double[] Y;
        public string LineSeriesLabel { get; set; }

        public LineSeries(int size, string label = null)
        {
            X = new double[size];
            Y = new double[size];
            for (int i = 0; i < size; i++)
            {
                Y[i] = double.NaN;
            }
            LineSeriesLabel = label;
        }

        public void addXValueAt(double x, int index)
        {
            X[index] = x;
        }

        public void addYValueAt(double y, int index)
        {
            Y[index] = y;
        }
    }
}
