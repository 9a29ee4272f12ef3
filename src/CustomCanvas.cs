/*
 * Custom WPF canvas that paints connection lines stored as point lists, each with its own colour
 * choice. OnRender walks every polyline and turns each interior point into a rounded corner made
 * of a LineSegment and an ArcSegment. It calls AddHops on vertical runs so they bulge around
 * horizontal runs of any line they cross. The lists listPoint, isCgColor, listColorIndex and
 * listBrush are indexed by line number and must be filled together before a redraw. The MyDrawLine
 * helpers draw single straight segments rather than paths.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;

namespace Drag2
{
    public class CustomCanvas : Canvas
    {
        /// <summary>
        /// One polyline per connection; OnRender reads point 0 as the start and expects at least
        /// two points, since the final AddHops call reads the point before the last.
        /// </summary>
        public List<List<Point>> listPoint = new List<List<Point>>();
        /// <summary>
        /// Custom brush per line, read only for lines whose isCgColor entry is true.
        /// </summary>
        public List<SolidColorBrush> listBrush = new List<SolidColorBrush>();

        /// <summary>
        /// Palette chosen by listColorIndex, so those indexes must stay within 0 to 5.
        /// </summary>
        public SolidColorBrush[] scb =
        {
            Brushes.LightPink, Brushes.Orange, Brushes.Green, Brushes.LightSalmon, Brushes.LightYellow, Brushes.DeepPink
        };

        /// <summary>
        /// Per-line flag, where true means listBrush and false means the palette; it needs an entry
        /// for every line in listPoint.
        /// </summary>
        public List<bool> isCgColor = new List<bool>();
        public List<int> listColorIndex = new List<int>();
        /// <summary>
        /// Palette index drawn in the blue highlight brush instead of its palette colour; at the
        /// initial 0, lines with index 0 get the highlight.
        /// </summary>
        public int moveId = 0;
        /// <summary>
        /// Hop radius, which is also how far AddHops stops before each crossing and rejoins after
        /// it.
        /// </summary>
        private const double pointmar = 8;
        /// <summary>
        /// Largest corner radius; a corner leg shorter than 20 shrinks it to half that leg.
        /// </summary>
        private const double rightangle = 10; //拐角
        private double pw = 3;
        private double p_p_mar = 0;
        private const double pointPointwidth = 3;

        /// <summary>
        /// Setting the width also sets p_p_mar to 8 minus it, so the value 3 used by the draw
        /// helpers gives a gap of 5.
        /// </summary>
        private double pointwidth
        {
            get { return pw; }
            set
            {
                pw = value;
                p_p_mar = 8 - pw;
            }
        }

        public Pen pen = new Pen(FinalConst.LineColor, 2);
        public Pen penBack = new Pen(Brushes.White, 2);

        static CustomCanvas()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomCanvas), new FrameworkPropertyMetadata(typeof(CustomCanvas)));
        }


        private double Longline = 0;
        private bool isdraw = true;
        /// <summary>
        /// Highlight colour for lines whose palette index equals moveId.
        /// </summary>
        private SolidColorBrush scb_Moveline = new SolidColorBrush(Color.FromArgb(255, 33, 150, 243));

        /// <summary>
        /// isdraw carries over between calls: an axis-aligned segment whose length equals 8 minus
        /// p_p_mar (3) sets it false, so the next axis-aligned call draws nothing and then resets
        /// the flag from its own length.
        /// </summary>
        private void MyDrawLine2(DrawingContext dc, Pen pen, Point p1, Point p2)
        {
            pointwidth = 3;

            pen.Freeze();
            penBack.Freeze();
            if (p1.X == p2.X)
            {
                if (isdraw)
                    dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
                if (System.Math.Abs(p1.Y - p2.Y) == 8 - p_p_mar)
                {
                    isdraw = false;
                }
                else
                {
                    isdraw = true;
                }
            }
            else if (p1.Y == p2.Y)
            {
                if (isdraw)
                    dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
                if (System.Math.Abs(p1.X - p2.X) == 8 - p_p_mar)
                {
                    isdraw = false;
                }
                else
                {
                    isdraw = true;
                }
            }
            else
            {
                // A diagonal always resets the flag, so a skip never carries past it.
                isdraw = true;

                // d and k convert Longline and the gap into equal X and Y offsets along a
                // 45-degree line.
                double d = Longline / System.Math.Sqrt(2);
                double k = p_p_mar / System.Math.Sqrt(2);
                // Only diagonals running left and down are drawn; other diagonal directions
                // produce nothing.
                if (p1.X > p2.X)
                {
                    if (p1.Y < p2.Y)
                    {
                        //左上角
                        if (isdraw)
                        {
                            // The first piece runs d along the diagonal from p1, then a gap of
                            // p_p_mar is left before the rest reaches p2.
                            dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p1.X - d, p1.Y + d));
                            dc.DrawLine(pen, new Point(p1.X - d - k, p1.Y + d + k), new Point(p2.X, p2.Y));
                        }
                        else
                        {
                            dc.DrawLine(pen, new Point(p1.X - d, p1.Y + d), new Point(p2.X, p2.Y));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Paints the whole segment in white, then overdraws it in the given pen with p_p_mar
        /// removed at its top or left end, so white shows there; e.g. (0,0) to (0,20) and (0,20) to
        /// (0,0) are both coloured only from y 5 to 20.
        /// </summary>
        private void MyDrawLine(DrawingContext dc, Pen pen, Point p1, Point p2)
        {
            pointwidth = 3;

            pen.Freeze();
            penBack.Freeze();
            dc.DrawLine(penBack, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
            if (p1.X == p2.X)
                if (p1.Y < p2.Y)
                {
                    dc.DrawLine(pen, new Point(p1.X, p1.Y + p_p_mar), new Point(p2.X, p2.Y));
                }
                else
                {
                    dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y + p_p_mar));
                }
            else if (p1.Y == p2.Y)
                if (p1.X < p2.X)
                {
                    dc.DrawLine(pen, new Point(p1.X + p_p_mar, p1.Y), new Point(p2.X, p2.Y));
                }
                else
                {
                    dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X + p_p_mar, p2.Y));
                }
            else
            {
                // Diagonals get no gap.
                dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
            }
        }

        /// <summary>
        /// Single segment in the given pen, with no white background and no gap.
        /// </summary>
        private void MyDrawLine3(DrawingContext dc, Pen pen, Point p1, Point p2)
        {
            pointwidth = 3;

            pen.Freeze();
            penBack.Freeze();
            dc.DrawLine(pen, new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            for (int v = 0; v < listPoint.Count; v++)
            {
                // Each line gets a new pen of width 1.5; a custom brush wins over the palette, and
                // a palette index equal to moveId wins over scb.
                if (isCgColor[v]) pen = new Pen(listBrush[v], 1.5);
                else
                {
                    int colorint = listColorIndex[v];
                    if (colorint == moveId)
                    {
                        pen = new Pen(scb_Moveline, 1.5);
                    }
                    else
                        pen = new Pen(scb[colorint], 1.5);
                }

                // WPF scales these dash lengths by the pen thickness.
                pen.DashStyle = new DashStyle(new List<double> {1.8, 1.9, 0.3}, 0);
                pen.DashCap = PenLineCap.Round;
                pen.Freeze();
                Path path = new Path();
                PathGeometry pathGeometry = new PathGeometry();
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = listPoint[v][0];

                //获取起始后右边的 点 如果在同一方向 异常值
                int flowLeftRight = 1;
                // flowLeftRight starts at 1 and keeps the value from the last corner, which the
                // final AddHops call uses as the direction of the last segment.
                for (int i = 1; i < listPoint[v].Count - 1; i++)
                {
                    // Incoming run vertical, outgoing horizontal: e is the outgoing X direction
                    // and flowLeftRight the incoming Y direction, with 1 meaning downward in
                    // screen coordinates.
                    if (listPoint[v][i].X == listPoint[v][i - 1].X) //垂直 水平
                    {
                        int e = (listPoint[v][i + 1].X >= listPoint[v][i].X) ? 1 : -1; //水平方向
                        flowLeftRight = listPoint[v][i].Y >= listPoint[v][i - 1].Y ? 1 : -1;
                        double squareRc = rightangle;
                        double k = System.Math.Abs(listPoint[v][i + 1].X - listPoint[v][i].X);
                        double p = System.Math.Abs(listPoint[v][i].Y - listPoint[v][i - 1].Y);
                        // Example: incoming (0,0) to (0,100), outgoing to (12,100): k is 12 so the
                        // radius is 6, the line stops at (0,94) and the arc ends at (6,100).
                        if (k < 20) squareRc = k / 2;
                        if (p < 20) squareRc = System.Math.Min(p / 2, squareRc);
                        // Hops along the vertical run are added before the corner's straight part,
                        // so they sit between the previous point and the corner.
                        AddHops(v, i, flowLeftRight, pointmar, pathFigure, dc);
                        SweepDirection sp;
                        // The sweep follows the turn: down then left, or up then right, is
                        // clockwise.
                        if ((flowLeftRight == 1 && e == -1) || (flowLeftRight == -1 && e == 1))
                            sp = SweepDirection.Clockwise;
                        else
                            sp = SweepDirection.Counterclockwise;
                        pathFigure.Segments.Add(new LineSegment(
                            new Point(listPoint[v][i].X, listPoint[v][i].Y + -flowLeftRight * squareRc), true));
                        pathFigure.Segments.Add(new ArcSegment(
                            new Point(listPoint[v][i].X + e * squareRc, listPoint[v][i].Y),
                            new Size(squareRc, squareRc), 0, false, sp, true));
                        //真实方向 垂直方向
                    }
                    else
                    {
                        // Incoming run horizontal, outgoing vertical; no hops are drawn on this
                        // horizontal run, and the arc ends squareRc past point i on the outgoing
                        // vertical.
                        double squareRc = rightangle;
                        flowLeftRight = listPoint[v][i + 1].Y >= listPoint[v][i].Y ? 1 : -1;
                        int e = (listPoint[v][i].X >= listPoint[v][i - 1].X) ? 1 : -1; //水平方向
                        double k = System.Math.Abs(listPoint[v][i + 1].Y - listPoint[v][i].Y);
                        double p = System.Math.Abs(listPoint[v][i].X - listPoint[v][i - 1].X);
                        // Here the incoming length caps the radius only when the outgoing length
                        // is at least 20.
                        if (k < 20) squareRc = k / 2;
                        else if (p < 20) squareRc = System.Math.Min(p / 2, squareRc);

                        SweepDirection sp;
                        if ((e == 1 && flowLeftRight == 1) || (flowLeftRight == -1 && e == -1))
                            sp = SweepDirection.Clockwise;
                        else
                            sp = SweepDirection.Counterclockwise;
                        //真实方向 水平方向
                        pathFigure.Segments.Add(new LineSegment(
                            new Point(listPoint[v][i].X - e * squareRc, listPoint[v][i].Y), true));
                        pathFigure.Segments.Add(new ArcSegment(
                            new Point(listPoint[v][i].X, listPoint[v][i].Y + squareRc * flowLeftRight),
                            new Size(squareRc, squareRc), 0, false, sp, true));
                    }
                }

                // When the last run is horizontal its Y window is empty, so AddHops adds nothing;
                // when it is vertical, hflow from the last corner matches its direction.
                AddHops(v, listPoint[v].Count - 1, flowLeftRight, pointmar, pathFigure, dc);
                pathFigure.Segments.Add(new LineSegment(
                    new Point(listPoint[v][listPoint[v].Count - 1].X, listPoint[v][listPoint[v].Count - 1].Y), true));

                pathGeometry.Figures.Add(pathFigure);
                dc.DrawGeometry(null, pen, pathGeometry);
            }
        }

        /// <summary>
        /// Inserts bumps into figure where the vertical run from point i-1 to point i of line k
        /// crosses a horizontal run of any line, including line k itself. A crossing counts when
        /// its Y lies inside the run shrunk by 16 (pointmar plus rightangle minus 2) at each end,
        /// and the run's X lies strictly between the horizontal's two X values.
        /// </summary>
        private void AddHops(int k, int i, int hflow, double mar, PathFigure figure, DrawingContext dc)
        {
            List<double> listCrossY = new List<double>();
            for (int m = 0; m < listPoint.Count; m++)
            {
                for (int g = 1; g < listPoint[m].Count; g++)
                {
                    double i1 = listPoint[m][g].X;
                    double i2 = listPoint[m][g - 1].X;
                    if (listPoint[m][g].Y == listPoint[m][g - 1].Y)
                    {
                        // hflow says which end is upper: for 1 the run goes down, so Y must exceed
                        // the start by more than 16 and fall more than 16 short of the end.
                        if ((hflow > 0 && listPoint[k][i - 1].Y + pointmar + rightangle - 2 < listPoint[m][g].Y &&
                             listPoint[k][i].Y - pointmar - rightangle + 2 > listPoint[m][g].Y) ||
                            (hflow < 0 && listPoint[k][i - 1].Y - pointmar - rightangle + 2 > listPoint[m][g].Y &&
                             listPoint[k][i].Y + pointmar + rightangle - 2 < listPoint[m][g].Y))
                        {
                            Debug.WriteLine("A");
                            if ((i1 > i2 && listPoint[k][i - 1].X < i1 && listPoint[k][i - 1].X > i2) ||
                                (i1 <= i2 && listPoint[k][i - 1].X > i1 && listPoint[k][i - 1].X < i2))
                            {
                                listCrossY.Add(listPoint[m][g].Y);
                            }
                        }
                    }
                }
            }

            // Crossings are sorted in travel order, so a downward run takes them by increasing Y.
            if (listCrossY.Count > 0)
            {
                if (hflow > 0)
                    listCrossY.Sort();
                else
                    listCrossY.Sort((a, b) => b.CompareTo(a));
                SweepDirection sp = hflow > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                // Each hop is two quarter arcs of radius mar; e.g. a run (50,0) to (50,200) going
                // down over a horizontal at y 100 gives a line to (50,92), an arc to (58,100),
                // then an arc back to (50,108).
                figure.Segments.Add(
                    new LineSegment(
                        new Point(listPoint[k][i].X, listCrossY[0] - hflow * mar),
                        true));

                figure.Segments.Add(new ArcSegment(new Point(listPoint[k][i].X + mar, listCrossY[0]),
                    new Size(mar, mar), 0, false, sp, true));
                if (listCrossY.Count == 1)
                    figure.Segments.Add(new ArcSegment(new Point(listPoint[k][i].X, listCrossY[0] + hflow * mar),
                        new Size(mar, mar), 0, false, sp, true));

                // Crossings more than 16 (two radii) apart get separate bumps; closer ones merge
                // by running straight at X plus mar between them, and the last crossing closes the
                // bump.
                for (int j = 1; j < listCrossY.Count; j++)
                {
                    if (System.Math.Abs(listCrossY[j] - listCrossY[j - 1]) > 16)
                    {
                        figure.Segments.Add(new ArcSegment(
                            new Point(listPoint[k][i].X, listCrossY[j - 1] + hflow * mar),
                            new Size(mar, mar), 0, false, sp, true));
                        figure.Segments.Add(new LineSegment(
                            new Point(listPoint[k][i].X, listCrossY[j] - hflow * mar),
                            true));
                        figure.Segments.Add(new ArcSegment(new Point(listPoint[k][i].X + mar, listCrossY[j]),
                            new Size(mar, mar), 0, false, sp, true));
                        if (j == listCrossY.Count - 1)
                            figure.Segments.Add(new ArcSegment(
                                new Point(listPoint[k][i].X, listCrossY[j] + hflow * mar),
                                new Size(mar, mar), 0, false, sp, true));
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(new Point(listPoint[k][i].X + mar, listCrossY[j]), true));

                        if (j == listCrossY.Count - 1)
                            figure.Segments.Add(new ArcSegment(
                                new Point(listPoint[k][i].X, listCrossY[j] + hflow * mar),
                                new Size(mar, mar), 0, false, sp, true));
                    }
                }
            }
        }
    }
}
