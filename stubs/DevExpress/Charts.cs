// Stand-in for DevExpress XtraCharts: a ChartControl that draws its line series itself (points
// spaced evenly by argument, values scaled to the largest), with tooltips from a ToolTipController.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum ViewType { Line, StackedLine, Bar, Point }
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime }
    public enum CrosshairContentShowMode { Default, Label, Legend }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values) { Argument = argument; Values = values; }
        public object Argument { get; }
        public double[] Values { get; }
    }

    public class LineMarkerOptions { public int Size { get; set; } = 6; }
    public class LineStyle { public int Thickness { get; set; } = 2; }

    public class SeriesViewBase : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LineSeriesView : SeriesViewBase
    {
        public LineMarkerOptions LineMarkerOptions { get; } = new LineMarkerOptions();
        public LineStyle LineStyle { get; } = new LineStyle();
    }

    /// <summary>
    /// A stacked view is drawn as a plain line, and its values are not stacked as in DevExpress.
    /// </summary>
    public class StackedLineSeriesView : LineSeriesView { }

    public class Series : ISupportInitialize
    {
        public Series() { }
        /// <summary>
        /// viewType is ignored and every series gets a LineSeriesView, whereas DevExpress creates
        /// the view that matches the given ViewType, such as a bar view for Bar.
        /// </summary>
        public Series(string name, ViewType viewType) { Name = name; View = new LineSeriesView(); }
        public string Name { get; set; }
        public SeriesViewBase View { get; set; }
        public ScaleType ArgumentScaleType { get; set; }
        public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SeriesTemplate
    {
        public DefaultBoolean CrosshairEnabled { get; set; }
        public DefaultBoolean CrosshairHighlightPoints { get; set; }
        public bool ShowInLegend { get; set; }
    }

    public class Axis { public string VisibleInPanesSerializable { get; set; } }

    public class Diagram : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class CrosshairOptions { public CrosshairContentShowMode ContentShowMode { get; set; } }
    public class Legend { public DefaultBoolean Visibility { get; set; } }
    public class ChartToolTipOptions { public bool ShowForPoints { get; set; } public bool ShowForSeries { get; set; } }

    public class ChartHitInfo
    {
        public object HitObject { get; internal set; }
        public bool InSeries { get; internal set; }
        public SeriesPoint SeriesPoint { get; internal set; }
    }

    /// <summary>The chart's series; a change redraws the chart (from any thread).</summary>
    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly List<Series> items = new List<Series>();
        private readonly ChartControl chart;
        internal SeriesCollection(ChartControl chart) { this.chart = chart; }
        public int Count => items.Count;
        public Series this[int index] { get { lock (items) return items[index]; } }
        public void Add(Series series) { lock (items) items.Add(series); chart.Redraw(); }
        public void Clear() { lock (items) items.Clear(); chart.Redraw(); }
        internal List<Series> Snapshot() { lock (items) return items.ToList(); }
        public IEnumerator<Series> GetEnumerator() => Snapshot().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ChartControl : Control, ISupportInitialize
    {
        private static readonly Color[] palette = { Color.SteelBlue, Color.OrangeRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple, Color.Teal, Color.Crimson, Color.Olive };
        private ToolTipController toolTipController;
        private List<(Series series, SeriesPoint point, PointF at)> drawn = new List<(Series, SeriesPoint, PointF)>();

        public ChartControl()
        {
            Series = new SeriesCollection(this);
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public SeriesCollection Series { get; }
        public Diagram Diagram { get; set; }
        /// <summary>
        /// Crosshair, legend and series template settings are only stored and OnPaint draws none of
        /// them, unlike DevExpress.
        /// </summary>
        public CrosshairOptions CrosshairOptions { get; } = new CrosshairOptions();
        public Legend Legend { get; } = new Legend();
        public SeriesTemplate SeriesTemplate { get; } = new SeriesTemplate();
        public DefaultBoolean ToolTipEnabled { get; set; }
        public ChartToolTipOptions ToolTipOptions { get; } = new ChartToolTipOptions();
        public Series[] SeriesSerializable { set { foreach (var s in value) Series.Add(s); } }
        public ToolTipController ToolTipController { get => toolTipController; set { toolTipController = value; value?.Attach(this); } }

        internal void Redraw()
        {
            if (IsHandleCreated && InvokeRequired) BeginInvoke(new Action(Invalidate));
            else Invalidate();
        }

        public ChartHitInfo CalcHitInfo(Point point, bool useTolerance)
        {
            var hit = new ChartHitInfo();
            // useTolerance is ignored, and a point counts as hit within a fixed 6 pixels on each
            // axis; HitObject is set to the series name, where DevExpress gives the Series object
            // itself.
            var near = drawn.Where(d => Math.Abs(d.at.X - point.X) <= 6 && Math.Abs(d.at.Y - point.Y) <= 6).ToList();
            if (near.Count > 0) { hit.InSeries = true; hit.HitObject = near[0].series.Name; hit.SeriesPoint = near[0].point; }
            return hit;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var all = Series.Snapshot().Where(s => s.Points.Count > 0).ToList();
            // ArgumentScaleType is ignored: arguments become strings spaced evenly in order of
            // first appearance, where a DevExpress numerical or date-time scale places points by
            // value.
            var arguments = all.SelectMany(s => s.Points.Select(p => p.Argument?.ToString())).Distinct().ToList();
            var area = new RectangleF(40, 10, Math.Max(1, Width - 60), Math.Max(1, Height - 40));
            g.DrawRectangle(Pens.Gray, area.X, area.Y, area.Width, area.Height);
            var result = new List<(Series, SeriesPoint, PointF)>();
            if (all.Count > 0)
            {
                double max = Math.Max(1, all.SelectMany(s => s.Points).Max(p => p.Values.FirstOrDefault()));
                g.DrawString(max.ToString(), Font, Brushes.Black, 2, area.Y);
                g.DrawString("0", Font, Brushes.Black, 2, area.Bottom - Font.Height);
                for (int i = 0; i < all.Count; i++)
                {
                    var view = all[i].View as LineSeriesView ?? new LineSeriesView();
                    var color = palette[i % palette.Length];
                    var points = all[i].Points.Select(p => (p, at: new PointF(
                        area.X + area.Width * (arguments.IndexOf(p.Argument?.ToString()) + 0.5f) / arguments.Count,
                        area.Bottom - (float)(area.Height * p.Values.FirstOrDefault() / max)))).ToList();
                    using (var pen = new Pen(color, view.LineStyle.Thickness))
                        if (points.Count > 1) g.DrawLines(pen, points.Select(p => p.at).ToArray());
                    using (var brush = new SolidBrush(color))
                        foreach (var p in points)
                        {
                            float r = view.LineMarkerOptions.Size / 2f;
                            g.FillEllipse(brush, p.at.X - r, p.at.Y - r, 2 * r, 2 * r);
                            result.Add((all[i], p.p, p.at));
                        }
                }
            }
            drawn = result;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
