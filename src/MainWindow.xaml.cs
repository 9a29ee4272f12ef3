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
        public delegate void updateDo2(Control ctl, out string TypeControl, out int MaxCom, out int ControlType,
            out ComType[] comType, out int Id);

        //控件的集合，索引即控件的Id
        public static List<ControlLine> List_ControlLine = new List<ControlLine>();
        //选中线的控制点
        public List<Thumb> ListRec = new List<Thumb>();

        public MainWindow()
        {
            InitializeComponent();
            FinalConst.fdo2 = UpdateDo2;
        }

        private void UpdateDo2(Control ctl, out string TypeControl, out int MaxCom, out int ControlType,
            out ComType[] comType, out int Id)
        {
            ModuleControl module = (ModuleControl)ctl;
            TypeControl = module.Kind.ToString();
            MaxCom = module.Ports.Count;
            ControlType = module.Kind == ComType.Output ? 0 : 1;
            comType = Enumerable.Repeat(module.Kind, MaxCom).ToArray();
            Id = (int)module.Tag;
        }

        private void AddOutput_Click(object sender, RoutedEventArgs e)
        {
            AddModule(ComType.Output, FinalConst.MaAX_OUTPUT_Module, 40);
        }

        private void AddInput_Click(object sender, RoutedEventArgs e)
        {
            AddModule(ComType.Input, FinalConst.MaAX_INPUT_Module, 500);
        }

        private void AddModule(ComType kind, int max, double left)
        {
            int count = List_ControlLine.Count(cl => cl.GetControlType() == kind.ToString());
            if (count >= max)
            {
                return;
            }
            ModuleControl module = new ModuleControl(kind, List_ControlLine.Count);
            Canvas.SetLeft(module, left);
            Canvas.SetTop(module, 10 + count * 100);
            module.thumb.DragDelta += thumb_DragDelta;
            canvas.Children.Add(module);
            List_ControlLine.Add(new ControlLine(module));
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
                ShowRec((IDCOM)line.Tag);
            }
            else if (e.OriginalSource == canvas && ListRec.Count > 0)
            {
                List_ControlLine[((IDCOMPOINT)ListRec[0].Tag).Id].ClearRec(canvas.Children, ListRec);
            }
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Ellipse port = e.OriginalSource as Ellipse;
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
                    if (otherId == id || List_ControlLine[otherId].isConnect(otherCom))
                    {
                        continue;
                    }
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
            if (cl.Count(com) > 0)
            {
                cl.ClearLine(com, canvas, ListRec, false);
            }
            Point s = PortCentre(id, com);
            Point t = PortCentre(otherId, otherCom);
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
        }

        private Point PortCentre(int id, int com)
        {
            Ellipse port = ((ModuleControl)List_ControlLine[id].GetControl()).Ports[com];
            return port.TranslatePoint(new Point(port.ActualWidth / 2, port.ActualHeight / 2), canvas);
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            int id = (int)((Thumb)sender).Tag;
            ControlLine cl = List_ControlLine[id];
            Control module = cl.GetControl();
            Canvas.SetLeft(module, Canvas.GetLeft(module) + e.HorizontalChange);
            Canvas.SetTop(module, Canvas.GetTop(module) + e.VerticalChange);
            canvas.UpdateLayout();
            for (int com = 0; com < cl.MaxCom; com++)
            {
                if (!cl.isConnect(com))
                {
                    continue;
                }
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
            cl.ClearRec(canvas.Children, ListRec);
            List<Point> points = cl.GetLinePointList(idcom.Com);
            for (int i = 0; i < points.Count; i++)
            {
                Thumb rec = new Thumb();
                rec.Width = 8;
                rec.Height = 8;
                rec.Tag = new IDCOMPOINT(idcom.Id, idcom.Com, i);
                Canvas.SetLeft(rec, points[i].X - 4);
                Canvas.SetTop(rec, points[i].Y - 4);
                Panel.SetZIndex(rec, 1);
                canvas.Children.Add(rec);
                ListRec.Add(rec);
            }
        }
    }
}
