/*
 * Draws data sets as ZedGraph curves in a WinForms panel and lets the user pick an x-range, click
 * points, switch to log scale and export the data. chartData and graphElements hold the state, and
 * refreshChart clears the pane and rebuilds every curve and object from them whenever data,
 * labels, log scale or the selection change. processDataSet turns each visible set into a line, a
 * single-point bar or hi/low error bars. The shared `selection` set stores a five-point rectangle.
 * Dragging on selectionPanel gives pixel rectangles that selectionPanel_SelectionChanged converts
 * to scale units, stores through setSelection and reports through SelectionChanged. Mouse handlers
 * use TryGetClosestPoint to find a point within CLICKINGDISTANCE pixels, then show a hand cursor
 * or raise DataPointClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;
using Telerik.WinControls;
using ChartLib.Lib.Enums;
using EnvironmentVariables;
using ChartLib.Coloring;
using GuiTemplates;
using CustomDataStructures;
using PelbeRex;

namespace ChartLib.Elements
{
  public class LineChartPanel : GenericTELVOTROChartPanel
  {
    /// <summary>
    /// Raised by GraphControl_MouseClick with the hit curve and the point's index in that curve,
    /// and only when allowDataPointClick is set and a left click lands within CLICKINGDISTANCE
    /// pixels of a point.
    /// </summary>
    public event EventHandler<Tuple<CurveItem, int>> DataPointClicked;

    public bool AllowDataPointClick
    {
      get { return allowDataPointClick; }
      set { allowDataPointClick = value; }
    }

    /// <summary>
    /// Pixel radius used for both hover and click hit testing. TryGetClosestPoint compares it with
    /// a screen distance, so it does not change with zoom or axis units.
    /// </summary>
    private static readonly float CLICKINGDISTANCE = 10;

    public ZedGraphControl getGraphControl()
    {
      return graphControl;
    }

    public ColorGenerator ColorGenerator
    {
      set
      {
        colorGenerator = value;
      }
    }
    public void setGraphControl(ZedGraphControl graphControl)
    {
      this.graphControl = graphControl;
    }
    /// <summary>
    /// Source of truth for the curves: refreshChart rebuilds the pane from this list on every call.
    /// The list order sets the order of auto colors and of the column pairs in exportChartData.
    /// </summary>
    protected List<DataSet> chartData = new List<DataSet>();

    /// <summary>
    /// Objects added through the addTextItem, addBoxItem and addLineItem overrides. refreshChart
    /// clears the pane's GraphObjList and adds these back, so they outlive redraws until
    /// ClearGraphObjectList or clear empties this list.
    /// </summary>
    protected List<GraphObj> graphElements = new List<GraphObj>();

    private List<ToolStripItem> customMenuItems = new List<ToolStripItem>();


    private bool allowDataPointClick;
    protected bool allowManualSelection;
    private SelectionPanel selectionPanel = new SelectionPanel();
    /// <summary>
    /// Selection rectangle as five points, with row 0 holding x and row 1 holding y: (x,ymin)
    /// (x,ymax) (x+w,ymax) (x+w,ymin) back to (x,ymin). It starts as zeros, so the width is 0 until
    /// setSelection runs.
    /// </summary>
    protected DataSet selection = new DataSet(new double[5], new double[5], "", true, true, TemplateColors.TELVOTRO_GREEN, DashStyle.Solid);

    protected ColorGenerator colorGenerator = new ColorGenerator();
    /// <summary>
    /// Alpha (0 to 255) of the area fill that processDataSet applies when a set has fillArea. 25 is
    /// roughly 10% opacity.
    /// </summary>
    protected int alphaChannel = 25;
    /// <summary>
    /// The Checked state of this item is the only storage behind ShowPointLabels, and
    /// useLogScaleItem does the same for UseLogScale.
    /// </summary>
    private MonitoredCheckBoxMenuItem showPointLabelsMenu = new MonitoredCheckBoxMenuItem("Show Point Labels", false);
    private MonitoredCheckBoxMenuItem useLogScaleItem = new MonitoredCheckBoxMenuItem("Use Log Scale", false);

    private ToolStripMenuItem saveChartData = new ToolStripMenuItem("Save Chart Data");
    public event ChartSelectionChangedEventHandler SelectionChanged;

    protected virtual void OnSelectionChanged(ChartSelectionChangedEventArgs e)
    {
      SelectionChanged?.Invoke(this, e);
    }

    OneDataPointBehavior oneDataPointBehavior;

    bool _useAreaAndLineClipping;
    public static bool DEFAULTAREAANDLINECLIPPNIG = false;

    public LineChartPanel(OneDataPointBehavior onedataPointBehavior = ChartLib.Lib.Enums.OneDataPointBehavior.ShowPoint, string chartKeyName = null) : base(chartKeyName)
    {
      oneDataPointBehavior = onedataPointBehavior;
      setFontSize(12);
      _useAreaAndLineClipping = DEFAULTAREAANDLINECLIPPNIG;
    }

    public bool UseAreaAndLineClipping
    {
      get
      {
        return _useAreaAndLineClipping;
      }
      set
      {
        _useAreaAndLineClipping = value;
      }
    }

    public void setAlphaChannel(int n)
    {
      alphaChannel = n;
    }

    public void setCustomMenuStripItems(IEnumerable<ToolStripItem> items)
    {
      customMenuItems.Clear();
      if (items != null)
        customMenuItems.AddRange(items);

      // Runs after the list is replaced, so the crawl sees the new custom items.
      crawlForMonitoredCheckBoxItems();
    }

    public List<ToolStripItem> getCustomMenuStripItems()
    {
      return customMenuItems;
    }

    protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems()
    {
      List<ToolStripItem> items = new List<ToolStripItem>();

      // Removing the handler before adding it keeps one subscription however many times the menu
      // is rebuilt. Without this, each rebuild would add another toggle and a click would flip the
      // state more than once.
      showPointLabelsMenu.Click -= showPointLabelsMenu_Click;
      showPointLabelsMenu.Click += showPointLabelsMenu_Click;

      saveChartData.Click -= saveChartData_Click;
      saveChartData.Click += saveChartData_Click;

      useLogScaleItem.Click -= useLogScaleItem_Click;
      useLogScaleItem.Click += useLogScaleItem_Click;

      items.Add(showPointLabelsMenu);
      if (AllowLogScale)
        items.Add(useLogScaleItem);
      items.Add(saveChartData);

      //get custom menu items
      if (customMenuItems != null && customMenuItems.Count > 0)
      {
        items.Add(new ToolStripSeparator());
        items.AddRange(customMenuItems);
      }

      // The point-label item is enabled only when at least one data set carries pointLabels.
      bool hasLabels = false;
      foreach(DataSet set in chartData)
      {
        if (set.pointLabels != null)
        {
          hasLabels = true;
          break;
        }
      }

      showPointLabelsMenu.Enabled = hasLabels;

      return items;
    }

    /// <summary>
    /// Order matters. The check mark flips first because setYLabel reads UseLogScale to decide on
    /// the "Log10 (...)" wrapper. refreshChart then rebuilds the curves with log10 or raw y values,
    /// and resetAxis runs last.
    /// </summary>
    protected virtual void useLogScaleItem_Click(object sender, EventArgs e)
    {
      useLogScaleItem.Checked = !useLogScaleItem.Checked;
      setYLabel(yAxisLabel);
      refreshChart();
      resetAxis();

    }

    public bool AllowLogScale { get; set; }

    /// <summary>
    /// Passes the decorated title to the base and then stores the raw text in yAxisLabel, so later
    /// toggles rebuild from "Volts" to "Log10 (Volts)" and never nest the wrapper.
    /// </summary>
    public override void setYLabel(string ylabel)
    {
      string label = ylabel;

      if (UseLogScale)
        label = "Log10 (" + label + ")";

      base.setYLabel(label);
      yAxisLabel = ylabel;
    }

    public static void ToSticks(double[] x, double[] y, out double[] xOut, out double[] yOut)
    {
      // The output has 3 entries per input point. For example, 2 points give 6 entries: (x0,0)
      // (x0,y0) (x0,0) (x1,0) (x1,y1) (x1,0).
      int newSize = x.Length * 3;
      // Values pass through float, so precision beyond float is lost. If y is shorter than x the
      // loop throws, and extra y entries are ignored.
      xOut = new double[newSize];
      yOut = new double[newSize];
      int indx = 0;
      for (int i = 0, n = x.Length; i < n; i++)
      {
        xOut[indx] = (float)x[i];
        yOut[indx++] = 0;
        xOut[indx] = (float)x[i];
        yOut[indx++] = (float)y[i];
        xOut[indx] = (float)x[i];
        yOut[indx++] = 0;
      }
    }

    private void showPointLabelsMenu_Click(object sender, EventArgs e)
    {
      ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
      // The setter refreshes the chart, so labels appear or vanish at once.
      ShowPointLabels = ((ToolStripMenuItem)sender).Checked;
    }


    private void saveChartData_Click(object sender, EventArgs e)
    {
      SaveFileDialog dialog = SmartFileDialog.getSaveFileDialog("LineChartData");
      // Writes tab-separated text under an .xls name, so a spreadsheet can open it.
      dialog.Filter = "Tab separated xls File (*.xls)|*.xls";

      if (dialog.ShowDialog() == DialogResult.OK)
        exportChartData(dialog.FileName);

      dialog.Dispose();
    }

    public bool ShowPointLabels
    {
      get
      {
        return showPointLabelsMenu.Checked;
      }
      set
      {
        showPointLabelsMenu.Checked = value;
        refreshChart();
      }
    }

    /// <summary>
    /// Writes a header row plus one row per point index, with an x and a y column for each data
    /// set, including hidden ones. Rows come from the longest set, so with sets of 3 and 5 points
    /// there are 5 data rows and rows 3 and 4 leave the first set's cells null, which concatenate
    /// as empty. Values go through customXAxisScale or customYAxisScale when set, otherwise through
    /// ToString.
    /// </summary>
    public void exportChartData(string dest)
    {
      if (chartData != null)
      {
        string[] row = new string[chartData.Count * 2];
        List<string[]> results = new List<string[]>();
        for (int i = 0; i < chartData.Count; i++)
        {
          var set = chartData[i];

          // Header cells look like "(x)Time_[set A]". A set with a null label gets "(x)Time_"
          // only.
          row[i * 2] = "(x)" + ((ZedGraph.Label)graphPane.XAxis.Title).Text + "_" + (set.label != null ? ("[" + set.label + "]") : "");
          row[i * 2 + 1] = "(y)" + ((ZedGraph.Label)graphPane.YAxis.Title).Text + "_" + (set.label != null ? ("[" + set.label + "]") : "");
          for (int j = 0; j < set.dataPoints.GetLength(1); j++)
          {
            if (j >= results.Count)
              results.Add(new string[row.Length]);

            string[] rows = results[j];
            int index = i * 2;
            rows[index++] = customXAxisScale != null ? customXAxisScale.getScaleValue(set.dataPoints[0, j]) : set.dataPoints[0, j].ToString();
            rows[index] = customYAxisScale != null ? customYAxisScale.getScaleValue(set.dataPoints[1, j]) : set.dataPoints[1, j].ToString();
          }
        }
        StreamWriter writer = new StreamWriter(dest);
        // The header row is filled during the loop, so it is inserted at the front only after all
        // data rows exist.
        results.Insert(0, row);
        foreach (String[] cols in results)
        {
          string colstr = "", tab = "";
          // Joins the cells with tabs: no tab before the first cell, one before each cell after
          // it.
          for (int i = 0; i < cols.Length; i++)
          {
            colstr += tab + cols[i];
            tab = "\t";
          }
          writer.WriteLine(colstr);
          writer.Flush();
        }
        writer.Close();
      }
    }

    public override TextObj addTextItem(string text, double x, double y, CoordType coordType, Color c, float fontSize = 12, bool border = false, AlignH alignH = AlignH.Left, AlignV alignV = AlignV.Center)
    {
      // Recording the object in graphElements lets refreshChart restore it after it clears
      // GraphObjList.
      TextObj o = base.addTextItem(text, x, y, coordType, c, fontSize, border, alignH, alignV);
      graphElements.Add(o);
      return o;
    }


    public override BoxObj addBoxItem(double x, double y, double width, double height, CoordType coordType, Color lineColor, Color fillColor, DashStyle dashStyle)
    {
      BoxObj o = base.addBoxItem(x, y, width, height, coordType, lineColor, fillColor, dashStyle);
      graphElements.Add(o);
      return o;
    }


    public override LineObj addLineItem(double xFrom, double yFrom, double xTo, double yTo, CoordType coordType, Color c, DashStyle dashStyle, float width)
    {
      ZedGraph.LineObj lineItem = base.addLineItem(xFrom, yFrom, xTo, yTo, coordType, c, dashStyle, width);
      graphElements.Add(lineItem);
      return lineItem;
    }

    protected override void init()
    {
      // AllowLogScale must be set before the menu is built, or the log item is left out of
      // getDerivedPlotSpecificMenuItems.
      base.init();
      AllowLogScale = true;

      Resize -= LineChartPanel_Resize;
      Resize += LineChartPanel_Resize;

      // The overlay fills the whole panel but stays hidden until adjust shows it while the pointer
      // hovers over a selection edge.
      selectionPanel.Visible = false;
      selectionPanel.Dock = DockStyle.Fill;

      graphControl.MouseMove += new MouseEventHandler(LineChartPanel_MouseMove);
      graphControl.MouseClick += GraphControl_MouseClick;

      // Through the setter this triggers a refresh only when graphPane already exists.
      ShowSelection = false;

      Controls.Add(selectionPanel);
      // BringToFront puts the overlay above the graph control so it receives the mouse once it is
      // visible.
      selectionPanel.BringToFront();

      selectionPanel.SelectionChanged -= selectionPanel_SelectionChanged;
      selectionPanel.SelectionChanged += selectionPanel_SelectionChanged;
    }

    private void GraphControl_MouseClick(object sender, MouseEventArgs e)
    {
      CurveItem curve;
      int index;
      // Short-circuiting means the costly nearest-point search runs only for left clicks while
      // clicking is enabled.
      if (allowDataPointClick && e.Button == MouseButtons.Left && TryGetClosestPoint(e.Location, CLICKINGDISTANCE, out curve, out index))
      {
        OnDataPointClicked(curve, index);
      }
    }

    private void OnDataPointClicked(CurveItem item, int index)
    {
      DataPointClicked?.Invoke(this, new Tuple<CurveItem, int>(item, index));
    }

    public Color ChartBackColor
    {
      get { return graphPane.Fill.Color; }
      set { graphPane.Fill.Color = value; }
    }


    private void showLegendMenu_Click(object sender, EventArgs e)
    {
      ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
      showLegend(((ToolStripMenuItem)sender).Checked);
    }

    ~LineChartPanel()
    {
      SelectionChanged = null;
    }

    private void dispose()
    {
      // When called off the UI thread, the method re-invokes itself on the control's thread, so
      // Dispose always runs on that thread.
      if (graphControl.InvokeRequired)
      {
        graphControl.Invoke(new Action(dispose));
      }
      else
      {
        graphControl.Dispose();
      }
    }

    public int Count
    {
      get { return chartData.Count; }
    }

    public bool UseLogScale
    {
      // The setter only changes the check mark. It does not relabel or refresh, unlike
      // setLogScale.
      get { return useLogScaleItem.Checked; }
      set
      {
        useLogScaleItem.Checked = value;
      }
    }

    private void LineChartPanel_MouseMove(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.None)
      {//mouse button not pressed
        // && binds tighter than ||, so this reads (allowManualSelection && ShowSelection) ||
        // allowDataPointClick.
        if (allowManualSelection && ShowSelection || allowDataPointClick)
        {
          // Pixel positions of the selection's left edge at the y-axis minimum (bottom) and its
          // right edge at the y-axis maximum (top).
          PointF p = graphPane.GeneralTransform(selection.dataPoints[0, 0], graphPane.YAxis.Scale.Min, CoordType.AxisXYScale);
          PointF p2 = graphPane.GeneralTransform(selection.dataPoints[0, 2], graphPane.YAxis.Scale.Max, CoordType.AxisXYScale);
          bool foundHack = false;
          CurveItem curve = null;
          int index = 0;
          if (allowDataPointClick)
          {
            // A point under the pointer takes priority. It switches to the hand cursor and skips
            // the edge check, so the overlay does not open over a point.
            if (TryGetClosestPoint(e.Location, CLICKINGDISTANCE, out curve, out index))
            {
              foundHack = true;
              graphControl.Cursor = Cursors.Hand;
            }
          }
          if (!foundHack)
          {
            // A 7-pixel band on each side of either edge, for example 193 to 207 for an edge at
            // pixel 200.
            if ((e.X >= p.X - 7 && e.X <= p.X + 7) || (e.X >= p2.X - 7 && e.X <= p2.X + 7))
            {
              // Pixel y grows downward, so p.Y (axis minimum) is the lower bound and p2.Y the
              // upper one. The overlay is opened only if it is not already visible.
              if ((e.Y <= p.Y) && (e.Y >= p2.Y) && !selectionPanel.Visible)
              {
                adjust(selection.dataPoints[0, 0], selection.dataPoints[0, 2]);
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// Find out if the mouse was indeed nearby one of the points
    /// </summary>
    /// <param name="curve">The nearest curve</param>
    /// <param name="index">The index of the nearest point</param>
    /// <returns>True is we found a point that's closer than tolerance distance.</returns>
    private bool TryGetClosestPoint(PointF mousePosition, float tolerance, out CurveItem curve, out int index)
    {
      // FindNearestPoint always reports some nearest point when one exists. The code then maps
      // that point back to pixels and accepts it only if its straight-line distance to the mouse
      // is strictly below tolerance. For example, a point at (100,50) and the mouse at (106,58)
      // are 10 pixels apart, which fails a tolerance of 10.
      if (graphPane.FindNearestPoint(mousePosition, out curve, out index))
      {
        // Values are taken from the curve, so under log scale they are already log10 values and
        // match the axis.
        double origDataPointX = curve[index].X;
        double origDataPointY = curve[index].Y;
        var p = graphPane.GeneralTransform(origDataPointX, origDataPointY, CoordType.AxisXYScale);
        var d = PelbeRex.Stats.Stats.euclidianDistance(new float[] { p.X, p.Y }, new float[] { mousePosition.X, mousePosition.Y });

        if (d < tolerance)
        {
          //instead of returning whatever is closest return nothing if not close enough.
          return true;
        }
      }
      return false;
    }

    private void selectionPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      Rectangle selection = e.selection;
      double x, width;

      double y1 = 0;

      double abstist;
      // Only the x results are used. The left and right pixel edges are mapped to scale units and
      // the width is their difference. For example, pixels mapping to 2.0 and 5.5 give x 2.0,
      // width 3.5 and an event range of 2.0 to 5.5.
      graphPane.ReverseTransform(new PointF(selection.X, selection.Y), out x, out y1);
      graphPane.ReverseTransform(new PointF(selection.X + selection.Width, selection.Y), out width, out abstist);
      width = width - x;

      setSelection((float)x, (float)width);
      OnSelectionChanged(new ChartSelectionChangedEventArgs(x, x + width));

      // The refresh redraws the selection box with its new bounds.
      refreshChart();
    }

    public virtual void AllowManualSelection(bool enable)
    {
      allowManualSelection = enable;
    }

    public bool DoAllowManualSelection
    {
      get { return allowManualSelection; }
    }

    public void LineChartPanel_Resize(object sender, EventArgs e)
    {
      // Pixel corners of the plot area: p is the bottom-left at the axis minimums and p2 the
      // top-right at the maximums. They are passed as left, top-1, right and bottom-1, so the
      // overlay bounds follow the panel's size.
      PointF p = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, graphPane.Y2Axis.Scale.Min, CoordType.AxisXY2Scale);
      PointF p2 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, graphPane.Y2Axis.Scale.Max, CoordType.AxisXY2Scale);
      selectionPanel.setBoundries((int)p.X, (int)p2.Y - 1, (int)p2.X, (int)p.Y - 1);
    }

    public void setLogScale(bool useLogScale)
    {

      // Acts only when the requested state differs from the current one, and it goes through the
      // click handler so the label, the redraw and the axis reset happen together. Asking for the
      // current state does nothing.
      if (useLogScale && !useLogScaleItem.Checked)
      {
        useLogScaleItem_Click(null, null);
      }
      else if (!useLogScale && useLogScaleItem.Checked)
      {
        useLogScaleItem_Click(null, null);
      }
    }

    public bool isLegendVisible()
    {
      return graphPane.Legend.IsVisible;
    }

    public void addData(DataSet data)
    {
      // Each addData call rebuilds the whole chart, so adding many sets is cheaper through the
      // array overload.
      chartData.Add(data);
      refreshChart();
    }

    public void addData(DataSet[] data)
    {
      chartData.AddRange(data);
      refreshChart();
    }

    /// <summary>
    /// Labels go to the pane's GraphObjList and not to graphElements, so every refresh drops them
    /// and rebuilds them only while ShowPointLabels is on. The indx argument is not used.
    /// </summary>
    public void processDataPointLabels(int indx, Color color, string[] labels, CurveItem curve)
    {
      //axis labels
      if (labels != null && labels.Length > 0 && ShowPointLabels)
      {
        GraphPane g = getGraphPane();

        // The loop runs over the curve's points, so a labels array shorter than the curve throws.
        // refreshChart catches that after the curve has already been kept.
        for (int i = 0; i < curve.Points.Count; i++)
        {
          if (labels[i] != null)
          {

            PointPair point = curve.Points[i];
            // Each label sits 5% of the point's y above the point, for example 200 to 210. For
            // negative y the offset points downward, so -200 goes to -210.
            TextObj tempTextObj = new TextObj(labels[i], point.X, point.Y + (point.Y * .05), CoordType.AxisXYScale, AlignH.Left, AlignV.Center);
            tempTextObj.FontSpec.FontColor = color;
            tempTextObj.ZOrder = ZOrder.F_BehindGrid;
            tempTextObj.FontSpec.Border.IsVisible = false;
            tempTextObj.FontSpec.Fill.IsVisible = false;
            tempTextObj.FontSpec.Size = 12;
            tempTextObj.IsClippedToChartRect = true;

            g.GraphObjList.Add(tempTextObj);
          }
        }
      }
    }


    public void buildChart()
    {
      repaintMe();
    }

    protected virtual void refreshChart()
    {
      // Marshals onto the UI thread so background threads can add data.
      if (this.InvokeRequired)
      {
        this.Invoke(new Action(refreshChart));
      }
      else
      {
        // With no data the pane is left as it is. clear() empties the curve and object lists
        // itself.
        if (chartData.Count > 0)
        {
          // The panel is hidden while the pane is rebuilt and shown again at the end.
          Visible = false;

          //remove all existing plots
          graphPane.CurveList.Clear();
          graphPane.GraphObjList.Clear();

          //re-add user objects
          graphPane.GraphObjList.AddRange(graphElements);

          // The generator is asked for exactly as many colors as there are sets without a user
          // color, and they are used in order. For example, with three sets where only the middle
          // one has a user color, getColors(2) is called: the first set gets allColors[0] and the
          // third gets allColors[1].
          int autoColorCount = 0;
          foreach (DataSet d in chartData)
            autoColorCount += (d.userColor.HasValue ? 0 : 1);
          //get colors only for the data sets without a user color
          Color[] allColors = colorGenerator.getColors(autoColorCount, 255);
          int autoColorIndex = 0;


          // Pads the y range by 10% at both ends so extreme points do not touch the frame.
          graphPane.YAxis.Scale.MaxGrace = .1;
          graphPane.YAxis.Scale.MinGrace = .1;

          // i counts the sets that were processed without an exception.
          int i = 0;
          List<CurveItem> temp = new List<CurveItem>();
          foreach (DataSet d in chartData)
          {
            // The color is chosen before the try, so a set that fails still uses up its auto color
            // and the other sets keep theirs.
            Color c = d.userColor != null ? d.userColor.Value : allColors[autoColorIndex++];
            try
            {
              // A null result means the set is hidden, and such sets get no labels.
              CurveItem curve = processDataSet(d, c, d.dashStyle, d.symbolType, alphaChannel);
              if (curve != null)

              {
                temp.Add(curve);
                processDataPointLabels(i, c, d.pointLabels, curve);
              }
              i++;
            }
            catch (Exception)
            {
              //ok to ignore exceptions -- if the user has selected a set of channels that combined length != data !!!
            }
          }

          // Error bars from processDataSet were added to the pane directly through AddErrorBar, so
          // they come before these curves in CurveList.
          graphPane.CurveList.AddRange(temp);
          graphControl.IsEnableVPan = false;
          if (ShowSelection)
          {
            // The box's y values follow the current axis, and auto scaling is turned off so the
            // selection does not rescale the chart.
            selection.dataPoints[1, 0] = (float)graphPane.YAxis.Scale.Min;
            selection.dataPoints[1, 1] = (float)graphPane.YAxis.Scale.Max;
            selection.dataPoints[1, 2] = (float)graphPane.YAxis.Scale.Max;
            selection.dataPoints[1, 3] = (float)graphPane.YAxis.Scale.Min;
            selection.dataPoints[1, 4] = selection.dataPoints[1, 0];

            graphPane.YAxis.Scale.MaxAuto = false;
            graphPane.YAxis.Scale.MinAuto = false;
            // The box uses XScaleYChartFraction: x is in scale units and y runs from 0 to 1 over
            // the chart height, so a height of 1 covers the whole plot. The fill uses alpha 13 of
            // the border color.
            BoxObj box = new BoxObj(selection.dataPoints[0, 0], 0,
              selection.dataPoints[0, 2] - selection.dataPoints[0, 0], 1, TemplateColors.TELVOTRO_GREEN
                  , Color.FromArgb(13, TemplateColors.TELVOTRO_GREEN));
            box.Border.Style = DashStyle.Dash;
            box.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
            box.IsClippedToChartRect = true;
            box.ZOrder = ZOrder.B_BehindLegend;
            graphPane.GraphObjList.Add(box);
          }

          graphControl.AxisChange();
          this.Invalidate();
          this.Refresh();
          // The third setZoom argument is Math.Min(0, the current y minimum), so a minimum of 5 is
          // passed as 0 and -3 stays -3.
          setZoom(null, null, Math.Min(0, graphPane.YAxis.Scale.Min), null);
          Visible = true;
        }
      }
    }

    public bool ShowSelection
    {
      get { return selection != null && selection.visible; }
      set
      {
        if (selection != null)
        {
          selection.visible = value;
          if (graphPane != null)
          {
            refreshChart();
          }
        }
      }
    }


    protected virtual CurveItem processDataSet(DataSet d, Color lineColor, DashStyle lineStyle = DashStyle.Solid,
        SymbolType symbolType = SymbolType.None, int alpha = 25)
    {
      CurveItem curve = null;

      // Hidden sets return null, and refreshChart then adds no curve and no labels for them.
      if (d.visible)
      {
        double[] x = new double[d.dataPoints.GetLength(1)];
        double[] y = new double[d.dataPoints.GetLength(1)];


        //add the high low
        bool hilowSet = false;
        // Hi/low values are used only when there is one per data point. Any other count ignores
        // them.
        if (d.hiLowBaseValues.Count() == d.dataPoints.GetLength(1))
          hilowSet = true;


        if (UseLogScale)
        {
          for (int i = 0; i < d.dataPoints.GetLength(1); i++)
          {
            x[i] = d.dataPoints[0, i];
            // Math.Log10 gives -Infinity for 0 and NaN for negative values.
            y[i] = Math.Log10(d.dataPoints[1, i]);
          }
        }
        else
        {
          x = new double[d.dataPoints.GetLength(1)];
          y = new double[d.dataPoints.GetLength(1)];
          // The code copies bytes from a row-major array of 8-byte values, with the x row first
          // and the y row right after. For n = 4, bytes 0 to 31 become x and bytes 32 to 63 become
          // y.
          Buffer.BlockCopy(d.dataPoints, 0, x, 0, 8 * x.Length);
          Buffer.BlockCopy(d.dataPoints, 8 * y.Length, y, 0, 8 * y.Length);
        }

        PointPairList errorPoints = new PointPairList();
        if (hilowSet)
        {
          for (int i = 0; i < d.dataPoints.GetLength(1); i++)
          {
            // With log scale on, the hi/low offsets are applied to the raw values and the bar ends
            // are then converted to log10.
            double v1 = UseLogScale ? Math.Log10(d.dataPoints[1, i] + d.hiLowBaseValues[i]) : y[i] + d.hiLowBaseValues[i];
            double v2 = UseLogScale ? Math.Log10(d.dataPoints[1, i] - d.hiLowBaseValues[i]) : y[i] - d.hiLowBaseValues[i];
            errorPoints.Add(x[i], v1, v2);
          }
        }

        // Only ShowBar returns a curve here. Any other behavior returns null, so the single point
        // is drawn by the LineItem path below.
        if (x.Length == 1)
          curve = getOneDataPoinCurve(x, y, d.label, lineColor);

        if (curve == null)
        {
          // When the line is hidden the symbol is forced to Diamond, so the points stay visible.
          // The black line color is replaced by curve.Color further down.
          LineItem lineItem = new LineItem(d.label, x, y, Color.Black, d.lineVisible ? symbolType : SymbolType.Diamond); 
          lineItem.Line.IsAntiAlias = false;
          lineItem.Line.Style = lineStyle;//dashed
          lineItem.Line.IsVisible = d.lineVisible;
          lineItem.Line.Width = d.lineWidth;
          lineItem.Symbol.Size = d.symbolSize;
          lineItem.Symbol.Fill = new Fill(lineColor);
          lineItem.Symbol.IsAntiAlias = false;
          if (d.fillArea)
          {
            lineItem.Line.Fill = new Fill(Color.FromArgb(alpha, lineColor));
          }

          curve = lineItem;
        }

        //hi low lines
        if (hilowSet)
        {
          // AddErrorBar puts the bars into CurveList at once, with an empty legend label. The bars
          // end in 3-pixel horizontal dash caps.
          ErrorBarItem hilowcurve = graphPane.AddErrorBar("", errorPoints, lineColor);
          hilowcurve.Bar.PenWidth = .1f;
          hilowcurve.Bar.Symbol.IsVisible = false;
          hilowcurve.Bar.Symbol.Type = SymbolType.HDash;
          hilowcurve.Bar.Symbol.Border.Width = .1f;
          hilowcurve.Bar.Symbol.IsVisible = true;
          hilowcurve.Bar.Symbol.Size = 3;
        }

        curve.Color = lineColor;
      }
      return curve;
    }

    private CurveItem getOneDataPoinCurve(double[] xValues, double[] yValues, string label, Color lineColor)
    {
      if (oneDataPointBehavior == OneDataPointBehavior.ShowBar)
      {
        // This evaluates to 204, about 80% opacity.
        int alpha = Math.Max(Math.Min(204, 255), 0);
        lineColor = Color.FromArgb(alpha, lineColor);
        BarItem bar = new BarItem(label,xValues, yValues, lineColor);

        Fill fill = new Fill(lineColor);
        fill.SecondaryValueGradientColor = Color.Empty;
        bar.Bar.Fill = fill;

        return bar;
      }
      else if (oneDataPointBehavior == OneDataPointBehavior.ShowNothing)
      {
        return null;
      }
      return null;
    }

    /// <summary>
    /// Convert the input in x-axis scale units to pixel value
    /// </summary>
    public int getX(double x)
    {
      PointF p = graphPane.GeneralTransform(x, 0, CoordType.AxisXYScale);
      return (int)p.X;
    }
    /// <summary>
    /// Convert the input in y-axis scale units to pixel value
    /// </summary>
    public int getY(double y)
    {
      // Unlike getX, this maps through the Y2 axis. The (int) cast truncates toward zero.
      PointF p = graphPane.GeneralTransform(0, y, CoordType.AxisXY2Scale);
      return (int)p.Y;
    }


    public virtual void setSelection(float x, float width)
    {
      // AxisChange runs first so the y-axis min and max copied into the rectangle are current.
      graphControl.AxisChange();

      selection.dataPoints[0, 0] = x;
      selection.dataPoints[0, 1] = x;
      selection.dataPoints[0, 2] = x + width;
      selection.dataPoints[0, 3] = x + width;
      selection.dataPoints[0, 4] = selection.dataPoints[0, 0];
      selection.dataPoints[1, 0] = (float)graphPane.YAxis.Scale.Min;
      selection.dataPoints[1, 1] = (float)graphPane.YAxis.Scale.Max;
      selection.dataPoints[1, 2] = (float)graphPane.YAxis.Scale.Max;
      selection.dataPoints[1, 3] = (float)graphPane.YAxis.Scale.Min;
      selection.dataPoints[1, 4] = selection.dataPoints[1, 0];

      graphPane.YAxis.Scale.MaxAuto = false;
      // The code does not redraw here. selectionPanel_SelectionChanged refreshes after calling
      // this, and other callers must refresh themselves.
      graphPane.YAxis.Scale.MinAuto = false;

      // Recomputes the overlay bounds in the same way as LineChartPanel_Resize.
      PointF p = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, graphPane.Y2Axis.Scale.Min, CoordType.AxisXY2Scale);
      PointF p2 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, graphPane.Y2Axis.Scale.Max, CoordType.AxisXY2Scale);
      selectionPanel.setBoundries((int)p.X, (int)p2.Y - 1, (int)p2.X, (int)p.Y - 1);
    }

    public void getSelection(out float x, out float width)
    {
      x = (float)selection.dataPoints[0, 0];
      width = (float)selection.dataPoints[0, 2] - x;
    }

    private void adjust(double x1, double x2)
    {
      // For example, x1 = 2 and x2 = 5 mapping to pixels 150 and 300 give the rectangle (150, 0,
      // 150, 0), so only the x extent is preset in X_Axis mode.
      int temp = getX(x1);
      int temp2 = getX(x2);
      LineChartPanel_Resize(this, null);
      selectionPanel.setSelection(new Rectangle(temp, 0, temp2 - temp, 0), false, AdjustmentMode.X_Axis);
      selectionPanel.Visible = true;
    }

    public void addSelectionHandler(SelectionChangedEventHandler handler)
    {
      selectionPanel.SelectionChanged += handler;
    }

    public void clear()
    {
      chartData.Clear();
      // With chartData already empty, the refresh this triggers returns at once, so the curves and
      // objects are cleared directly below.
      ShowSelection = false;
      graphPane.CurveList.Clear();
      ClearGraphObjectList();
      repaintMe();
    }

    public void ClearGraphObjectList()
    {
      graphPane.GraphObjList.Clear();
      // Clearing graphElements as well keeps refreshChart from restoring the removed user objects.
      graphElements.Clear();
    }

    public void repaintMe()
    {
       refreshChart();
      this.Refresh();
    }
    public double getMinXValue()
    {
      // The code reads the first x of each set, so it assumes x ascends within a set. With no data
      // it returns double.MaxValue.
      double minXValue = double.MaxValue;
      foreach (DataSet d in chartData)
        minXValue = Math.Min(d.dataPoints[0, 0], minXValue);
      return minXValue;
    }

    public double getMaxXValue()
    {
      double maxXValue = double.MinValue;
      // The code reads the last x of each set. With no data it returns double.MinValue, and a set
      // with zero points throws.
      foreach (DataSet d in chartData)
        maxXValue = Math.Max(d.dataPoints[0, d.dataPoints.GetLength(1) - 1], maxXValue);
      return maxXValue;
    }

    public double getSelectionMaxY()
    {
      // The condition also sets allowManualSelection to whether a selection object exists.
      if (allowManualSelection = (selection != null))
      {
        double minVal = (double)selection.dataPoints[0, 0];
        double maxStoppingVal = (float)selection.dataPoints[0, 2];//search until we see a greater value or the end of the scale
        int i = -1;
        // The start index comes from the first set only and is reused for every set, so the sets
        // are assumed to share x positions. For example, with x values 0,1,2,3,4 and a selection
        // from 1.5 to 3, i is 2 and j covers 2 and 3. If no x reaches the left edge the method
        // returns 0, and if the first in-range x is already past the right edge it returns
        // double.MinValue.
        for (int ctr = 0; ctr < chartData[0].dataPoints.GetLength(1) && i < 0; ctr++)

          if (minVal <= chartData[0].dataPoints[0, ctr])
            i = ctr;
        if (i >= 0)
        {
          double res = double.MinValue;
          foreach (DataSet d in chartData)
            for (int j = i; j < d.dataPoints.GetLength(1) && d.dataPoints[0, j] <= maxStoppingVal; j++)
              res = Math.Max(d.dataPoints[1, j], res);
          return res;
        }
      }
      return 0;
    }

    public double getSelectionMinY()
    {
      // This mirrors getSelectionMaxY with Min. An empty scan returns double.MaxValue, and an
      // empty chartData throws at chartData[0].
      if (allowManualSelection = (selection != null))
      {
        double minVal = (double)selection.dataPoints[0, 0];
        double maxStoppingVal = (float)selection.dataPoints[0, 2];//search until we see a greater value or the end of the scale
        int i = -1;
        for (int ctr = 0; ctr < chartData[0].dataPoints.GetLength(1) && i < 0; ctr++)
          if (minVal <= chartData[0].dataPoints[0, ctr])
            i = ctr;
        if (i >= 0)
        {
          double res = double.MaxValue;
          foreach (DataSet d in chartData)
            for (int j = i; j < d.dataPoints.GetLength(1) && d.dataPoints[0, j] <= maxStoppingVal; j++)
              res = Math.Min(d.dataPoints[1, j], res);
          return res;
        }
      }
      return 0;
    }

    public double getMaxY()
    {
      return graphPane.YAxis.Scale.Max;
    }

    public double getMinY()
    {
      return graphPane.YAxis.Scale.Min;
    }


    public double getMaxX()
    {
      return graphPane.XAxis.Scale.Max;
    }

    public double getMinX()
    {
      return graphPane.XAxis.Scale.Min;
    }


    public void setXAxis(XAxis axis)
    {
      graphPane.XAxis.Scale.Min = axis.Scale.Min;
      graphPane.XAxis.Scale.Max = axis.Scale.Max;
      graphPane.XAxis.Scale.MinorStep = axis.Scale.MinorStep;
      graphPane.XAxis.Scale.MajorStep = axis.Scale.MajorStep;
      graphPane.XAxis.Scale.Mag = axis.Scale.Mag;
      graphPane.XAxis.Scale.BaseTic = axis.Scale.BaseTic;
      graphPane.XAxis.Scale.LabelGap = axis.Scale.LabelGap;
    }


    public void setYAxis(YAxis axis)
    {
      // Only the top corners of the selection are updated here. refreshChart runs before the new
      // scale values below are assigned.
      selection.dataPoints[1, 1] = (float)axis.Scale.Max;
      selection.dataPoints[1, 2] = (float)axis.Scale.Max;
      refreshChart();
      graphPane.YAxis.Scale.Min = axis.Scale.Min;
      graphPane.YAxis.Scale.Max = axis.Scale.Max;
      graphPane.YAxis.Scale.MinorStep = axis.Scale.MinorStep;
      graphPane.YAxis.Scale.MajorStep = axis.Scale.MajorStep;
      graphPane.YAxis.Scale.Mag = axis.Scale.Mag;
      graphPane.YAxis.Scale.BaseTic = axis.Scale.BaseTic;
      graphPane.YAxis.Scale.LabelGap = axis.Scale.LabelGap;
    }

    public override GraphPane getGraphPane()
    {
      return graphPane;
    }
  }
}
