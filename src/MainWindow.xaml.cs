/*
 * Hosts a canvas where input and output modules are added, dragged and wired together port to
 * port, with right-click menus on modules, lines and line bend handles. Each module's ControlLine
 * sits in the static List_ControlLine, and its index is the id carried in the Tags of the module,
 * its grid and its thumb. A wire is made in two mouse steps: pressing on a free port arms it, and
 * releasing on a free port of another module records the link on both ends and calls Route. Route
 * redraws a wire from the current port centres, so dragging a module and deleting one both reroute
 * through it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using LineLib;

namespace Drag2
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Signature of the callback stored in FinalConst.getControlInf, which lets other code read
        /// a control's port count, kind and id.
        /// </summary>
        public delegate void ControlInfGetter(Control ctl, out string TypeControl, out int MaxCom, out int ControlType,
            out ComType[] comType, out int Id);

        //控件的集合，索引即控件的Id
        public static List<ControlLine> List_ControlLine = new List<ControlLine>();
        //选中线的控制点
        public List<Thumb> ListRec = new List<Thumb>();

        public MainWindow()
        {
            InitializeComponent();
            // Registered when the window is built, and GetControlInf casts whatever control it is
            // given to ModuleControl.
            FinalConst.getControlInf = GetControlInf;
        }

        private void GetControlInf(Control ctl, out string TypeControl, out int MaxCom, out int ControlType,
            out ComType[] comType, out int Id)
        {
            ModuleControl module = (ModuleControl)ctl;
            TypeControl = module.Kind.ToString();
            MaxCom = module.Ports.Count;
            // ControlType is 0 for an Output module and 1 for an Input one, and comType repeats
            // the module's kind once per port, so three ports of an Output give [Output, Output,
            // Output].
            ControlType = module.Kind == ComType.Output ? 0 : 1;
            comType = Enumerable.Repeat(module.Kind, MaxCom).ToArray();
            // The id comes from the module's Tag, which is set to its list index when the module
            // is created.
            Id = (int)module.Tag;
        }

        private void AddOutput_Click(object sender, RoutedEventArgs e)
        {
            // Outputs stack in a column at x 40 and inputs at x 500.
            AddModule(ComType.Output, FinalConst.MAX_OUTPUT_Module, 40);
        }

        private void AddInput_Click(object sender, RoutedEventArgs e)
        {
            AddModule(ComType.Input, FinalConst.MAX_INPUT_Module, 500);
        }

        private void AddModule(ComType kind, int max, double left)
        {
            // Modules of this kind are counted by comparing GetControlType with the kind's name,
            // and at the limit the click does nothing. The count also sets the row, so the third
            // output (count 2) goes to top 10 + 2*100 = 210.
            int count = List_ControlLine.Count(cl => cl.GetControlType() == kind.ToString());
            if (count >= max)
            {
                return;
            }
            // The new id is the list's current length, so it equals the index the ControlLine gets
            // below.
            ModuleControl module = new ModuleControl(kind, List_ControlLine.Count);
            Canvas.SetLeft(module, left);
            Canvas.SetTop(module, 10 + count * 100);
            // Dragging goes through the module's own thumb, and the handler reads the id from the
            // thumb's Tag.
            module.thumb.DragDelta += thumb_DragDelta;
            module.ContextMenu = (ContextMenu)Resources["moduleMenu"];
            canvas.Children.Add(module);
            List_ControlLine.Add(new ControlLine(module));
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A port's parent grid carries the module id and the port's Tag its com, and only a
            // port for which isConnect is false is armed for completion on mouse-up.
            if (e.OriginalSource is Ellipse port)
            {
                ControlLine cl = List_ControlLine[(int)((Grid)port.Parent).Tag];
                if (!cl.isConnect((int)port.Tag))
                {
                    cl.IsClickCom[(int)port.Tag] = true;
                }
            }
            else if (e.OriginalSource is Line line)
            {
                // Clicking a line shows bend handles for the wire named by its IDCOM tag.
                ShowRec((IDCOM)line.Tag);
            }
            else if (e.OriginalSource == canvas && ListRec.Count > 0)
            {
                // A click on bare canvas removes the shown handles, using the owner id stored in
                // the first handle's tag.
                List_ControlLine[((IDCOMPOINT)ListRec[0].Tag).Id].ClearRec(canvas.Children, ListRec);
            }
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Ellipse port = e.OriginalSource as Ellipse;
            // Every armed port in every module is disarmed here, so releasing anywhere but a port,
            // or on a refused one, drops the pending wire.
            for (int id = 0; id < List_ControlLine.Count; id++)
            {
                ControlLine cl = List_ControlLine[id];
                for (int com = 0; com < cl.MaxCom; com++)
                {
                    if (!cl.IsClickCom[com])
                    {
                        continue;
                    }
                    cl.IsClickCom[com] = false;
                    if (port == null)
                    {
                        continue;
                    }
                    int otherId = (int)((Grid)port.Parent).Tag;
                    int otherCom = (int)port.Tag;
                    // Wiring a module to itself or to a port that is already connected is refused.
                    if (otherId == id || List_ControlLine[otherId].isConnect(otherCom))
                    {
                        continue;
                    }
                    // The link is recorded on both ends, each storing the other's com and id,
                    // before Route draws it from the armed side.
                    cl.SetConnectionInf(com, otherCom, otherId);
                    List_ControlLine[otherId].SetConnectionInf(otherCom, com, id);
                    Route(id, com);
                    cl.SetCom_Connect(com, List_ControlLine);
                }
            }
        }

        //按两端端口的位置重新画线
        public void Route(int id, int com)
        {
            ControlLine cl = List_ControlLine[id];
            int otherCom, otherId;
            cl.GetConnectionInf(com, out otherCom, out otherId);
            // Old segments for this com are cleared first, with the last argument false, and then
            // rebuilt from the two port centres.
            if (cl.Count(com) > 0)
            {
                cl.ClearLine(com, canvas, ListRec, false);
            }
            Point s = PortCentre(id, com);
            Point t = PortCentre(otherId, otherCom);
            // Ports at the same height get one segment. Otherwise three segments form a step whose
            // vertical part sits at the midpoint x, or at the first lock point's x when the wire
            // is locked. For example, s = (100, 50) and t = (300, 150) give (100,50)-(200,50),
            // (200,50)-(200,150) and (200,150)-(300,150).
            if (s.Y == t.Y)
            {
                cl.AddLinePoint(com, s.X, s.Y, t.X, t.Y);
            }
            else
            {
                double x = cl.GetLockLine(com) ? cl.ListLockPoint[com, 0].X : (s.X + t.X) / 2;
                cl.AddLinePoint(com, s.X, s.Y, x, s.Y);
                cl.AddLinePoint(com, x, s.Y, x, t.Y);
                cl.AddLinePoint(com, x, t.Y, t.X, t.Y);
            }
            cl.determineLine(com);
            cl.UpdateLineUI(com, canvas);
            // The line UI is rebuilt after the points are set, so the menu goes on the newly
            // created lines.
            foreach (Line line in cl.GetComLine(com))
            {
                line.ContextMenu = (ContextMenu)Resources["lineMenu"];
            }
        }

        private Point PortCentre(int id, int com)
        {
            Ellipse port = ((ModuleControl)List_ControlLine[id].GetControl()).Ports[com];
            // The port centre is mapped into canvas coordinates, so the result depends on the
            // current layout.
            return port.TranslatePoint(new Point(port.ActualWidth / 2, port.ActualHeight / 2), canvas);
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            int id = (int)((Thumb)sender).Tag;
            ControlLine cl = List_ControlLine[id];
            Control module = cl.GetControl();
            Canvas.SetLeft(module, Canvas.GetLeft(module) + e.HorizontalChange);
            Canvas.SetTop(module, Canvas.GetTop(module) + e.VerticalChange);
            // Layout is forced after the move so that PortCentre reads the new port positions
            // rather than stale ones.
            canvas.UpdateLayout();
            for (int com = 0; com < cl.MaxCom; com++)
            {
                if (!cl.isConnect(com))
                {
                    continue;
                }
                // Segments are kept on the end Route was called for. When this end holds none, the
                // wire is rerouted through the other end's id and com instead.
                if (cl.Count(com) > 0)
                {
                    Route(id, com);
                }
                else
                {
                    int otherCom, otherId;
                    cl.GetConnectionInf(com, out otherCom, out otherId);
                    Route(otherId, otherCom);
                }
            }
        }

        //显示线的拐点
        private void ShowRec(IDCOM idcom)
        {
            ControlLine cl = List_ControlLine[idcom.Id];
            // Handles already shown are cleared first, so only one wire's handles are visible at a
            // time.
            cl.ClearRec(canvas.Children, ListRec);
            List<Point> points = cl.GetLinePointList(idcom.Com);
            for (int i = 0; i < points.Count; i++)
            {
                // Each bend point gets an 8 by 8 thumb, centred on it by the 4 pixel offset and
                // raised to z-index 1 above the lines. Its tag adds the point's index to the
                // wire's id and com.
                Thumb rec = new Thumb();
                rec.Width = 8;
                rec.Height = 8;
                rec.Tag = new IDCOMPOINT(idcom.Id, idcom.Com, i);
                Canvas.SetLeft(rec, points[i].X - 4);
                Canvas.SetTop(rec, points[i].Y - 4);
                Panel.SetZIndex(rec, 1);
                rec.ContextMenu = (ContextMenu)Resources["recMenu"];
                canvas.Children.Add(rec);
                ListRec.Add(rec);
            }
        }

        //右键菜单所对应元素的Tag
        private object MenuTag(object sender)
        {
            // Opened events send the ContextMenu itself, while Click events send a MenuItem whose
            // Parent is the menu. Either way this returns the tag of the right-clicked element: an
            // IDCOM for a line, an IDCOMPOINT for a handle, or an int id for a module.
            ContextMenu menu = sender as ContextMenu ?? (ContextMenu)((MenuItem)sender).Parent;
            return ((FrameworkElement)menu.PlacementTarget).Tag;
        }

        private void lineMenu_Opened(object sender, RoutedEventArgs e)
        {
            IDCOM idcom = (IDCOM)MenuTag(sender);
            // Type 1, set by ArrowLine_Click, checks the first item, and type 2, set by
            // StraightLine_Click, checks the second.
            int type = List_ControlLine[idcom.Id].GetLineType(idcom.Com);
            ContextMenu menu = (ContextMenu)sender;
            ((MenuItem)menu.Items[0]).IsChecked = type == 1;
            ((MenuItem)menu.Items[1]).IsChecked = type == 2;
        }

        private void ArrowLine_Click(object sender, RoutedEventArgs e)
        {
            IDCOM idcom = (IDCOM)MenuTag(sender);
            List_ControlLine[idcom.Id].SetLineType(idcom.Com, 1, List_ControlLine);
        }

        private void StraightLine_Click(object sender, RoutedEventArgs e)
        {
            IDCOM idcom = (IDCOM)MenuTag(sender);
            List_ControlLine[idcom.Id].SetLineType(idcom.Com, 2, List_ControlLine);
        }

        private void LineColour_Click(object sender, RoutedEventArgs e)
        {
            IDCOM idcom = (IDCOM)MenuTag(sender);
            new ChangeColorWindow(canvas, List_ControlLine, idcom.Id, idcom.Com).ShowDialog();
        }

        private void DeleteLine_Click(object sender, RoutedEventArgs e)
        {
            IDCOM idcom = (IDCOM)MenuTag(sender);
            DeleteLine(idcom.Id, idcom.Com);
        }

        //删除线，两端的端口都空出来
        private void DeleteLine(int id, int com)
        {
            ControlLine cl = List_ControlLine[id];
            int otherCom, otherId;
            cl.GetConnectionInf(com, out otherCom, out otherId);
            ControlLine other = List_ControlLine[otherId];
            // Both ends are cleared with ClearLine's last argument true, unlike Route's false, and
            // both ends are unlocked.
            cl.ClearLine(com, canvas, ListRec, true);
            cl.SetLineLock(com, false);
            other.ClearLine(otherCom, canvas, ListRec, true);
            other.SetLineLock(otherCom, false);
        }

        private void recMenu_Opened(object sender, RoutedEventArgs e)
        {
            IDCOMPOINT point = (IDCOMPOINT)MenuTag(sender);
            ((MenuItem)((ContextMenu)sender).Items[0]).IsChecked = List_ControlLine[point.Id].GetLockLine(point.Com);
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            IDCOMPOINT point = (IDCOMPOINT)MenuTag(sender);
            // The handle's point index tells SetLockLine which bend to lock.
            List_ControlLine[point.Id].SetLockLine(point.Com, true, List_ControlLine, point.Point, canvas);
        }

        private void Unlock_Click(object sender, RoutedEventArgs e)
        {
            IDCOMPOINT point = (IDCOMPOINT)MenuTag(sender);
            ControlLine cl = List_ControlLine[point.Id];
            int otherCom, otherId;
            cl.GetConnectionInf(point.Com, out otherCom, out otherId);
            // The lock is cleared on both ends, so Route from either side no longer uses the
            // locked x.
            cl.SetLineLock(point.Com, false);
            List_ControlLine[otherId].SetLineLock(otherCom, false);
        }

        private void DeleteModule_Click(object sender, RoutedEventArgs e)
        {
            // Wires are deleted before the module is removed, while ids still match list indices.
            int id = (int)MenuTag(sender);
            ControlLine cl = List_ControlLine[id];
            for (int com = 0; com < cl.MaxCom; com++)
            {
                if (cl.isConnect(com))
                {
                    DeleteLine(id, com);
                }
            }
            canvas.Children.Remove(cl.GetControl());
            // RemoveAt shifts every later entry down by one, so removing id 1 leaves the old id 2
            // at index 1. Each remaining entry is then given the removed id through SubId, and
            // every wire still holding segments is rerouted by its c.Id.
            List_ControlLine.RemoveAt(id);
            foreach (ControlLine c in List_ControlLine)
            {
                c.SubId(id);
            }
            foreach (ControlLine c in List_ControlLine)
            {
                for (int com = 0; com < c.MaxCom; com++)
                {
                    if (c.Count(com) > 0)
                    {
                        Route(c.Id, com);
                    }
                }
            }
        }

        private void CanvasColour_Click(object sender, RoutedEventArgs e)
        {
            // Without line arguments the dialog edits the canvas background.
            new ChangeColorWindow(canvas).ShowDialog();
        }
    }
}
