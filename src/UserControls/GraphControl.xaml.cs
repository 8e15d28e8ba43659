/*
 * Draws a scrolling multi-channel line chart of time-stamped samples in OnRender and lets the user
 * drag it sideways through history. The owner supplies GraphPoints (newest last), sets UpdateGraph
 * and calls Update, which invalidates the control. UpdateDraw then takes the newest samples that
 * fit, picks a vertical scale, lays out the grid and labels, and plots each enabled channel
 * through TrimmedLine. The mouse handlers change IndexOffset, the number of samples between the
 * newest point and the right edge, and a non-zero touchx freezes rescaling during a drag. Layout
 * fields such as chart_x, chart_width, gridheight and yorigin are shared by the size handler, the
 * drawing code and the input handlers.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Input;
using Lormemex.Models;
using System.ComponentModel;

namespace Lormemex.UserControls
{
    /// <summary>
    /// GraphControl.xaml
    /// </summary>
    public partial class GraphControl : UserControl, INotifyPropertyChanged
    {
        GraphInterval interval;

        private string label_XAxis = "", label_YAxis = "";
        private int _xAxisTextOffset = 10, _yAxisTextOffset = 10;

        /// <summary>
        /// Backing field for DragResetEnabled, which Update sets to whether IndexOffset is
        /// non-zero, that is, whether the view is scrolled back from the newest sample.
        /// </summary>
        bool dragResetEnabled;

        /// <summary>
        /// Optional callbacks. GetUnitString supplies the unit suffix for the y labels and the y
        /// title. UnitsFormat converts each stored value before it is scaled and plotted. When a
        /// callback is null, raw values are used and no unit is shown.
        /// </summary>
        public GetUnitStringDelegate GetUnitString;
        public UnitsFormatDelegate UnitsFormat;
        public UnitsFormatDiffDelegate UnitsFormatDiff;

        /// <summary>
        /// Per-channel arrays, always six long; index ch selects the same channel here and in a
        /// GraphPoint's Status and PointValue. _PointEnabled removes a channel from both scaling
        /// and plotting.
        /// </summary>
        private float[] _PointMax;
        private float[] _PointMin;
        private bool[] _PointEnabled;
        private Brush[] _PointColour;

        /// <summary>
        /// Count of samples gathered into the draw buffer by the last UpdateDraw; the oldest
        /// sample's x position depends on it.
        /// </summary>
        private int graph_buffer_size;

        /// <summary>
        /// IndexOffset counts how many samples are skipped back from the newest one, so 0 shows
        /// live data. Time_n_1 holds the newest timestamp at the last offset change, so that time
        /// units that pass afterwards can be added to the offset to keep the same samples on
        /// screen.
        /// </summary>
        private int IndexOffset;
        private uint Time_n_1;

        private int x_Offset;
        /// <summary>
        /// x position of the last handled press or drag step; while it is non-zero UpdateDraw keeps
        /// the previous vertical scale.
        /// </summary>
        private int touchx;
        /// <summary>
        /// Lets a single Update redraw even though IndexOffset is non-zero; it is set after the
        /// user moves the view and cleared by that redraw.
        /// </summary>
        bool AllowUpdateWhenxOffsetNonZero;

        /// <summary>
        /// Pixel row of the value 0, which may lie far outside the chart; a value v is plotted at
        /// yorigin - v * gridheight / heightscale.
        /// </summary>
        private int yorigin;
        private int yorigin_n_1;

        /// <summary>
        /// Value step between neighbouring horizontal grid lines, in the units returned by
        /// UnitsFormat.
        /// </summary>
        private int heightscale;
        private int heightscale_n_1;

        /// <summary>
        /// chart_x and chart_width give the plot area's columns and chart_height its rows.
        /// gridwidth is the number of pixels per unit of PointTime, gridheight is the number of
        /// pixels between grid lines, and gridxorigin is the column of the newest sample.
        /// </summary>
        private int chart_x;
        private int chart_y;
        private int chart_height;
        private int chart_width;
        private int gridwidth;
        private int gridheight;
        private int gridheight_n_1;
        private int gridxorigin;
        private int y_axis_text_width;
        private int y_axis_text_width_n_1;
        private int text_height;
        private int right_border;
        private List<GraphPoint> graphpoints;

        private bool updateGraph;

        public GraphControl()
        {
            // Makes the control its own data context, so any binding in its markup reads its own
            // properties, such as DragResetEnabled and UpdateGraph, which raise PropertyChanged.
            this.DataContext = this;

            InitializeComponent();

            AllowUpdateWhenxOffsetNonZero = false;

            // All spacing is derived from the size of a time label in the font that
            // GetFormattedText uses for every text.
            FormattedText formattedTime = GetFormattedText("00:00:00");

            int timeWidth = (int)formattedTime.Width;

            // Ten sample steps span two time labels: a label 50 pixels wide gives a gridwidth of
            // 10, a right_border of 13, and time labels 100 pixels apart.
            gridwidth = (int)((float)timeWidth * 2 / 10);
            right_border = (timeWidth / 4) + 1;
            text_height = (int)formattedTime.Height;
            gridheight = text_height * 2;
            gridheight_n_1 = gridheight;
            IndexOffset = 0;
            touchx = 0;
            graph_buffer_size = 0;
            heightscale = 1;
            heightscale_n_1 = heightscale;

            // Before the first layout ActualHeight and ActualWidth are 0, so chart_height and
            // chart_width start negative and OnRender draws nothing until Grid_SizeChanged
            // recalculates them.
            chart_height = (int)this.ActualHeight - (text_height * 2) - (_xAxisTextOffset * 2);
            
            yorigin = ((chart_height / gridheight) / 2) * gridheight;
            yorigin_n_1 = yorigin;

            _PointMax = new float[6];
            _PointMin = new float[6];
            _PointEnabled = new bool[6];
            _PointColour = new Brush[6];

            // Every channel starts enabled.
            for (int i = 0; i < 6; i++)
            {
                _PointMax[i] = 1e38f;
                _PointMin[i] = -1e38f;
                _PointEnabled[i] = true;
            }

            _PointColour[0] = Brushes.Red;
            _PointColour[1] = Brushes.Orange;
            _PointColour[2] = Brushes.Yellow;
            _PointColour[3] = Brushes.Lime;
            _PointColour[4] = Brushes.LightBlue;
            _PointColour[5] = Brushes.Magenta;

            y_axis_text_width = 0;
            y_axis_text_width_n_1 = 0;

            chart_width = (int)this.ActualWidth - y_axis_text_width - right_border - (_yAxisTextOffset * 2);
            
            // Place the chart x position just right of the y-axis text and its padding and also take into
            // account that the y-axis text width will not be calculated until the first draw and therefore
            // we cannot include it in the x-position calculation
            chart_x = y_axis_text_width + (_yAxisTextOffset * 2) + text_height;
            // The newest sample is drawn at gridxorigin, the last pixel column inside the plot
            // area.
            gridxorigin = chart_x + chart_width - 1;

            DragResetEnabled = false;
        }

        public GraphInterval Interval
        {
            set { interval = value; }
            get { return interval; }
        }

        public string L_XAxis
        {
            set { label_XAxis = value; }
            get { return label_XAxis; }
        }

        public string L_YAxis
        {
            set { label_YAxis = value; }
            get { return label_YAxis; }
        }

        /* To support UI binding, we need to enable the INotifyProperyChanged interface */
        public event PropertyChangedEventHandler PropertyChanged;

        /* For convenience, we will create our own class of this function */
        public void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public bool DragResetEnabled
        {
            set { dragResetEnabled = value; RaisePropertyChanged("DragResetEnabled"); }
            get { return dragResetEnabled; }
        }

        public List<GraphPoint> GraphPoints
        {
            set { graphpoints = value; }
            get { return graphpoints; }
        }

        public bool UpdateGraph
        {
            // Setting this only records a redraw request; the redraw itself happens in Update.
            set { updateGraph = value; RaisePropertyChanged("UpdateGraph"); }
            get { return updateGraph; }
        }

        public void EnablePoint(int index)
        {
            // Only indices below 6 reach the array; larger indices are ignored.
            if (index < 6)
            {
                _PointEnabled[index] = true;
            }
        }

        public void DisablePoint(int index)
        {
            if (index < 6)
            {
                _PointEnabled[index] = false;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Skips drawing while the plot area is 50 pixels or less in either direction, which
            // includes the negative sizes before layout.
            if (chart_height > 50 && chart_width > 50)
            {
                UpdateDraw(drawingContext);
            }

            base.OnRender(drawingContext);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Update all our variables with actual size
            chart_height = (int)this.ActualHeight - (text_height * 2) - (_xAxisTextOffset * 2);
            // Places the value 0 on a grid line about half way down, until the next data draw
            // rescales: with chart_height 300 and gridheight 40, 300 / 40 = 7, halved to 3, gives
            // row 120.
            yorigin = ((chart_height / gridheight) / 2) * gridheight;
            chart_width = (int)this.ActualWidth - y_axis_text_width - right_border - (_yAxisTextOffset * 2);
            // chart_x keeps its last value, so gridxorigin follows the new width at once.
            gridxorigin = chart_x + chart_width - 1;

            // Dispatcher.Invoke runs the invalidation synchronously on the application's UI
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(InvalidateVisual));
        }

        /// <summary>
        /// Redraws the whole chart. It gathers the visible samples newest first and fixes the scale
        /// and y origin unless a drag is in progress. It then draws the grid, the frame, the
        /// guidelines, the data lines, the time labels, the y labels and the titles, in that order.
        /// The grid must come first because RedrawGrid recalculates chart_x and chart_width, which
        /// the later steps clip against.
        /// </summary>
        protected void UpdateDraw(DrawingContext drawingContext)
        {
            int gridxstart = gridxorigin - (gridwidth * (graph_buffer_size - 1));
            // Number of sample spacings across the whole control, so up to sample_spacings + 1
            // newest samples are gathered; those left of chart_x are clipped when drawn.
            int sample_spacings = (int)this.ActualWidth / gridwidth;
            int i;
            int j = 0;

            // Reset the graph buffer size before we update
            graph_buffer_size = 0;

            // Scale the graph
            float max = -1e38f, min = 1e38f;

            // Update our graph local graph buffer first
            List<GraphPoint> graphpoints_buffer = new List<GraphPoint>();
            // The buffer is filled newest first, starting offset samples back: with 100 samples
            // and IndexOffset 5, buffer[0] is graphpoints[94].
            for (i = 0; i <= sample_spacings; i++)
            {
                if (graphpoints == null || i + IndexOffset >= graphpoints.Count)
                {
                    break;
                }

                graphpoints_buffer.Add(graphpoints[(graphpoints.Count - 1) - i - IndexOffset]);
                graph_buffer_size++;

                for (int ch = 0; ch < 6; ch++)
                {
                    // min and max cover only enabled channels whose status is "OK" and whose value
                    // is a number, so faulty readings do not stretch the scale.
                    if (_PointEnabled[ch] && string.Equals(graphpoints_buffer[i].Status[ch], "OK") && !float.IsNaN(graphpoints_buffer[i].PointValue[ch]))
                    {
                        max = Math.Max(graphpoints_buffer[i].PointValue[ch], max);
                        min = Math.Min(graphpoints_buffer[i].PointValue[ch], min);
                    }
                }
            }
            
            // max stays below min when no sample qualifies, for example when every channel is
            // disabled; the fallback gives a range of 2 around zero.
            if (max < min)
            {
                // Something went wrong, let's just set some sensible max/min values
                max = 1.0f;
                min = -1.0f;        
            }

            // Convert the temperature values to degrees or fahrenheit (or other future units)
            if (UnitsFormat != null)
            {
                max = UnitsFormat(max);
                min = UnitsFormat(min);
            }

            if (graph_buffer_size > 0)
            {
                if (touchx == 0) /* Don't update until the next render */
                {
                    /* Find the height scaling first */
                    while (true)
                    {
                        float range = max - min;

                        // To keep the vertical scale even we'll stick to increments of 10, 20 or 50
                        int[] scaling_factor = { 1, 2, 5 };
                        // Entry factor_index is the ratio from that step down to the next smaller
                        // step: 5 to 2 is 2.5, 2 to 1 is 2, 10 to 5 is 2.
                        float[] initial_grid_height_factor = { 2, 2, 2.5f };

                        // Finds the smallest step of the form 1, 2 or 5 times a power of ten that
                        // is at least the range. For min 18 and max 25, the range 7 passes 1, 2
                        // and 5 and stops at 10, with mult 10 and factor_index 0. A range below 1
                        // is raised to 1 and keeps heightscale 1.
                        int mult = 1;
                        int factor_index = 0;
                        heightscale = scaling_factor[factor_index];
                        while (true)
                        {
                            if (range < scaling_factor[factor_index])
                            {
                                range = scaling_factor[factor_index];
                                break;
                            }

                            if (range <= (scaling_factor[factor_index] * mult))
                            {
                                heightscale = (scaling_factor[factor_index] * mult);
                                break;
                            }

                            factor_index++;
                            if (factor_index > scaling_factor.Length - 1)
                            {
                                mult *= 10;
                                factor_index = 0;
                            }
                        }

                        // The height scale will determine the height, decrease (zoom in) until we would be left with 
                        // less than 2 grid spacings
                        gridheight = (int)((heightscale / range) * (chart_height - text_height));

                        // Each pass moves to the next smaller 1-2-5 step and divides gridheight by
                        // the same ratio, as long as the step stays at least 1 and lines stay two
                        // text heights apart. In the example, step and gridheight 10/408 become
                        // 5/204, then 2/81, then 1/40, and stop because the next step would be 0.
                        while (true)
                        {

                            int new_heightscale = (int)(heightscale / initial_grid_height_factor[factor_index]);
                            int new_gridheight = (int)(gridheight / initial_grid_height_factor[factor_index]);

                            if (new_heightscale > 0 && new_gridheight >= (2 * text_height))
                            {
                                heightscale = new_heightscale;
                                gridheight = new_gridheight;

                                factor_index--;
                                if (factor_index < 0)
                                {
                                    mult /= 10;
                                    factor_index = 2;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        /* Ensure we have enough spacing */
                        while ((chart_height - text_height) / gridheight < 3) { gridheight--; }

                        /* Calculate the y origin based on the scaled min/max */
                        float yorigin_temp = ((max - min) / 2) + min;
                        // Puts the middle of the data range at half the chart height: the middle
                        // value 21.5 times 40 / 1 is 860, so yorigin is 150 + 860 = 1010, and 21.5
                        // plots at row 1010 - 860 = 150.
                        yorigin_temp = (yorigin_temp / heightscale) * gridheight;
                        yorigin = (chart_height / 2) + (int)yorigin_temp;

                        break;
                    }
                }

                // Make sure our grid line doesn't overlap the x axis
                while (Math.Abs(yorigin % gridheight) < (text_height / 2 + 1))
                {
                    // Reduce it to the acceptable region
                    yorigin += 1;
                }

                // RedrawGrid runs before the frame and the data because it updates chart_x and
                // chart_width from the label widths.
                RedrawGrid(drawingContext);

                // Draw alignment sides
                drawingContext.DrawRectangle(null, new Pen(Brushes.LightGray, 3), new Rect(chart_x, 0, chart_width, chart_height));

                // Column of the oldest buffered sample; both loops below run once per buffered
                // sample, with j counting from the newest.
                gridxstart = gridxorigin - (gridwidth * (graph_buffer_size - 1));

                j = 0;
                for (i = gridxorigin; i >= gridxstart; i -= gridwidth)
                {
                    // x comes from the time difference to the newest sample rather than from j, so
                    // a gap in timestamps leaves a matching gap on screen: a sample 3 units older
                    // sits 3 * gridwidth left of gridxorigin.
                    int pixel_offset0 = (int)(graphpoints_buffer[0].PointTime - graphpoints_buffer[j].PointTime) * gridwidth;

                    // A guideline is drawn at each non-zero timestamp divisible by 10 and skipped
                    // when it would fall left of the plot area.
                    if (graphpoints_buffer[j].PointTime % 10 == 0 && graphpoints_buffer[j].PointTime != 0
                        && (gridxorigin - pixel_offset0) >= chart_x)
                    {
                        /* Draw a guideline every 10 seconds iif it is in the chart region*/
                        drawingContext.DrawLine(
                            new Pen(Brushes.LightGray, 1),
                            new System.Windows.Point(gridxorigin - pixel_offset0, 0),
                            new System.Windows.Point(gridxorigin - pixel_offset0, chart_height - 1));
                    }

                    // Every sample except the oldest gets a segment to the next older sample, j +
                    // 1, which exists because the loop ends at the oldest.
                    if (i != gridxstart)
                    {
                        /* Draw points, if one of the values is discontinuous use a dotted line */
                        int pixel_offset1 = (int)(graphpoints_buffer[0].PointTime - graphpoints_buffer[j + 1].PointTime) * gridwidth;

                        // Channels run from 5 down to 0, so channel 0 is drawn last and lies on
                        // top; a segment needs both ends to be "OK" and not NaN.
                        for (int ch = 5; ch >= 0; ch--)
                        {
                            if (_PointEnabled[ch] && string.Equals(graphpoints_buffer[j].Status[ch], "OK") && string.Equals(graphpoints_buffer[j + 1].Status[ch], "OK")
                                && !float.IsNaN(graphpoints_buffer[j].PointValue[ch]) && !float.IsNaN(graphpoints_buffer[j + 1].PointValue[ch]))
                            {
                                if (UnitsFormat == null)
                                {
                                    // Scaled values and old samples can fall outside the plot
                                    // area, so each segment is clipped by TrimmedLine.
                                    TrimmedLine(
                                    drawingContext,
                                    gridxorigin - pixel_offset0, yorigin - (int)(graphpoints_buffer[j].PointValue[ch] * gridheight / heightscale),
                                    gridxorigin - pixel_offset1, yorigin - (int)(graphpoints_buffer[j + 1].PointValue[ch] * gridheight / heightscale),
                                    _PointColour[ch]);
                                }
                                else
                                {
                                    TrimmedLine(
                                    drawingContext,
                                    gridxorigin - pixel_offset0, yorigin - (int)(UnitsFormat(graphpoints_buffer[j].PointValue[ch]) * gridheight / heightscale),
                                    gridxorigin - pixel_offset1, yorigin - (int)(UnitsFormat(graphpoints_buffer[j + 1].PointValue[ch]) * gridheight / heightscale),
                                    _PointColour[ch]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The oldest sample has no older neighbour, so each valid channel gets a
                        // one-pixel horizontal stub, drawn only when it lies inside the left edge.
                        if ((gridxorigin - pixel_offset0) >= chart_x)
                        {
                            for (int ch = 5; ch >= 0; ch--)
                            {
                                /* Last graph point, draw a horizontal line */
                                if (_PointEnabled[ch] && string.Equals(graphpoints_buffer[j].Status[ch], "OK") && !float.IsNaN(graphpoints_buffer[j].PointValue[ch]))
                                {
                                    if (UnitsFormat == null)
                                    {
                                        drawingContext.DrawLine(
                                                new Pen(_PointColour[ch], 1),
                                                new System.Windows.Point(gridxorigin - pixel_offset0, yorigin - (graphpoints_buffer[j].PointValue[ch] * gridheight / heightscale)),
                                                new System.Windows.Point(gridxorigin - pixel_offset0 - 1, yorigin - (graphpoints_buffer[j].PointValue[ch] * gridheight / heightscale)));
                                    }
                                    else
                                    {
                                        drawingContext.DrawLine(
                                                new Pen(_PointColour[ch], 1),
                                                new System.Windows.Point(gridxorigin - pixel_offset0, yorigin - (UnitsFormat.Invoke(graphpoints_buffer[j].PointValue[ch]) * gridheight / heightscale)),
                                                new System.Windows.Point(gridxorigin - pixel_offset0 - 1, yorigin - (UnitsFormat.Invoke(graphpoints_buffer[j].PointValue[ch]) * gridheight / heightscale)));
                                    }
                                }
                            }
                        }
                    }
                    j++;
                }

                j = 0;
                // Time labels sit 10 samples apart, matching the guideline spacing when timestamps
                // step by one.
                int label_spacing = 10 * gridwidth;
                int textx = gridxorigin - (label_spacing / 2);
                for (i = gridxorigin; i >= gridxstart; i -= gridwidth)
                {
                    int pixel_offset0 = (int)(graphpoints_buffer[0].PointTime - graphpoints_buffer[j].PointTime) * gridwidth;

                    if (graphpoints_buffer[j].PointTime % 10 == 0 && graphpoints_buffer[j].PointTime != 0 && (gridxorigin - pixel_offset0) >= chart_x)
                    {
                        string time_ss;
                        // PointTime is added as seconds to a fixed base and only the time of day
                        // is shown, so labels repeat every 86400 units.
                        System.DateTime time = new System.DateTime(1970, 1, 1).AddSeconds(graphpoints_buffer[j].PointTime);
                        time_ss = String.Format("{0:HH:mm:ss}", time);

                        FormattedText formattedText = GetFormattedText(time_ss);
                        uint half_width = (uint)(formattedText.Width / 2 + 1);
                        textx = gridxorigin - pixel_offset0 - (label_spacing / 2);
                        if (textx < chart_x)
                        {
                            // The x position reduces to gridxorigin - pixel_offset0 - half_width,
                            // which centres the label under its guideline.
                            drawingContext.DrawText(formattedText, new System.Windows.Point(chart_x + label_spacing / 2 - (chart_x - textx) - half_width, chart_height + _xAxisTextOffset));
                        }
                        else
                        {
                            drawingContext.DrawText(formattedText, new System.Windows.Point(chart_x + label_spacing / 2 - (chart_x - textx) - half_width, chart_height + _xAxisTextOffset));
                        }
                    }
                    j++;
                }

                DrawYAxisLabels(drawingContext);
                DrawAxisTitles(drawingContext);

                yorigin_n_1 = yorigin;
                heightscale_n_1 = heightscale;
                gridheight_n_1 = gridheight;
                y_axis_text_width_n_1 = y_axis_text_width;
            }
            else
            {
                // With no samples, the grid, frame and labels still draw from the current yorigin,
                // gridheight and heightscale.
                RedrawGrid(drawingContext);

                // Draw alignment sides
                drawingContext.DrawRectangle(null, new Pen(Brushes.LightGray, 3), new Rect(chart_x, 0, chart_width, chart_height));
                DrawYAxisLabels(drawingContext);
                DrawAxisTitles(drawingContext);
            }

        }

        private void DrawAxisTitles(DrawingContext drawingContext)
        {
            // Title for x axis
            string label;

            label = this.L_XAxis;

            FormattedText formattedText = GetFormattedText(label);

            // Drawn in the middle, below the x axis labels
            drawingContext.DrawText(formattedText, new Point(chart_x + (chart_width / 2) - (formattedText.Width / 2), chart_height + (_xAxisTextOffset * 2) + formattedText.Height));

            // Title for y axis
            label = this.L_YAxis;
            
            // The unit in parentheses is appended straight after the title with no space.
            if(GetUnitString != null)
            {
                label += "(" + GetUnitString() + ")";
            }

            formattedText = GetFormattedText(label);

            // Angle text by -90 degrees to aling with y-axis label
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = -90;
            drawingContext.PushTransform(rotateTransform);
            drawingContext.DrawText(formattedText, new Point(-((chart_height / 2) + (formattedText.Width / 2)), 0));

            // Remove transforms
            drawingContext.Pop();
        }

        /// <summary>
        /// Every label uses 12-point Arial in white with the current culture; the constructor's
        /// spacing is measured with these settings.
        /// </summary>
        public FormattedText GetFormattedText(string text)
        {
            FormattedText formattedText = new FormattedText(
                        text,
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface("Arial"),
                        12,
                        Brushes.White);

            return formattedText;
        }

        /// <summary>
        /// Walks the grid positions used by RedrawGrid, with value 0 at yorigin: first to the
        /// lowest line above the bottom, then upward one gridheight and one heightscale at a time.
        /// With yorigin 1010, gridheight 40, heightscale 1 and chart_height 300, the lowest line is
        /// row 290 with value 18, and the labels run from 18.0 up to 25.0 at row 10.
        /// </summary>
        private void DrawYAxisLabels(DrawingContext drawingContext)
        {
            string label;

            float temp = 0;
            int yorigintop = yorigin;
            while ((yorigintop + gridheight) < (chart_height - 1))
            {
                yorigintop += gridheight;
                temp -= heightscale;
            }

            while (yorigintop >= chart_height - 1)
            {
                yorigintop -= gridheight;
                temp += heightscale;
            }

            // Draw a label for each major increment up to the top of the graph
            while (yorigintop >= 0)
            {

                if (GetUnitString != null)
                {
                    label = String.Format("{0:F1}{1}", temp, GetUnitString());
                }
                else
                {
                    label = String.Format("{0:F1}", temp); 
                }

                FormattedText formattedText = GetFormattedText(label);
                uint half_height = (uint)(formattedText.Height / 2 + 1);

                // The x position leaves one text height of room for the rotated y title.
                if ((yorigintop - (gridheight / 2)) < 0)
                {
                    drawingContext.DrawText(formattedText, new System.Windows.Point(_yAxisTextOffset + formattedText.Height, yorigintop - half_height));
                }
                else
                {
                    // Position them in the middle of the line
                    drawingContext.DrawText(formattedText, new System.Windows.Point(_yAxisTextOffset + formattedText.Height, yorigintop - half_height));
                }

                yorigintop -= gridheight;
                temp += heightscale;
            }

        }

        /// <summary>
        /// Finds the lowest grid line inside the chart and measures the labels for the lowest and
        /// highest values to set y_axis_text_width. It then moves chart_x and chart_width to suit
        /// and draws grid lines from that lowest line up to row 0.
        /// </summary>
        private void RedrawGrid(DrawingContext drawingContext)
        {
            string label;

            float temp = 0;
            int yorigintop = yorigin;

            // Always keep the text footprint the same width on the x axis by keeping chart_width x-offset constant, this avoids graph stretching
            // when text size changes

                // find the widest text width
                    y_axis_text_width = 0;

                    // Find the lowest grid line within the chart
                    while ((yorigintop + gridheight) < (chart_height - 1))
                    {
                        yorigintop += gridheight;
                        temp -= heightscale;
                    }

                    while (yorigintop >= chart_height - 1)
                    {
                        yorigintop -= gridheight;
                        temp += heightscale;
                    }

                    float min = temp;
                    int lowest = yorigintop;

                    if (this.GetUnitString != null)
                    {
                        label = String.Format("{0:F1}{1}", min, this.GetUnitString());
                    }
                    else
                    {
                        label = String.Format("{0:F1}", min);
                    }

                    FormattedText formattedText = GetFormattedText(label);

                    y_axis_text_width = (int)formattedText.Width;

                    float max = temp;

                    // Steps up from the lowest line to the topmost one to get the largest label
                    // value.
                    while ((lowest - gridheight) >= 0)
                    {
                        lowest -= gridheight;
                        max += heightscale;
                    }

                    if (this.GetUnitString != null)
                    {
                        label = String.Format("{0:F1}{1}", max, this.GetUnitString());
                    }
                    else
                    {
                        label = String.Format("{0:F1}", max);
                    }

                    formattedText = GetFormattedText(label);

                    int width = (int)formattedText.Width;

                    // chart_x + chart_width works out to ActualWidth + text_height - right_border
                    // whatever the label width, so the right edge and gridxorigin stay put and
                    // only the left edge moves.
                    y_axis_text_width = width > y_axis_text_width ? width : y_axis_text_width;
                    chart_width = (int)this.ActualWidth - y_axis_text_width - right_border - (_yAxisTextOffset * 2);

                    // Place the chart x position just right of the y-axis text
                    chart_x = y_axis_text_width + (_yAxisTextOffset * 2) + text_height;

            // Redraw our grid lines
            while (yorigintop >= 0)
            {
                drawingContext.DrawLine(new Pen(Brushes.LightGray, 1), new System.Windows.Point(chart_x, yorigintop), new System.Windows.Point(chart_x + chart_width - 1, yorigintop));
                yorigintop -= gridheight;
            }
        }

        /// <summary>
        /// Draws a segment clipped to the plot area. xMin and xMax hold the row limits 0 to
        /// chart_height - 1 and are compared with y values; yMin and yMax hold the column limits
        /// and are compared with x values.
        /// </summary>
        private void TrimmedLine(DrawingContext drawingContext, int x0, int y0, int x1, int y1, Brush colour)
        {
            int xMin = 0;
            int xMax = chart_height - 1;
            int yMin = chart_x;
            int yMax = chart_x + chart_width - 1;

            // If coords in range, just draw the line
            if (y0 >= xMin && y0 <= xMax && 
                y1 >= xMin && y1 <= xMax &&
                x0 >= yMin && x0 <= yMax &&
                x1 >= yMin && x1 <= yMax )
            {
                drawingContext.DrawLine(
                                new Pen(colour, 1),
                                new System.Windows.Point(x0, y0),
                                new System.Windows.Point(x1, y1));
                return;
            }

            // If both coords outside, ignore line
            if ( (y0 < xMin && y1 < xMin) ||
                 (y0 > xMax && y1 > xMax) )
            {
                return;
            }

            if ( (x0 < yMin && x1 < yMin) ||
                 (x0 > yMax && x1 > yMax) )
            {
                return;
            }

            // If one of the two points is out of bounds, modify the line coords so they are within bound and draw the 
            // line anyway.
            int X0 = x0;
            int Y0 = y0;
            int X1 = x1;
            int Y1 = y1;

            if (X0 == X1)
            {
                // Draw a vertical line if its within range
                if (X0 < yMin) { return; }
            }
            else if (X0 < X1)
            {
                // The left end is moved onto column yMin, with its y found by Interp along the
                // same line: (40, 100) to (60, 200) with yMin 50 becomes (50, 150) to (60, 200).
                if (X0 < yMin) { Y0 = Interp(X0, Y0, X1, Y1, yMin); X0 = yMin; }

                // Clipping can leave both ends in the same column, so they are compared again
                // before interpolating, which keeps Interp from dividing by zero.
                if (X0 == X1)
                {
                    if (X0 > yMax) { return; } // Out of bounds, reject line
                }
                else if (X1 > yMax) { Y1 = Interp(X0, Y0, X1, Y1, yMax); X1 = yMax; }
            }
            else
            {
                // Mirror of the branch above, for a segment whose ends come in the other order.
                if (X1 < yMin) { Y1 = Interp(X0, Y0, X1, Y1, yMin); X1 = yMin; }

                if (X0 == X1)
                {
                    if (X0 > yMax) { return; } // Out of bounds, reject line
                }
                else if (X0 > yMax) { Y0 = Interp(X0, Y0, X1, Y1, yMax); X0 = yMax; }
            }

            // The x clipping can leave both ends past the same y edge
            if ( (Y0 < xMin && Y1 < xMin) ||
                 (Y0 > xMax && Y1 > xMax) )
            {
                return;
            }

            // The y pass repeats the x pass with the roles swapped, moving ends onto the row
            // limits and interpolating x from y.
            if (Y0 == Y1)
            {
                if (Y0 < xMin) { return; }
            }
            else if (Y0 < Y1)
            {
                if (Y0 < xMin) { X0 = Interp(Y0, X0, Y1, X1, xMin); Y0 = xMin; }

                if (Y0 == Y1)
                {
                    if (Y0 > xMax) { return; } // Out of bounds, reject line
                }
                else if (Y1 > xMax) { X1 = Interp(Y0, X0, Y1, X1, xMax); Y1 = xMax; }
            }
            else
            {
                if (Y1 < xMin) { X1 = Interp(Y0, X0, Y1, X1, xMin); Y1 = xMin; }

                if (Y0 == Y1)
                {
                    if (Y0 > xMax) { return; } // Out of bounds, reject line
                }
                else if (Y0 > xMax) { X0 = Interp(Y0, X0, Y1, X1, xMax); Y0 = xMax; }
            }

            // Plot the modified line
            drawingContext.DrawLine(
                                new Pen(colour, 1),
                                new System.Windows.Point(X0, Y0),
                                new System.Windows.Point(X1, Y1));
        }

        /// <summary>
        /// Evaluates the straight line through (a0, b0) and (a1, b1) at a and truncates the result
        /// to an int; callers only call it with a0 different from a1, so (40, 100), (60, 200) at 50
        /// gives 150.
        /// </summary>
        private int Interp(int a0, int b0, int a1, int b1, int a)
        {
            // Basic y = mx + c
            float m = (float)(b1 - b0) / (a1 - a0);
            float c = b0 - (m * a0);

            return (int)((m * a) + c);
        }

        public void Update()
        {
            // A redraw needs UpdateGraph to be set; while the view is scrolled back, only one
            // redraw is allowed after each user move.
            if (UpdateGraph) 
            {
                if (IndexOffset == 0 || AllowUpdateWhenxOffsetNonZero) // Block updates when we're scrolling graph manually
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(InvalidateVisual));

                    AllowUpdateWhenxOffsetNonZero = false;
                }
            }

            if (IndexOffset != 0)
            {
                // DragResetEnabled follows IndexOffset on every call and raises PropertyChanged
                // each time.
                DragResetEnabled = true;
            }
            else
            {
                DragResetEnabled = false;
            }

            // Clears the field directly, so unlike the property setter no PropertyChanged is
            // raised.
            updateGraph = false;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Get the x,y coordinates of the mouse pointer.
            if (graphpoints != null && graphpoints.Count > 0)
            {
                // At least three samples are needed, the fewest the offset clamp keeps visible;
                // with fewer, the press does nothing and the mouse is not captured.
                if (graphpoints.Count < 3)
                {
                    return;
                }

                System.Windows.Point pt = e.GetPosition(this);
                // A non-zero touchx freezes vertical rescaling until the button is released; the
                // capture brings that release here even outside the control.
                touchx = (int)pt.X;
                CaptureMouse();

                // At the live view only the newest timestamp is recorded; when already scrolled,
                // the time units passed since the last change are added to IndexOffset first.
                if (IndexOffset == 0)
                {
                    /* Set the last time stamp */
                    GraphPoint gp = graphpoints[graphpoints.Count - 1];
                    Time_n_1 = gp.PointTime;
                }
                else
                {
                    /* update idx offset by time diff since last touch */

                    /* Set the last time stamp */
                    GraphPoint gp = graphpoints[graphpoints.Count - 1];
                    // Time units are added as a sample count, which keeps the shown samples in
                    // place when one sample arrives per unit: an offset of 5 with 3 new units
                    // becomes 8.
                    int elapsed = (int)(gp.PointTime - Time_n_1);

                    int newidx = IndexOffset + elapsed;

                    // Capping at Count - 3 keeps at least three samples on screen: with 10 samples
                    // the offset can reach 7, leaving indices 2, 1 and 0.
                    if (newidx > (graphpoints.Count - 3))
                    {
                        newidx = (graphpoints.Count - 3);
                    }

                    if (newidx < 0)
                    {
                        newidx = 0;
                    }

                    IndexOffset = newidx;

                    Time_n_1 = gp.PointTime;
                }
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            if (graphpoints != null && graphpoints.Count > 0)
            {
                // Same offset update as on press; the result is negative when fewer than three
                // samples exist or elapsed is negative enough, and then Reset returns to the live
                // view.
                GraphPoint gp = graphpoints[graphpoints.Count - 1];
                int elapsed = (int)(gp.PointTime - Time_n_1);
                int newidx = IndexOffset + elapsed;

                if (newidx > (graphpoints.Count - 3))
                {
                    newidx = (graphpoints.Count - 3);
                }

                if (newidx < 0)
                {
                    Reset();
                }
                else
                {
                    IndexOffset = newidx;
                    Time_n_1 = gp.PointTime;
                    // Clearing touchx lets the next draw rescale, and the flag lets the next
                    // Update redraw once despite the non-zero offset.
                    touchx = 0;

                    System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(InvalidateVisual));

                    AllowUpdateWhenxOffsetNonZero = true;
                }
            }

            base.OnMouseUp(e);
        }

        public void Reset()
        {
            // Returns to the live view: offset 0 and rescaling allowed.
            IndexOffset = 0;
            touchx = 0;

            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(InvalidateVisual));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (graphpoints != null )
            {
                if (e.LeftButton == MouseButtonState.Pressed && graphpoints.Count > 0)
                {
                    System.Windows.Point pt = e.GetPosition(this);
                    int delta_x= (int)pt.X - touchx;
                    // Nothing changes until the pointer has moved at least one sample step from
                    // touchx.
                    if (delta_x >= gridwidth || delta_x <= -gridwidth)
                    {
                        /* Set the last time stamp */
                        GraphPoint gp = graphpoints[graphpoints.Count - 1];
                        int elapsed = (int)(gp.PointTime - Time_n_1);

                        // Integer division truncates toward zero, and touchx is then set to the
                        // pointer, so leftover pixels are dropped: dragging 25 pixels right with
                        // gridwidth 10 adds 2 to the offset, showing older samples, and the other
                        // 5 pixels are lost.
                        int newidx = (delta_x / gridwidth) + IndexOffset + elapsed;

                        if (newidx > (graphpoints.Count - 3))
                        {
                            newidx = (graphpoints.Count - 3);
                        }

                        if (newidx < 0)
                        {
                            newidx = 0;
                        }

                        // Redraws only when the move survived the clamping, so dragging past
                        // either end of the data does not keep invalidating.
                        if (newidx != IndexOffset + elapsed)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                new Action(InvalidateVisual));

                            AllowUpdateWhenxOffsetNonZero = true;
                        }

                        IndexOffset = newidx;
                    
                        Time_n_1 = gp.PointTime;
                        touchx= (int)pt.X;
                    }
                }
            }

            base.OnMouseMove(e);
        }

    }

    // Extras for formatting and supporting multi channel units
    public delegate String GetUnitStringDelegate();
    /// <summary>
    /// UpdateDraw passes max, min and every plotted value through this, so heightscale and the y
    /// labels are in its output units.
    /// </summary>
    public delegate float UnitsFormatDelegate(float temp);
    public delegate float UnitsFormatDiffDelegate(float temp0, float temp1);

}
