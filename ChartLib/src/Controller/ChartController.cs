/*
 * Lazily created singleton that builds a LineChartFrame and runs a form as the application's
 * message loop.
 */
using ChartLib.Elements;
using System.Windows.Forms;

namespace ChartLib.Controller
{
    public class ChartController
    {
        private static ChartController instance;
        private ChartController() { }
        private static void Main(string[] args)
        {
            
        }
        public static ChartController getInstance()
        {
            if (instance == null)
            {
                instance = new ChartController();
            }
            return instance;
        }
        public LineChartFrame buildLineChartFrame()
        {
            // Visual styles take effect only for controls created afterwards, so they are enabled
            // before the frame is built.
            Application.EnableVisualStyles();
            LineChartFrame frame = new LineChartFrame();
            return frame;
        }
        public void show(Form f)
        {
            // Application.Run blocks until the form closes.
            Application.Run(f);
        }

    }
}
