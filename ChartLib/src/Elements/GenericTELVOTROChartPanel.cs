using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates;
using ZedGraph;
using Font = System.Drawing.Font;

namespace ChartLib.Elements
{
    /// <summary>
    /// Represents a Basic Plotting/Chart Panel.
    /// This panel derives from several existing classes to implement as Fully Generic Plot.
    /// Using this class as a plotting panel we will be able to re-use any code that
    /// exists in this panel.  Since it is a fully concrete implementation of several
    /// base classes it is compatible with other plot elements. Polymorphic models allow 
    /// it to be exchanged for other chart/plot objects without the need for redesign.
    /// It is designed to contain a list of series collections that are either
    /// points or lines - each with some sort of visual indication (color, style, width, etc..)
    /// <para>
    /// Creation date: 02/01/2018
    /// </para>
    /// </summary>
    public class GenericTELVOTROChartPanel : AChartPanel, IStoreableChart
    {

        /// <summary>
        /// Container for storing zoom values on each axis.  
        /// Used to have a consistent zoom format when resetting
        /// the axes. Since ZedGraph updates axes on certain events,
        /// such as changing the data set, and updating the axis range
        /// we may need to re-establish the default zoom level.
        /// <para>
        ///    Creation date: 02/01/2018
        /// </para>
        /// </summary>
        public class ZoomSetting
        {
            public readonly double? MinX;
            public readonly double? MaxX;
            public readonly double? MinY;
            public readonly double? MaxY;
            /// <summary>
            /// Creates a new ZoomSetting instance.  The Zoom levels
            /// are represented as doubles, with null allowed indicating that
            /// the particular axis isn't applicable.
            /// </summary>
            /// <param name="xMin">Lower limit for X Axis</param>
            /// <param name="xMax">Max limit for X Axis</param>
            /// <param name="yMin">Lower limit for Y Axis</param>
            /// <param name="yMax">Max limit for Y Axis</param>
            public ZoomSetting(double? xMin, double? xMax, double? yMin, double? yMax)
            {
                MinX = xMin;
                MaxX = xMax;
                MinY = yMin;
                MaxY = yMax;
            }

            /// <summary>
            /// Equals method evaluates to true if each Zoom setting on each axis is the same.
            /// </summary>
            /// <param name="obj">The object being compared to</param>
            /// <returns>True if the settings are equal</returns>
            public override bool Equals(object obj)
            {


                // Equal only to another ZoomSetting whose four limits all match; two nulls on the
                // same axis count as equal.
                if (obj is ZoomSetting)
                {
                    ZoomSetting z = (ZoomSetting)obj;
                    // No GetHashCode override accompanies this, so ZoomSetting should not be used
                    // as a dictionary key.
                    if ((z.MinX == MinX) && (z.MaxX == MaxX) && (z.MinY == MinY) && (z.MaxY == MaxY))
                    { return true; }
                }

                return false;
            }
        }

        // The ZedGraph control that is currently attached to this panel
        private ZedGraphControl _graphControl;
        // The cached graph pane which survives rebuilding the graph control
        protected GraphPane graphPane;
        // Custom label formatting for the Y axis
        protected ICustomAxisScale customYAxisScale;
        // Custom label formatting for the X axis
        protected ICustomAxisScale customXAxisScale;
        // The zoom level applied when the axes are reset
        private ZoomSetting defaultZoom;
        // The optional custom legend for this chart
        private CustomZedGraphLegend customLegendPanel;
        // The y axis label
        protected string yAxisLabel;
        // The x axis label
        protected string xAxisLabel;
        // The key which identifies the persisted settings of this chart
        private readonly string CHARTKEY;

        /// <summary>
        /// Raised when the scaling of the chart axes changes
        /// </summary>
        public event AxisChangedEventHandler AxisChanged;

        /// <summary>
        /// Raised before an image export so that listeners may adapt the export file name
        /// </summary>
        public event RequestImageExportHandler RequestImageExportFileName;

        // Menu item toggling the legend
        protected MonitoredCheckBoxMenuItem showLegendMenu = new MonitoredCheckBoxMenuItem("Show Legend", false);
        // Menu item toggling the point value tooltips
        protected MonitoredCheckBoxMenuItem showPointValuesItem = new MonitoredCheckBoxMenuItem("Show Point Values", false);
        // Additional items that always appear in the context menu
        private List<ToolStripItem> customToolStripItemsBase = new List<ToolStripItem>();
        private List<GraphObj> graphObjectsCache = new List<GraphObj>();
        private List<CurveItem> lineObjectsCache = new List<CurveItem>();
        // Control level settings carried from a flushed control to its rebuilt replacement
        private double cachedZoomStepFraction;
        private Font cachedControlFont;


        /// <summary>
        /// Creates a generic plotter.
        /// </summary>
        public GenericTELVOTROChartPanel()
        {
            init();
        }

        /// <summary>
        /// GraphControl may be detached from the Chart to Fix Bugs in the DotNet Framework
        /// The graph pane is always cached to allow easy transfer of graph information
        /// </summary>
        protected ZedGraphControl graphControl
        {
            get
            {
                // With no control but a cached pane, rebuilding reuses the pane so series, objects
                // and axis settings carry over to the new control.
                if(_graphControl==null && graphPane!=null)
                {
                    RebuildFromCache();
                }
                else if (_graphControl == null)
                {
                    // First access with no cached pane creates a fresh control; init then takes
                    // its pane as the cached one.
                    _graphControl = new ZedGraphControl();
                    _graphControl.Dock = DockStyle.Fill;

                }
                return _graphControl;
            }
            set
            {
                _graphControl = value;
            }
        }

        /// <summary>
        /// Invokes Disposal logic to clean up ZedGraph
        /// </summary>
        public void Dispose()
        {
            FlushForRebuild();
            showLegendMenu.Dispose(); showPointValuesItem.Dispose();
            ((Component)this).Dispose();
        }

        // Through composition, extend the base class to include the GraphControl
        /// <summary>
        /// Creates a chart panel that can be identified with a key.  This key is used to allow users to load
        /// chart settings.
        /// </summary>
        /// <param name="chartKeyName">The chart name</param>
        public GenericTELVOTROChartPanel(string chartKeyName)
        {
            CHARTKEY = chartKeyName;
            init();
            // Subscribed before loading so that the loaded legend state is pushed into the pane.
            showLegendMenu.StatusLoaded += new EventHandler<bool>(ShowLegendMenu_StatusLoaded);
            //Make sure we load chart settings from last time we apply an updated setting
            ChartSettingsManager.getInstance().loadChartSettings(this);         

        }

        /// <summary>
        /// Free up memory/Cache the Graph Pane before resetting controls due to
        /// 64bit Windows Forms BUG
        /// </summary>
        public void FlushForRebuild()
        {
            if (_graphControl!= null)
            {
                // First we remove the control from our form
                Controls.Remove(_graphControl);                
                // Remove All Event Handlers
                showPointValuesItem.Click -= this.showPointValuesItem_Click;
                // graphPane is assumed non-null here; it is set by init whenever a control exists.
                graphPane.AxisChangeEvent -= this.graphPane_AxisChangeEvent;
                _graphControl.ContextMenuBuilder -= this.graphControl_ContextMenuBuilder;
                _graphControl.PointValueEvent -= this.graphControl_PointValueEvent;
                _graphControl.MouseMove -= this.graphControl_MouseMove;
                _graphControl.MouseLeave -= this.graphControl_MouseLeave;
                cachedZoomStepFraction = _graphControl.ZoomStepFraction;
                cachedControlFont = _graphControl.Font;
                // Clean up resources associated with ZedGraph.
                // We dispose/destroy this object each time in order to fix Graphical issues that
                // occur at larger graph sizes across ZedGraph 
                _graphControl.Dispose();
                // Clearing the field makes the next graphControl access rebuild from the cached
                // pane.
                _graphControl = null; 
            }
        }

        /// <summary>
        /// Create a new ZedGraph Control and add it to the layout.  We wish
        /// to recycle the cached ZedGraph pane.
        /// </summary>
        public void RebuildFromCache()
        {
            try
            { 
                // RebuildFromCache only acts when no control exists, so repeated calls never stack
                // controls or handlers.
                if (_graphControl == null)
                {
                    // Recreate the ZedGraph Control (Plot Canvas/Surface Area)
                    _graphControl = new ZedGraphControl();
                    // The cached pane must be assigned before init, because init reads
                    // graphControl.GraphPane back into graphPane.
                    _graphControl.GraphPane = graphPane;
                    _graphControl.Dock = DockStyle.Fill;
                    // Re-establish all Event Handlers for this control
                    init();
                }
            }
            catch (Exception e)
            {             
            }
        }


        private void ShowLegendMenu_StatusLoaded(object sender, bool e)
        {
            // Applies a stored legend state without firing a click, so the pane follows the menu
            // item.
            graphPane.Legend.IsVisible = e;
        }

        /// <summary>
        /// Loads chart settings.  Chart settings define the state of the toolstrip menu items, and
        /// are defined for Chart Panels that embed this object in a recognizable Chart Panel,
        /// and are given a chart Key.  If no chart key is defined, the chart panel doesn't
        /// respect chart configurations.
        /// </summary>
        /// <param name="settings"></param>
        public void loadChartSettings(Dictionary<string, bool> settings)
        {
            List<MonitoredCheckBoxMenuItem> list = crawlForMonitoredCheckBoxItems();
            Boolean itemValue;
            foreach (MonitoredCheckBoxMenuItem item in list)
            {
                itemValue = false;
                // Keys missing from the stored settings leave the item as it is, so newly added
                // menu items keep their defaults.
                if (settings.TryGetValue(item.getKey(), out itemValue))
                {
                    item.loadStatus(itemValue);
                }
            }
        }

        /// <summary>
        /// Returns a dictionary that can be serialized by the chart manager for saving.  No other panel instance will have the same
        /// chart key.
        /// 
        /// </summary>
        /// <returns>The dictionary which defines the chart settings for this panel instance</returns>
        public Dictionary<string, bool> getChartSettings()
        {
            Dictionary<string, bool> settings = new Dictionary<string, bool>();
            List<MonitoredCheckBoxMenuItem> list = crawlForMonitoredCheckBoxItems();
            foreach (MonitoredCheckBoxMenuItem item in list)
            {
                // Items sharing a key overwrite each other; the last one crawled wins.
                settings[item.getKey()] = item.Checked;
            }
            return settings;
        }

        /// <summary>
        /// Unique Key Retrieval which identifies a persisted state
        /// </summary>
        /// <returns></returns>
        public String getChartKey()
        {
            return CHARTKEY;
        }




        /// <summary>
        /// All implementing classes should have the common functionality being defined in this
        /// method.  Attaching event handling logic to vital controls, etc..
        /// </summary>
        protected virtual void init()
        {
            // A cached pane means the control is being rebuilt, so existing settings are kept.
            bool rebuilding = graphPane != null;
            if (!rebuilding)
                this.Size = new System.Drawing.Size(1024, 768);
           
            // Caches the pane so it outlives the control; on a rebuild this is the same pane that
            // was just assigned.
            graphPane = graphControl.GraphPane;
            graphControl.Dock = DockStyle.Fill;
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();            
            // Controls.Add runs again on each rebuild, so FlushForRebuild must remove the old
            // control first or two would be docked.
            Controls.Add(graphControl);

            // plottingToolTip is static, so this setting is shared by every chart panel.
            plottingToolTip.UseFading = false;

            graphPane.IsFontsScaled = false;

            graphPane.Border.IsVisible = false;
            graphPane.Border.Width = 0;

            Padding = new Padding(5, 1, 1, 1);
            this.PanelElement.PanelBorder.Width = 0;
            graphPane.Margin.All = 8;
            graphPane.Margin.Top = 10;
            graphPane.XAxis.Scale.MaxGrace = 0;
            graphPane.XAxis.Scale.MinGrace = 0;
            graphPane.XAxis.MajorTic.IsBetweenLabels = true;
            if (!rebuilding)
                graphPane.Legend.IsVisible = true;
            // Make the default fill color white since our charts are standard
            // black on white plot area.  Makes it easy to see chart boundaries
            graphPane.Fill.Color = System.Drawing.Color.White;
            // Set the width of the panel border to zero by default
            this.PanelElement.PanelBorder.Width = 0;
            // We don't allow scroll wheel zooming (or dragging) 
            // by default
            if (rebuilding)
                setMouseScrollZooming(cachedZoomStepFraction);
            else
                setAllowScrollZooming(false);
            // We set Monospaced font so that our plot handles lots of values well
            graphControl.Font = (rebuilding && cachedControlFont != null) ? cachedControlFont : ChartDefaultFont;

            // Reset the font size to a standard 12 pt font
            // Not graphically responsive
            float defSize = 12f;
            graphPane.IsFontsScaled = false;

            if (!rebuilding)
            {
                graphPane.XAxis.Title.FontSpec.Size = defSize;
                graphPane.YAxis.Title.FontSpec.Size = defSize;
                graphPane.Title.FontSpec.Size = defSize;
                graphPane.XAxis.Scale.FontSpec.Size = defSize;
                graphPane.YAxis.Scale.FontSpec.Size = defSize;
            }

            // A handler for when the user turns on Data Point values
            showPointValuesItem.Click -= this.showPointValuesItem_Click;
            showPointValuesItem.Click += this.showPointValuesItem_Click;
            graphPane.AxisChangeEvent -= this.graphPane_AxisChangeEvent;
            graphPane.AxisChangeEvent += this.graphPane_AxisChangeEvent;
            graphControl.ContextMenuBuilder -= this.graphControl_ContextMenuBuilder;
            graphControl.ContextMenuBuilder += this.graphControl_ContextMenuBuilder;
            graphControl.PointValueEvent -= this.graphControl_PointValueEvent;
            graphControl.PointValueEvent += this.graphControl_PointValueEvent;
            graphControl.MouseMove -= this.graphControl_MouseMove;
            graphControl.MouseMove += this.graphControl_MouseMove;
            graphControl.MouseLeave -= this.graphControl_MouseLeave;
            graphControl.MouseLeave += this.graphControl_MouseLeave;
            // ZedGraph's own point value display stays off; tooltips are drawn by
            // graphControl_MouseMove when the menu item is checked.
            graphControl.IsShowPointValues = false;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();



        }

        /// <summary>
        /// Optionally utilizes a Custom Zedgraph Legend for this chart.  Pushes the newly created
        /// custom legend to this chart panel and returns the panel.
        /// 
        /// </summary>
        /// <returns></returns>
        public CustomZedGraphLegend GetCustomZedGraphLegend()
        {
            //Arbitrarily set the font for the custom legend to be 1px greater in size than the rest of the chart
            if (customLegendPanel==null)
            {
                // The legend font is one size step above the panel font, e.g. 9 pt gives 10 pt.
                customLegendPanel = new CustomZedGraphLegend(new System.Drawing.Font(Font.FontFamily, Font.Size + 1));
            }

            //Add all the curves into the list so it has something to populate with if we choose to display
            //the legend at any point from the right-click menu.
            refreshCustomLegend();
            //Since we are using the custom legend, we assume default and drop the ZGC one
            graphPane.Legend.IsVisible = false;
            return customLegendPanel;
            
        }

        /// <summary>
        /// Removes all of the legends and readds them back in.  Used in order to allow the
        /// custom legend to be properly displayed whenever we wish - since the event handlers
        /// associated with the custom legend are called before the add operations so that the changes
        /// wouldn't be reflected unless we RE adjust the legend.
        /// 
        /// This should be called anytime a custom legend is the desired type of display.
        /// </summary>
        public void refreshCustomLegend()
        {
                                    
            if (InvokeRequired)
            {
                // The legend is a control, so it must be filled on the UI thread.
                this.Invoke(new Action(() => refreshCustomLegend()));
                return;
            }

            if (customLegendPanel!=null)
            { 
                // The legend is rebuilt from the full curve list, so it always reflects the curves
                // present now.
                customLegendPanel.Set(graphPane.CurveList);            
            }

        }


        /// <summary>
        /// A mechanism for allowing the Show Point Values button to be compared
        /// (since technically it belongs to the parent element which may be named
        /// something different..
        /// </summary>
        private void showPointValuesItem_Click(object sender, EventArgs e)
        {
            showPointValuesItem.Checked = !showPointValuesItem.Checked;
        }

        /// <summary>
        /// Allows another class to hook onto the menu item itself and do any 
        /// per-object/instance level changes it pleases to do..
        /// </summary>
        public ToolStripMenuItem ShowPointValuesMenuItem
        {
            get { return showPointValuesItem; }
        }

        private void GenericTELVOTROChartPanel_HandleCreated(object sender, EventArgs e)
        {
            resetAxis();
            // Unsubscribes itself so the axis reset runs once, on the first handle creation.
            this.HandleCreated -= GenericTELVOTROChartPanel_HandleCreated;
        }

        private void GenericTELVOTROChartPanel_Validated(object sender, EventArgs e)
        {
            resetAxis();
            // One-shot: the axes are reset only on the first validation.
            this.Validated -= GenericTELVOTROChartPanel_Validated;

        }

        /// <summary>
        /// The event handling logic for when the axis is changed in ZedGraph by the user
        /// That can be a mouse wheel event, or adding/removing objects from the chart
        /// that affect the scaling.  This is an event wire-up from the internals of ZedGraph.
        /// 
        /// In our case we simply wish to represent that using the AxisChangedEvent where
        /// implementing classes can register a handler for this event, and be notified when
        /// the zoom level, etc, changes.
        /// </summary>
        /// <param name="pane"></param>
        private void graphPane_AxisChangeEvent(GraphPane pane)
        {
            this.OnAxisChanged(new AxisChangedEventArgs(pane.XAxis, pane.YAxis));
        }

        /// <summary>
        /// Sets a specified zoom level for this chart
        /// </summary>
        /// <param name="zoom">The zoom level array</param>
        public void setZoom(ZoomSetting zoom)
        {
            setZoom(zoom.MinX, zoom.MaxX, zoom.MinY, zoom.MaxY);
        }


        /// <summary>
        /// Sets the zoom level according to a used defined X and Y axis zoom range.
        /// </summary>
        /// <param name="minX">Min X Axis Range</param>
        /// <param name="maxX">Max X Axis Range</param>
        /// <param name="minY">Min Y Axis Range</param>
        /// <param name="maxY">Max Y Axis Range</param>
        public void setZoom(double? minX, double? maxX, double? minY, double? maxY)
        {

            bool changed = false;
            // Null limits are left as they are, so a partial zoom changes only the given ends.
            if (minX.HasValue)
            {
                graphPane.XAxis.Scale.Min = minX.Value;
                changed = true;
            }
            if (maxX.HasValue)
            {
                graphPane.XAxis.Scale.Max = maxX.Value;
                changed = true;
            }

            if (minY.HasValue)
            {
                graphPane.YAxis.Scale.Min = minY.Value;
                changed = true;
            }
            if (maxY.HasValue)
            {
                graphPane.YAxis.Scale.Max = maxY.Value;
                changed = true;
            }

            // Nothing is redrawn or raised when all four limits are null.
            if (changed)
            {
                // The pane rectangle is sized to the panel plus one pixel before AxisChange, so
                // scales are computed for the current size, e.g. 800x600 gives an 801x601 rect.
                graphPane.Rect = new System.Drawing.RectangleF(0, 0, this.Width + 1, this.Height + 1);
                graphPane.AxisChange();
                this.Invalidate();
                this.Refresh();
                // AxisChanged is raised here directly, in addition to any AxisChangeEvent raised
                // by graphPane.AxisChange.
                OnAxisChanged(new AxisChangedEventArgs(graphPane.XAxis, graphPane.YAxis));

            }
        }

        /// <summary>
        /// This control isn't resized often.  If we've manually called OnResize AND it is being
        /// performed on a different thread, we MUST invoke this method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // Resizes before the handle exists are ignored; Invoke would throw without a handle.
            if (IsHandleCreated==false)
            {
              return;
            }
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<EventArgs>(OnResize), new object[] { e });             
                return;
            }

            try
            {

                base.OnResize(e);
                if (graphPane != null)
                {

                    var dim = graphPane.Rect;
                    // AxisChange is skipped while the pane has no area, e.g. before the first
                    // layout.
                    if (dim.Height > 0 && dim.Width > 0)
                    {
                        graphPane.AxisChange();
                    }
                }

            }
            catch (Exception e2)
            {

            }
        }

        /// <summary>
        /// Gets the zoom level based on the graph panes current zoom lavel.
        /// </summary>
        /// <returns>The current zoom settings</returns>
        public ZoomSetting getZoom()
        {
            return new ZoomSetting(graphPane.XAxis.Scale.Min, graphPane.XAxis.Scale.Max, graphPane.YAxis.Scale.Min, graphPane.YAxis.Scale.Max);
        }

        /// <summary>
        /// Allows programmatic toggling of Show Point Values
        /// </summary>
        /// <param name="show">If true will show/activate point value hovering</param>
        public void showPointValues(bool show)
        {
            if ( InvokeRequired)
            {
                this.Invoke(new Action<bool>(showPointValues), new object[] { show });
                return;
            }
            showPointValuesItem.Checked = show;
        }

        /// <summary>
        /// Reveals whether the Show Point Values menu item is activated
        /// </summary>
        public bool ShowPointValues
        {
            get { return showPointValuesItem.Checked; }
        }

        /// <summary>
        /// Sets whether this Chart Panel can be scrolled using
        /// the Mouse Scrollwheel
        /// </summary>
        /// <param name="allow">True if scroll wheel zooming/panning allowed</param>
        public void setAllowScrollZooming(bool allow)
        {
            // A step fraction of zero turns wheel zooming off; 0.1 zooms 10% per notch.
            graphControl.ZoomStepFraction = allow ? .1 : 0;
        }


        /// <summary>
        /// Sets the mouse scroll zooming fraction.  This property
        /// is passed directly to the ZedGraph Context Menu Constructor,
        /// and is discussed in more detail over there.
        /// </summary>
        /// <param name="stepFraction">Step fraction to be set</param>
        public void setMouseScrollZooming(double stepFraction)
        {
            graphControl.ZoomStepFraction = stepFraction;
        }


        /// <summary>
        /// Sets whether to Zoom to the mouse when zooming 
        /// </summary>
        public bool IsZoomToMouseCenter
        {
            get
            {
                return graphControl.IsZoomOnMouseCenter;
            }
            set
            {
                graphControl.IsZoomOnMouseCenter = value;
            }
        }

        /// <summary>
        /// Sets whether to Allow Vertical Zoom/Pan when zooming 
        /// </summary>
        public bool IsEnableVZoom
        {
            get
            {
                return graphControl.IsEnableVZoom;
            }
            set
            {
                graphControl.IsEnableVZoom = value;
            }
        }

        /// <summary>
        /// Sets whether to Allow Horizontal Zoom/Pan when zooming 
        /// </summary>
        public bool IsEnableHZoom
        {
            get
            {
                return graphControl.IsEnableHZoom;
            }
            set
            {
                graphControl.IsEnableHZoom = value;
            }
        }


        /// <summary>
        /// Creates a new Font with a specified size (Consider moving to a factory)
        /// </summary>
        /// <param name="size">The desired font size</param>
        /// <returns>A new system font instance</returns>
        public Font getFont(int size)
        {
            return new Font("monospaced", size);
        }

        /// <summary>
        /// Use this method to programmatically adjust the text size accross the chart
        /// panel.  Useful for readability and exporting of graphics & images.
        /// </summary>
        /// <param name="size">The pixel size (height) of the vertical text.</param>
        public void setFontSize(int size)
        {
            graphControl.Font = getFont(size);
            graphPane.IsFontsScaled = false;
            graphPane.XAxis.Title.FontSpec.Size = size;
            graphPane.YAxis.Title.FontSpec.Size = size;
            graphPane.Title.FontSpec.Size = size;
            graphPane.XAxis.Scale.FontSpec.Size = size;
            graphPane.YAxis.Scale.FontSpec.Size = size;

        }

        /// <summary>
        /// Exposes the graph control 
        /// </summary>
        public ZedGraphControl GraphControl
        {
            get
            {
                return graphControl;
            }
        }

        /// <summary>
        /// Exposes the graph pane from the Graph Control
        /// </summary>
        public GraphPane GraphPane
        {
            get
            {
                return graphPane;
            }
        }

        /// <summary>
        /// Get method for retrieving the graph pane from this panel.
        /// </summary>
        /// <returns>The currently applied Graph Pane</returns>
        public override GraphPane getGraphPane()
        {
            return graphPane;
        }


        /// <summary>
        /// Returns the list of mandatory menu items that will 
        /// always appear irrespective of how the chart settings/menu items
        /// are customized.  Allows certain entries to always be present in the menu, 
        /// no matter what.
        /// </summary>
        protected List<ToolStripItem> CustomMenuItems
        {
            get
            {
                // Returns null rather than an empty list, so callers must check for null.
                if (customToolStripItemsBase != null && customToolStripItemsBase.Count>0)
                {
                    return customToolStripItemsBase;
                }
                return null;
            }
        }

        /// <summary>
        /// For overridding in derived classes that wish to provide plot specific
        /// item querying to the generic framework
        /// </summary>
        /// <returns></returns>
        protected virtual List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            return new List<ToolStripItem>();
        }

        /// <summary>
        /// Adds the custom tool strip item to the underlying collection so it may appear
        /// in the pop-up context menu (and perhaps higher representations within applications..)
        /// </summary>
        /// <param name="item">The new item to be added to the collection to be utilized
        /// when the context menu is spawned by right-mouse clicking.</param>
        public void addCustomToolStripItem(ToolStripItem item)
        {
            customToolStripItemsBase.Add(item);
        }

        /// <summary>
        /// This method should be implemented by the derived element to
        /// retrieve any control within the hierarchy of the element that
        /// is a MonitoredCheckBoxMenuItem.  This leverages the idea that 
        /// certain controls will be persisted across instances due to an 
        /// event/trigger or by rebuilding a chart panel
        /// </summary>
        /// <returns>A list of MonitoredControls found within the confines of this chart panel item.</returns>
        protected virtual List<MonitoredCheckBoxMenuItem> crawlForMonitoredCheckBoxItems()
        {
            List<MonitoredCheckBoxMenuItem> items = new List<MonitoredCheckBoxMenuItem>();
            items.Add(showLegendMenu);
            items.Add(this.showPointValuesItem);
            
            // CustomMenuItems is null when no custom items were added.
            if (CustomMenuItems != null)
            {
                foreach (ToolStripItem item in CustomMenuItems)
                {
                    crawlToolStripItemRecursive(item, items);
                }
            }
            foreach (MonitoredCheckBoxMenuItem item in items)
            {
                // Remove-then-add keeps one handler per item, because this crawl runs each time
                // the menu is built.
                item.CheckedChanged -= this.Item_CheckedChanged;
                item.CheckedChanged += this.Item_CheckedChanged;
            }

            return items;
        }

        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            // Any checkbox change saves the whole settings set for this chart at once.
            ChartSettingsManager.getInstance().storeChartSettings(this);
        }

        /// <summary>
        /// Recursively crawls for MonitoredCheckbox menu items 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="items"></param>
        private void crawlToolStripItemRecursive(ToolStripItem parent, List<MonitoredCheckBoxMenuItem> items) { 

            // A MonitoredCheckBoxMenuItem is not searched further, so monitored items nested under
            // one are not found.
            if (parent is MonitoredCheckBoxMenuItem)
            {
                items.Add((MonitoredCheckBoxMenuItem)parent);
            }
            else if (parent is ToolStripMenuItem)
            {
                foreach (ToolStripItem item in ((ToolStripMenuItem)parent).DropDownItems)
                {
                    crawlToolStripItemRecursive(item, items);
                }
            }

        }

       //==========================================================================
        //  Everything after this comment is associated with the Context Menu
        //==========================================================================
        //Standard ZedGraph entries with compatible datatypes for Tag.ToString()

        /// <summary>
        /// Allows implementing classes to be able to override and
        /// add any additional menu items they'd like to whatever comes
        /// built into the reference implementation
        /// </summary>
        /// <param name="sender">The object that initiated this event</param>
        /// <param name="menuStrip">The menu list being adapted</param>
        /// <param name="mousePt">The mouse position when the event was spawned</param>
        /// <param name="objState">The state of event handling occurring within ZedGraph</param>
        protected virtual void graphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            
            List<ToolStripItem> badMenuItems = new List<ToolStripItem>();
            foreach (ToolStripItem e in menuStrip.Items)
            {
                // Removes these built-in ZedGraph entries by their tags; the panel adds its own
                // point value and save items instead.
                if ((string)e.Tag == "undo_all" || (string)e.Tag == "unzoom" || (string)e.Tag == "save_as" || (string)e.Tag == "show_val")
                {
                    badMenuItems.Add(e);
                }
            }
            if (badMenuItems != null)
            {
                for (int i = 0; i < badMenuItems.Count; i++)
                {
                    menuStrip.Items.Remove(badMenuItems[i]);
                }
            }
            
            ToolStripMenuItem newImageMenu = new ToolStripMenuItem("Save Image As...");
            ToolStripMenuItem myScaleDefault = new ToolStripMenuItem("Set Scale to Default");
            // The last built-in entry is taken as ZedGraph's scale reset and replaced by
            // myScaleDefault, which runs resetAxis; this relies on that entry staying last after
            // the removals above.
            ToolStripItem zgcScaleDefault = menuStrip.Items[menuStrip.Items.Count - 1];
            menuStrip.Items.Remove(zgcScaleDefault);
            
            // Syncs the check mark with the pane, which may have been changed by showLegend or by
            // loaded settings.
            this.showLegendMenu.Checked = this.graphPane.Legend.IsVisible;
            
            // The legend and point value items are reused across menus, so remove-then-add keeps
            // one Click handler each.
            this.showLegendMenu.Click -=this.showLegendMenu_Click;
            this.showLegendMenu.Click += this.showLegendMenu_Click;
            
            newImageMenu.Click -= this.saveImageAs_Click;
            newImageMenu.Click += this.saveImageAs_Click;
            myScaleDefault.Click -= this.myScaleDefaultItem_Click;
            myScaleDefault.Click += this.myScaleDefaultItem_Click;


            
            menuStrip.Items.Add(this.showPointValuesItem);
            menuStrip.Items.Add(newImageMenu);
            menuStrip.Items.Add(new ToolStripSeparator());
            // With a custom legend, the ZedGraph legend toggle is not offered.
            if (customLegendPanel == null)
            {
                menuStrip.Items.Add(this.showLegendMenu);
            }


            List<ToolStripItem> lst = new List<ToolStripItem>();
            // SaveAddRange is used because CustomMenuItems may be null.
            lst.SaveAddRange(CustomMenuItems);
            lst.SaveAddRange(getDerivedPlotSpecificMenuItems());
            if (lst != null && lst.Count > 0)
            {
                Boolean rIns = false;
                foreach (ToolStripItem entry in lst)
                {
                    if (entry != null)
                    {
                        menuStrip.Items.Add(entry);
                        rIns = true;
                    }
                }
                // The separator is added only when at least one non-null custom item was placed.
                if (rIns)
                {
                    menuStrip.Items.Add(new ToolStripSeparator());
                }
            }
            menuStrip.Items.Add(myScaleDefault);
            //
            //Get Updated After Adding Items
            //
            List<MonitoredCheckBoxMenuItem> items = crawlForMonitoredCheckBoxItems();

        }

        /// <summary>
        /// Called when a user desires to save the chart as an image.
        /// </summary>
        private void saveImageAs_Click(object sender, EventArgs e)
        {
            RequestImageExportArgs args = new RequestImageExportArgs();
            // The title is made into a valid file name as the default; RequestImageExportFileName
            // handlers may replace it.
            args.ExportFileName = FileUtil.toValidFileName(getTitle());
            if (RequestImageExportFileName != null)
            {
                RequestImageExportFileName(this, args);
            }
            ImageExportPanel imageExport = new ImageExportPanel(this.graphControl, args.ExportFileName);
            imageExport.Show();
        }

        /// <summary>
        /// Handles the user desire to reset the plot area.  ZedGraph doesn't handle this
        /// in the most optimal of ways.
        /// </summary>
        private void myScaleDefaultItem_Click(object sender, EventArgs e)
        {
            resetAxis();
        }


        /// <summary>
        /// Adds a text item into the chart. Overridable to provide special functionality when
        /// adding items to the chart.
        /// </summary>
        /// <param name="text">The text to add</param>
        /// <param name="x">The X location</param>
        /// <param name="y">The Y Location</param>
        /// <param name="coordType">What coordinate system is the X,Y coordinates in?</param>
        /// <param name="c">The text color</param>
        /// <param name="fontSize">Font Size of the text</param>
        /// <param name="border">The flag for having/not having a border around the text</param>
        /// <param name="alignH">Alignment horizontally with relation to x, y of the item</param>
        /// <param name="alignV">Alignment vertically with relation to x, y of the item</param>
        /// <returns>The ZedGraph text object that was added to the chart to allow it to be mutated by the caller.</returns>
        public virtual ZedGraph.TextObj addTextItem(string text, double x, double y, CoordType coordType
                    , Color c, float fontSize = 12f, bool border = false, AlignH alignH = AlignH.Left, AlignV alignV = AlignV.Center)
        {
            TextObj textObj = new TextObj(text, x, y, coordType, alignH, alignV);
            textObj.FontSpec.Border.IsVisible = border;
            textObj.FontSpec.FontColor = c;
            textObj.FontSpec.Size = fontSize;
            textObj.FontSpec.Border.InflateFactor = 1.2f;

            // The translucent white fill is prepared but hidden; it shows only if a caller turns
            // Fill.IsVisible on.
            textObj.FontSpec.Fill.Color = Color.FromArgb(150, Color.White);
            textObj.FontSpec.Fill.IsVisible = false;
            textObj.IsClippedToChartRect = true;
            textObj.ZOrder = ZOrder.A_InFront;
            graphPane.GraphObjList.Add(textObj);
            return textObj;
        }
        /// <summary>
        /// Remove an object from the chart.  Use with addObjectItem to implement mutable
        /// chart objects, and have complex chart objects that can grow and shrink without redrawing the entire chart
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveObjectItem(GraphObj obj)
        {
            if (obj!=null)
            {
                graphPane.GraphObjList.Remove(obj);
            }
        }

        /// <summary>
        /// Allows a really complex chart object to be added with all of it's own parameters built
        /// from the ZedGraph library (any GraphObject). Use Remove/Add to redraw the object without having
        /// to redraw the entire chart
        /// </summary>
        /// <param name="obj"></param>
        public void AddObjectItem(GraphObj obj)
        {
            if (obj != null)
            {
                graphPane.GraphObjList.Add(obj);
            }
        }

        /// <summary>
        /// Add a square/rectangle to the chart.
        /// </summary>
        /// <param name="x">The x position of the square</param>
        /// <param name="y">The y position of the square</param>
        /// <param name="width">The width of the square</param>
        /// <param name="height">The height of the square</param>
        /// <param name="coordType">The coordinate system being utilized for specifying the square's position</param>
        /// <param name="lineColor">The line color of the border</param>
        /// <param name="fillColor">The fill color of the square</param>
        /// <param name="dashStyle">The line style of the border</param>
        /// <returns>The ZedGraph object that was added to the chart to allow support for further modification</returns>
        public virtual ZedGraph.BoxObj addBoxItem(double x, double y, double width, double height, CoordType coordType, System.Drawing.Color lineColor
            , System.Drawing.Color fillColor, System.Drawing.Drawing2D.DashStyle dashStyle)
        {
            BoxObj box = new BoxObj(x, y, width, height, lineColor, fillColor);
            box.Border.Style = dashStyle;
            box.Location.CoordinateFrame = coordType;
            box.IsClippedToChartRect = true;
            box.ZOrder = ZOrder.E_BehindCurves;
            this.graphPane.GraphObjList.Add(box);
            return box;
        }


        /// <summary>
        /// Adds a complex shape consisting of multiple lines/values to be plotted onto the chart
        /// appearing as a shaded box.
        /// </summary>
        /// <param name="xValues">X axis values which combine with yValues to form a polygon.</param>
        /// <param name="yValues">Y axis values which combine with xValues to form a polygon</param>
        /// <param name="coordType">The type of coordinate system</param>
        /// <param name="lineColor">The line color of the polygon</param>
        /// <param name="fillColor">The interior fill color of the polygon box</param>
        /// <param name="dashStyle">The line style of the border of the polygon</param>
        /// <returns>The manipulatable chart object</returns>
        public virtual ZedGraph.PolyObj addPolynom(double[] xValues, double[] yValues, CoordType coordType, System.Drawing.Color lineColor
            , System.Drawing.Color fillColor, System.Drawing.Drawing2D.DashStyle dashStyle)
        {
            // yValues must be at least as long as xValues, or indexing throws; extra y values are
            // ignored.
            PointD[] points = new PointD[xValues.Length];
            for (int i = 0; i < xValues.Length; i++)
            {
                points[i] = new PointD(xValues[i], yValues[i]);
            }
            PolyObj poly = new PolyObj(points, lineColor, fillColor);
            poly.Location.CoordinateFrame = coordType;
            poly.Border.Style = dashStyle;
            poly.IsClippedToChartRect = true;
            poly.ZOrder = ZOrder.E_BehindCurves;
            this.graphPane.GraphObjList.Add(poly);
            return poly;
        }

        /// <summary>
        /// Draws a linear shape to the graph
        /// </summary>
        /// <param name="xFrom">The lower/start limit of x</param>
        /// <param name="yFrom">The lower/start limit of y</param>
        /// <param name="xTo">The upper/end limit of x</param>
        /// <param name="yTo">The upper/end limit of y</param>
        /// <param name="coordType">The coordinate system to use</param>
        /// <param name="c">The color of the line</param>
        /// <param name="dashStyle">The line style of the line</param>
        /// <param name="width">The pixel width of the line</param>
        /// <returns>The manipulatable chart object</returns>
        public virtual ZedGraph.LineObj addLineItem(double xFrom, double yFrom, double xTo, double yTo, CoordType coordType, System.Drawing.Color c, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
        {
            LineObj line = new LineObj(c, xFrom, yFrom, xTo, yTo);
            line.Location.CoordinateFrame = coordType;
            line.Line.Style = dashStyle;
            line.Line.Width = width;
            line.IsClippedToChartRect = true;
            this.graphPane.GraphObjList.Add(line);
            return line;
        }

        /// <summary>
        /// Sets the title of the chart
        /// </summary>
        /// <param name="title">The title to set for this chart</param>
        public virtual void setTitle(string title)
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action<string>(setTitle), new object[] { title });
                return;
            }
            if (!String.IsNullOrEmpty(title))
            {
                graphPane.Title.Text = title;
            }
            else
            {
                graphPane.Title.Text = "";
            }
        }

        /// <summary>
        /// Gets the title of the chart
        /// </summary>
        /// <returns>The title of the chart being plotted</returns>
        public String getTitle()
        {
            return graphPane.Title.Text;
        }

        /// <summary>
        /// Sets the x axis title of the chart
        /// </summary>
        /// <param name="xlabel">The x axis label to set.</param>
        public void setXLabel(string xlabel)
        {
            // The label field is set before the thread hop, so getXLabel returns the new value at
            // once.
            xAxisLabel = xlabel;
            if (InvokeRequired)
            {
                this.Invoke(new Action<string>(setXLabel), new object[] { xlabel });
                return;
            }
            if (!String.IsNullOrEmpty(xlabel))
            {
                graphPane.XAxis.Title.Text = xlabel;
            }
            else
            {
                graphPane.XAxis.Title.Text = "";
            }
        }

        /// <summary>
        /// Gets the x axis label for the chart
        /// </summary>
        /// <returns>The x axis label of the chart</returns>
        public String getXLabel()
        {
            return xAxisLabel;
        }

        /// <summary>
        /// Sets the y axis title of the chart
        /// </summary>
        /// <param name="ylabel">The y axis label to set.</param>
        public virtual void setYLabel(string ylabel)
        {
            // The field is set before the thread hop, so tooltips use the new label at once.
            yAxisLabel = ylabel;
            if (InvokeRequired)
            {
                this.Invoke(new Action<string>(setYLabel), new object[] { ylabel });
                return;
            }
            if (!String.IsNullOrEmpty(ylabel))
            {
                graphPane.YAxis.Title.Text = ylabel;
            }
            else
            {
                graphPane.YAxis.Title.Text = "";
            }
        }


        /// <summary>
        /// Retrieves or sets the default zoom level 
        /// </summary>
        public ZoomSetting DefaultZoomLevel
        {
            get
            {
                return defaultZoom;
            }
            set
            {
                defaultZoom = value;
            }
        }

        /// <summary>
        /// Resets the axis to its default values (or the zoomed-level
        /// if one is specified.
        /// </summary>
        public virtual void resetAxis()
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action(resetAxis));
                return;
            }
            try
            {
                // RestoreScale first undoes user zooms, then the default zoom or a zero-based Y
                // minimum is applied.
                this.graphControl.RestoreScale(graphPane);
                if (DefaultZoomLevel != null)
                {
                    setZoom(DefaultZoomLevel);
                }
                else
                {
                    // Without a default zoom the Y axis always includes zero, e.g. an auto minimum
                    // of 5 becomes 0 while -3 stays -3.
                    setZoom(null, null, Math.Min(0, graphPane.YAxis.Scale.Min), null);
                }

                this.graphControl.AxisChange();
                this.graphPane.AxisChange();
                refreshCustomLegend();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }


        /// <summary>
        /// A handler of when the custom menu item is clicked to toggle the legend
        /// </summary>
        private void showLegendMenu_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
            showLegend(((ToolStripMenuItem)sender).Checked);
        }

        /// <summary>
        /// Shows/Hides the Legend programmatically
        /// </summary>
        /// <param name="show">True if the legend should show, false otherwise</param>
        public void showLegend(bool show)
        {
            graphPane.Legend.IsVisible = show;
            //Get active chart being displayed and force its refresh
            graphControl.Refresh();

        }

        /// <summary>
        /// Dispatches the event to any registered event handlers around the chart scaling. This is invoked
        /// internally by our class based on an event wire-up within ZedGraph
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnAxisChanged(AxisChangedEventArgs e)
        {
            if (AxisChanged != null)
            {
                AxisChanged(this, e);
            }
        }

        /// <summary>
        /// Sets the Maximum X range for the chart axis
        /// </summary>
        /// <param name="max">The new maximum range for the chart</param>
        public override void setMaxX(double max)
        {
            // The setters only assign the scale limit; no AxisChange or redraw follows here.
            if (graphPane.XAxis.Scale.Max != max)
            {
                graphPane.XAxis.Scale.Max = max;
            }

        }

        /// <summary>
        /// Sets the minimum X range for the chart axis
        /// </summary>
        /// <param name="min">The minimum range for the x axis</param>
        public override void setMinX(double min)
        {
            if (graphPane.XAxis.Scale.Min != min)
            {
                graphPane.XAxis.Scale.Min = min;
            }

        }

        /// <summary>
        /// Sets the maximum Y range for the chart axis
        /// </summary>
        /// <param name="max">The new maximum range for the chart</param>
        public override void setMaxY(double max)
        {
            if (graphPane.YAxis.Scale.Max != max)
            {
                graphPane.YAxis.Scale.Max = max;
            }

        }

        /// <summary>
        /// Sets the minimum Y range for the chart axis
        /// </summary>
        /// <param name="min">The minimum range for the y axis</param>
        public override void setMinY(double min)
        {
            if (graphPane.YAxis.Scale.Min != min)
            {
                graphPane.YAxis.Scale.Min = min;
            }
            
        }

        /// <summary>
        /// An event handler that is invoked when the user uses the default value hover function.  The logic
        /// in this string is partially lost in the format for which it is expected to return.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pane"></param>
        /// <param name="curve"></param>
        /// <param name="iPt"></param>
        /// <returns></returns>
        private string graphControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            var x = curve[iPt].X;
            var y = curve[iPt].Y;

            string xScaled = x.ToString("G");
            string yScaled = y.ToString("G");

            //Specific implementations of the ICustomAxisScale interface can represent non-double
            //values on the x or y axis with changes to the textual description. When in use, the above
            //inputs are unaffected and the 'label' itself is adapted
            if (customXAxisScale != null)
            {
                xScaled = customXAxisScale.getScaleValue(x);
            }
            if (customYAxisScale != null)
            {
                yScaled = customYAxisScale.getScaleValue(y);
            }
            // Lines read "label: value"; a null axis label leaves just ": value".
            return xAxisLabel + ": " + xScaled + "\n" + yAxisLabel + ": " + yScaled;
        }

        public ICustomAxisScale CustomXAxisScale
        {
            set
            {
                // The format handler is attached only while a custom scale is set, and removed
                // when it is cleared.
                if (customXAxisScale != null && value == null)
                {
                    graphPane.XAxis.ScaleFormatEvent -= XAxis_ScaleFormatEvent;
                }
                if (customXAxisScale == null && value != null)
                {
                    // Removing first keeps a single subscription if the handler was already
                    // attached.
                    graphPane.XAxis.ScaleFormatEvent -= XAxis_ScaleFormatEvent;
                    graphPane.XAxis.ScaleFormatEvent += XAxis_ScaleFormatEvent;
                }
                customXAxisScale = value;
            }
            get
            {
                return customXAxisScale;
            }
        }

        private string XAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            if (customXAxisScale != null)
            {
                return customXAxisScale.getScaleValue(val);
            }
            // Fallback of fixed two-decimal format, e.g. 3.14159 shows as 3.14.
            return val.ToString("F");
        }

        public ICustomAxisScale CustomYAxisScale
        {
            set
            {
                if (customYAxisScale != null && value == null)
                {
                    graphPane.YAxis.ScaleFormatEvent -= YAxis_ScaleFormatEvent;
                }
                if (customYAxisScale == null && value != null)
                {
                    graphPane.YAxis.ScaleFormatEvent -= YAxis_ScaleFormatEvent;
                    graphPane.YAxis.ScaleFormatEvent += YAxis_ScaleFormatEvent;
                }
                customYAxisScale = value;
            }
            get
            {
                return customYAxisScale;
            }
        }

        private string YAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            if (customYAxisScale != null)
            {
                return customYAxisScale.getScaleValue(val);
            }
            return val.ToString("F");
        }

        // Font in use for Canvas Text
        private static Font ChartDefaultFont = new Font("monospaced", 10);

        // Custom tooltip template for data point hovering
        private static ToolTip plottingToolTip = new GuiTemplates.TooltipTemplate(null);

        /// <summary>
        /// A function that is invoked when the mouse is moved while positioned
        /// over the ZedGraph panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void graphControl_MouseMove(object sender, MouseEventArgs e)
        {
            double x, y;
            x = y = 0;
            try
            {
                if (showPointValuesItem.Checked)
                {
                    // x and y receive the reversed coordinates but are not read afterwards.
                    this.graphPane.ReverseTransform(e.Location, out x, out y);
                    CurveItem curve = null;
                    int index = -1;

                    if (this.graphPane.FindNearestPoint(new Point(e.X, e.Y), out curve, out index))
                    {
                        // Guards against stale indices when a curve has shrunk since the lookup.
                        if (curve != null && index >= 0 && index < curve.NPts)
                        {
                            //If extended functionality is present for displaying custom messages based on the currently plotted data, leverage that
                            plottingToolTip.ToolTipTitle = getDataPointHoverHeader(curve, index);
                            //The custom Point value event builds the whole message
                            //that is sent to the tooltip.
                            string str = graphControl_PointValueEvent(graphControl, this.graphPane, curve, index);

                            

                            //Check if we don' have a tool tip, or the tool tip post-data refresh differs in value
                            //Show a new tool tip.
                            Boolean newTT = (curve != lastCurve || (lastIndex != index));

                            // The tooltip is shown again only when none is showing or the hovered
                            // point changed, so small moves over the same point do not redraw it.
                            if (String.IsNullOrEmpty(plottingToolTip.GetToolTip(graphControl)) || newTT)
                            {
                                // Using a workaround approach... Invoking the tool tip is 100% necessary for it to behave
                                plottingToolTip.Show(str + " ", graphControl,e.X + 10, e.Y + 10);

                               

                            }
                        }
                        // Last point is kept even when the index is out of range, so the next
                        // valid hover counts as new.
                        lastIndex = index;
                        lastCurve = curve;

                    }

                }
            }
            catch
            {
            }

        }
        //The previous tool tip object so we can decide when to update the text in a tooltip
        //object so that is more interactive with the chart and doesn't need to be redrawn... 
        private CurveItem lastCurve = null;
        //The last index value
        private int lastIndex = -1;

        /// <summary>
        /// Allows an implementing class to determine what type of information 
        /// may show up over and above the value table for this collection
        /// </summary>
        /// <param name="hoveredItem">The curve being hovered</param>
        /// <param name="hoveredIndex">The index of the hovered point within the curve</param>
        /// <returns>The title shown on the point value tooltip</returns>
        protected virtual string getDataPointHoverHeader(CurveItem hoveredItem, int hoveredIndex)
        {
            // Default header is the curve's legend label.
            return hoveredItem.Label.Text;
        }
      
        /// <summary>
        /// A function that is invoked when the mouse leaves the Chart Canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void graphControl_MouseLeave(object sender, EventArgs e)
        {
            // delete the tooltip so we can plot again without a distracting yellow box in the viewing area
            if (plottingToolTip!=null)
            { 
              // plottingToolTip is static and shared, so hiding it here clears it only for this
              // control.
              plottingToolTip.Hide(graphControl);
            }
        }

      
    }
}
