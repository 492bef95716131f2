using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements {
    /// <summary>
    /// A panel like no other.
    /// Renders an outline of a semi transparant colored rectangle.
    /// Shows two lines indiciating witch range is presently selected
    /// works kinda like an overlay, but not really
    /// </summary>
    public class SelectionPanel : InvisiblePanel {
        /// <summary>
        /// Occurs when [selection changed].
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSelectionChanged( SelectionChangedEventArgs e ) {
            // The null check keeps raising the event harmless when no handler is attached.
            if ( SelectionChanged != null ) {
                SelectionChanged( this, e );
            }
        }

        /// <summary>
        /// The grab width
        /// </summary>
        public readonly int grabWidth = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionPanel"/> class.
        /// </summary>
        public SelectionPanel() {
            MouseMove += SelectionPanel_MouseMove;
            MouseDown += SelectionPanel_MouseDown;
            MouseUp += SelectionPanel_MouseUp;

            // Transparent back color and non-opaque painting let the parent chart show through;
            // the parent image is redrawn in OnPaint.
            SetStyle( ControlStyles.SupportsTransparentBackColor, true );
            SetStyle( ControlStyles.Opaque, false );
            SetStyle( ControlStyles.UserPaint, true );
        }

        /// <summary>
        /// Confirms this instance.
        /// </summary>
        public void confirm() {
            // Listeners get the rectangle and mode first; the panel hides only after all handlers
            // return.
            OnSelectionChanged( new SelectionChangedEventArgs( getSelection(), adjustmentMode ) );
            Visible = false;
        }

        /// <summary>
        /// Handles the MouseUp event of the SelectionPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SelectionPanel_MouseUp( Object sender, MouseEventArgs e ) {
            adjustLeft = false;
            adjustRight = false;
            adjustTop = false;
            adjustBottom = false;

            Cursor = Cursors.Default;

            // Every mouse release, on any button and anywhere in the panel, confirms the selection
            // and hides the panel.
            confirm();
        }

        /// <summary>
        /// Handles the MouseDown event of the SelectionPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SelectionPanel_MouseDown( Object sender, MouseEventArgs e ) {
            if ( Visible && e.Button == MouseButtons.Left && inBound( e.X, e.Y ) ) {
                // A press away from both edges, more than grabWidth pixels off, collapses the
                // selection to the click point, but only while an edge drag is still flagged.
                if ( ( e.X < ( x1 - grabWidth ) || e.X > ( x1 + grabWidth ) ) &&
                    ( e.X < ( x2 - grabWidth ) || e.X > ( x2 + grabWidth ) ) && ( adjustLeft || adjustRight ) ) {
                    x1 = e.X;
                    x2 = e.X;
                    y1 = minY;
                }
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the SelectionPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void SelectionPanel_MouseMove( Object sender, MouseEventArgs e ) {
            // inProgress is set during repaint, so moves arriving while the parent is captured to
            // a bitmap are ignored.
            if ( Visible && !inProgress ) {
                if ( adjustmentMode == AdjustmentMode.X_Axis )
                {
                    // An edge counts as hit within grabWidth pixels on either side, so with
                    // grabWidth 10 an edge at x 100 is grabbed from 90 to 110 inclusive.
                    if ( ( e.X >= ( x1 - grabWidth ) && e.X <= ( x1 + grabWidth ) ) ||
                        ( e.X >= ( x2 - grabWidth ) && e.X <= ( x2 + grabWidth ) ) ||
                        adjustLeft || adjustRight ) {
                        Cursor = Cursors.VSplit;

                        if ( e.Button == MouseButtons.Left && inBound( e.X, e.Y ) ) {
                            // Once one edge is being dragged its flag keeps it active even when
                            // the pointer leaves the grab zone, and the opposite edge cannot be
                            // taken over mid-drag.
                            if ( ( e.X >= ( x1 - grabWidth ) && e.X <= ( x1 + grabWidth ) && !adjustRight ) || adjustLeft ) {
                                change = x1 != e.X;
                                if ( symetric ) {
                                    // In symmetric mode the other edge moves by the same amount in
                                    // the opposite direction, e.g. dragging x1 from 100 to 90
                                    // moves x2 from 200 to 210.
                                    int offset = e.X - x1;
                                    x2 = x2 - offset;
                                }

                                x1 = e.X;
                                y1 = minY;
                                y2 = maxY;
                                adjustLeft = true;
                            } else if ( ( e.X >= ( x2 - grabWidth ) && e.X <= ( x2 + grabWidth ) && !adjustLeft ) || adjustRight ) {
                                change = x2 != e.X;
                                if ( symetric ) {
                                    int offset = e.X - x2;
                                    x1 = x1 - offset;
                                }

                                x2 = e.X;
                                y1 = minY;
                                y2 = maxY;
                                adjustRight = true;
                            }

                            repaint();
                        }
                    } else {
                        // Moving off both edges with no drag in progress hides the panel.
                        Visible = false;
                        Cursor = Cursors.Default;
                    }
                }
                else if ( adjustmentMode == AdjustmentMode.Y_Axis )
                {
                    if ( ( e.Y >= ( y1 - grabWidth ) && e.Y <= ( y1 + grabWidth ) ) ||
                        ( e.Y >= ( y2 - grabWidth ) && e.Y <= ( y2 + grabWidth ) ) ||
                        adjustTop || adjustBottom )
                    {
                        Cursor = Cursors.HSplit;

                        if ( e.Button == MouseButtons.Left && inBound( e.X, e.Y ) )
                        {
                            if ( ( e.Y >= ( y1 - grabWidth ) && e.Y <= ( y1 + grabWidth ) && !adjustTop ) || adjustBottom )
                            {
                                change = y1 != e.Y;
                                if ( symetric )
                                {
                                    int offset = e.Y - y1;
                                    y2 = y2 - offset;
                                }

                                y1 = e.Y;
                                x1 = minX;
                                x2 = maxX;
                                adjustBottom = true;
                            }
                            else if ( ( e.Y >= ( y2 - grabWidth ) && e.Y <= ( y2 + grabWidth ) && !adjustBottom ) || adjustTop )
                            {
                                change = y2 != e.Y;
                                if ( symetric )
                                {
                                    int offset = e.Y - y2;
                                    y1 -= offset;
                                }

                                y2 = e.Y;
                                x1 = minX;
                                x2 = maxX;
                                adjustTop = true;
                            }

                            repaint();
                        }
                    }
                    else
                    {
                        Visible = false;
                        Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Checks wether a point is located within this box.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns><c>true</c> if [is in bound] [the specified x]; otherwise, <c>false</c>.</returns>
        private bool inBound( int x, int y ) {
            // The bounds are inclusive and already carry the offsets added in setBoundries.
            return ( x >= minX ) && ( x <= maxX ) && ( y >= minY ) && ( y <= maxY );
        }

        /// <summary>
        /// repaints the selectionpane
        /// fixed issues where sometimes the visual style would not be applied
        /// when first switching mouse in and out of the selection pane
        /// </summary>
        private void repaint() {
            // Nothing is redrawn unless the last move changed an edge, and never before the panel
            // has a parent.
            if ( change && Parent != null ) {
                inProgress = true; // to prevent problems while changing cursor
                // The parent is captured only once per selection; setSelection clears the bitmap
                // so the next repaint takes a fresh capture.
                if ( parentBackgroundImage == null ) {
                    parentBackgroundImage = new Bitmap( Parent.Width, Parent.Height );
                    Parent.DrawToBitmap( parentBackgroundImage, new Rectangle( 0, 0, Parent.Width, Parent.Height ) );
                }
                Invalidate( Bounds, true );
                inProgress = false;
            }
        }

        /// <summary>
        /// saves the background of the parent control to a bitmap
        /// The very first time the Paint Event is call, the fully drawn
        /// parent control is drawn, now the pixels 5 to the left of the rectangle
        /// are drawn and put into the bitmap, so the bitmap is a black image with
        /// the right colors to the left of the rectangle.
        /// the background of the rectangle is then drawn on top of the parent control
        /// which screws everything up in that area, therefore we draw the stored
        /// background frmo the bitmap on top of and we get a proper visible
        /// parent control background despite the rectangle being drawn on top on it
        /// to show selection by the user.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint( PaintEventArgs e ) {
            try {
                if ( parentBackgroundImage != null ) {
                    var g = e.Graphics;
                    // The offset of -5, -1 lines the captured parent image up with this panel's
                    // own origin before the rectangle is drawn over it.
                    g.DrawImage( parentBackgroundImage, new Point( -5, -1 ) );
                    var p = new Pen( Color.Black );
                    p.DashStyle = DashStyle.Dash;

                    // Min and max make the rectangle correct even when the edges were dragged past
                    // each other.
                    int x = Math.Min( x1, x2 );
                    int y = Math.Min( y1, y2 );
                    int w = Math.Max( x1, x2 ) - x;
                    int h = Math.Max( y1, y2 ) - y;

                    var r = new Rectangle( x, y, w, h );

                    var brush = new SolidBrush( Color.FromArgb( 10, Color.Yellow ) );

                    g.FillRectangle( brush, r );
                    g.DrawRectangle( p, r );

                    p.Dispose();
                }
            } catch {
                // problems when the parentBackgroundImage does not have the same size
                // then the parent control, only when the parent control is resized
            }
        }

        /// <summary>
        /// returns the selectedin the form of the plottable system boundries
        /// ( x = index, y = normal. x meaning 0 belongs yi's meaning everywhere
        /// else )
        /// </summary>
        /// <returns>Rectangle.</returns>
        public Rectangle getSelection() {
            // X and Y are both normalised with min and max, so the width and height are never
            // negative.
            return new Rectangle( Math.Min( x1, x2 ), Math.Min( y1, y2 ), Math.Max( x1, x2 ) - Math.Min( x1, x2 ), Math.Max( y1, y2 ) - Math.Min( y1, y2 ) );
        }

        /// <summary>
        /// Sets the selected region for a plottable axis
        /// </summary>
        /// <param name="r">The rectangle to be drawn on the platform.</param>
        /// <param name="symetric">If set to <c>true</c> [symetric].</param>
        /// <param name="adustmentMode">The adustment mode.</param>
        public void setSelection( Rectangle r, bool symetric = false, AdjustmentMode adustmentMode = AdjustmentMode.X_Axis ) {
            x1 = r.X;
            x2 = r.X + r.Width;
            y1 = r.Y;
            y2 = r.Y + r.Height;
            this.symetric = symetric;
            adjustmentMode = adustmentMode;

            parentBackgroundImage = null;
            repaint();
        }

        /// <summary>
        /// Sets the boundries.
        /// </summary>
        /// <param name="minX">The minimum X.</param>
        /// <param name="minY">The minimum Y.</param>
        /// <param name="maxX">The maximum X.</param>
        /// <param name="maxY">The maximum Y.</param>
        public void setBoundries( int minX, int minY, int maxX, int maxY ) {
            this.minX = minX;
            // The maximum X is widened by one pixel and both Y bounds are shifted down by two
            // pixels, so hit tests use the offset box.
            this.maxX = maxX + 1;
            this.minY = minY + 2;
            this.maxY = maxY + 2;

            // New boundaries always reset the selection to an empty rectangle at the origin.
            x1 = 0;
            x2 = 0;
            y1 = 0;
            y2 = 0;
        }

        /// <summary>
        /// The x1
        /// </summary>
        private int x1, y1, x2, y2, maxX, maxY, minX, minY;

        /// <summary>
        /// The symetric
        /// </summary>
        private bool symetric;

        /// <summary>
        /// The adjust left
        /// </summary>
        private bool adjustLeft, adjustRight, adjustTop, adjustBottom;

        /// <summary>
        /// The change
        /// </summary>
        private bool change;

        /// <summary>
        /// The adjustment mode
        /// </summary>
        private AdjustmentMode adjustmentMode;

        /// <summary>
        /// The parent background image
        /// </summary>
        private Bitmap parentBackgroundImage;

        /// <summary>
        /// The in progress
        /// </summary>
        private bool inProgress = false;
    }
};
