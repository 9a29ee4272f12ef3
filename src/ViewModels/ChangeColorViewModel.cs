/*
 * Backs the colour dialog with four ARGB properties that recolour either the canvas background or
 * one wire as soon as any of them changes. The constructor used sets the mode: the one-argument
 * form edits the background, and the other sets isLine and edits wire listcl[Id] at port Com.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Drag2.ViewModels
{
    public class ChangeColorViewModel
    {
        private CustomCanvas canvas;
        private List<ControlLine> listcl;
        private int Id;
        private int Com;
        private bool isLine;
        private double a, r, g, b;

        public ChangeColorViewModel(CustomCanvas canvas)
        {
            this.canvas = canvas;
            // Background must be a SolidColorBrush for this cast to succeed.
            SetStart(((SolidColorBrush)canvas.Background).Color);
        }

        public ChangeColorViewModel(CustomCanvas canvas, List<ControlLine> listcl, int Id, int Com)
        {
            this.canvas = canvas;
            this.listcl = listcl;
            this.Id = Id;
            this.Com = Com;
            isLine = true;
            // The wire's brush is found at the index its ListPointPoint entry has in the canvas's
            // listPoint.
            SetStart(canvas.listBrush[canvas.listPoint.IndexOf(listcl[Id].ListPointPoint[Com])].Color);
        }

        public double A
        {
            get { return a; }
            set
            {
                a = value;
                Apply();
            }
        }

        public double R
        {
            get { return r; }
            set
            {
                r = value;
                Apply();
            }
        }

        public double G
        {
            get { return g; }
            set
            {
                g = value;
                Apply();
            }
        }

        public double B
        {
            get { return b; }
            set
            {
                b = value;
                Apply();
            }
        }

        private void SetStart(Color color)
        {
            // Fields are set directly rather than through the setters, so loading the starting
            // colour applies nothing.
            a = color.A;
            r = color.R;
            g = color.G;
            b = color.B;
        }

        private void Apply()
        {
            // Fractional values are truncated when cast to bytes, so 127.9 becomes 127.
            SolidColorBrush brush = new SolidColorBrush(Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
            if (!isLine)
            {
                canvas.Background = brush;
                return;
            }
            ControlLine cl = listcl[Id];
            cl.solidColorBrushx[Com] = brush;
            cl.IsChangeColor[Com] = true;
            // The same index locates the brush and its changed flag in the canvas lists, and
            // InvalidateVisual makes the canvas redraw with them.
            int index = canvas.listPoint.IndexOf(cl.ListPointPoint[Com]);
            canvas.listBrush[index] = brush;
            canvas.isCgColor[index] = true;
            canvas.InvalidateVisual();
        }
    }
}
