/*
 * Abstract Telerik RadPanel base for chart panels. Subclasses must supply their ZedGraph
 * GraphPane, and the axis-limit setters do nothing unless overridden.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ZedGraph;

namespace ChartLib.Elements
{
    public abstract class AChartPanel : RadPanel, IChartPanel
    {
        public abstract GraphPane getGraphPane();
        public virtual void setMaxX(double max)
        {
        }
        public virtual void setMaxY(double max)
        {
        }

        public virtual void setMinX(double min)
        {
        }

        public virtual void setMinY(double min)
        {
        }
    }
}
