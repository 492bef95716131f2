using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// A panel that draws its chart on a ZedGraph pane.
    /// </summary>
    public interface IChartPanel
    {
        GraphPane getGraphPane();
    }
}
