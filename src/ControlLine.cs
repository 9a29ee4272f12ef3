/*
 * Tracks the connection lines attached to one WPF control, with one slot per port (com) up to
 * MaxCom, and keeps both ends of each line in step with the control at the other end. Each slot
 * holds transparent hit-test segments, the full polyline points registered with a CustomCanvas,
 * the interior bend points, the peer's index and port, a line type and up to four lock points.
 * AddLinePoint builds the segments, UpdateLineUI puts them on the canvas and turns them into point
 * lists, SetCom_Connect or determineLine makes them clickable, and ClearLine removes them. The
 * canvas keeps four parallel lists (points, brushes, color indexes and color flags). Every
 * register or remove step here changes all four together, so their indexes stay aligned.
 */
using LineLib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Drag2
{
    /// <summary>
    /// Every per-port array below is sized MaxCom in the constructor and indexed by the port number
    /// com.
    /// </summary>
    public class ControlLine : Com
    {
        /// <summary>
        /// Number of ports, filled by FinalConst.getControlInf in the constructor, and the length
        /// of every per-port array.
        /// </summary>
        public int MaxCom;
        public Control Controlx;
        private string TypeControl;
        //控件所对应的索引
        public int Id;
        //在任务栏中的类型
        public int ControlType;
        //用链表方式存储画的每条线
        public List<Line>[] list_line;
        private const int pointwidth = 1;
        /// <summary>
        /// Custom brush per port, used instead of FinalConst.LineColor when IsChangeColor is set
        /// for that port.
        /// </summary>
        public SolidColorBrush[] solidColorBrushx;
        //每条线各种的集合
        public List<Point>[] ListPointPoint;
        //哪个control控件与之相连
        public int[] ConnectCom;
        /// <summary>
        /// Index of the peer control in the shared ControlLine list, paired with ConnectCom, which
        /// gives the port on that peer.
        /// </summary>
        public int[] ConnectId;
        //线的类型为箭头型或直线型。1为箭头型，2为直线型。线所对应的类型
        public int[] LineType;
        //记录是否有点锁定
        public bool[][] pointIsLock;
        //不同种类的图形com类型不一样 
        public ComType[] comType;
        //点的集合
        public List<Point>[] ListPoint;
        //控制线锁定的时候，同步另一控件的线
        public Point[,] ListLockPoint;

        //属性，控制线锁定的时候，同步另一控件的线
        public Indexer<Point> ListLockPointX
        {
            // Indexing such as ListLockPointX[com, n] goes through the Indexer that IndexHelper
            // builds over ListLockPoint.
            get
            {
                return IndexHelper.GetIndexer<Point>(ListLockPoint);
            }
            set
            {
                int int1 = IndexHelper.GetInt1<Point>(ListLockPoint);
                int int2 = IndexHelper.GetInt2<Point>(ListLockPoint);
                // Writes the entry here and at the peer's matching port, found through ConnectId
                // and ConnectCom, so both ends hold the same lock point.
                ListLockPoint[int1, int2] = value[int1, int2];
                MainWindow.List_ControlLine[ConnectId[int1]].ListLockPoint[ConnectCom[int1], int2] = value[int1, int2];
            }
        }

        /// <summary>
        /// FinalConst.getControlInf must fill MaxCom before any array is allocated. Every port then
        /// starts unlocked, with four unlocked point slots and empty lists.
        /// </summary>
        public ControlLine(Control ctl)
        {
            //获取当前控件，就是多态线的其中一个面
            Controlx = ctl;
            //调用委托，获取该控件上的共同属性
            FinalConst.getControlInf(Controlx, out TypeControl, out MaxCom, out ControlType, out comType, out Id);
            //初始化各种数组空间
            IsClickCom = new bool[MaxCom];
            pointIsLock = new bool[MaxCom][];
            IsConnect = new bool[MaxCom];
            IsChangeColor = new bool[MaxCom];
            solidColorBrushx = new SolidColorBrush[MaxCom];
            ConnectCom = new int[MaxCom];
            ConnectId = new int[MaxCom];
            list_line = new List<Line>[MaxCom];
            //线所有的的点
            ListPointPoint = new List<Point>[MaxCom];
            //线的类型
            LineType = new int[MaxCom];
            //线是锁定的
            isLockLine = new bool[MaxCom];
            //点的的集合
            ListPoint = new List<Point>[MaxCom];
            //控制线锁定的时候，同步另一控件的线
            ListLockPoint = new Point[MaxCom, 4];
            for (int i = 0; i < MaxCom; i++)
            {
                isLockLine[i] = false;//线没有锁定
                pointIsLock[i] = new bool[4];
                // Four slots per port, so pointIsLock and ListLockPoint limit the lockable point
                // indexes to 0 through 3.
                for (int j = 0; j < 4; j++)
                {
                    pointIsLock[i][j] = false;
                    ListLockPoint[i, j] = new Point();
                }
                list_line[i] = new List<Line>();
                ListPointPoint[i] = new List<Point>();
                ListPoint[i] = new List<Point>();
            }
        }

        //删除控件后，索引大于maxId的控件索引减一
        public void SubId(int maxId)
        {
            // Only connected ports are shifted. Example: with maxId 3, a peer index of 5 becomes
            // 4, while 3 itself is left unchanged.
            for (int i = 0; i < MaxCom; i++)
            {
                if (isConnect(i) && ConnectId[i] > maxId)
                {
                    ConnectId[i]--;
                }
            }
            // The grid, control and thumb tags carry the index, so they are rewritten with the new
            // Id. FindName must find elements named grid and thumb, or the Tag assignments hit
            // null.
            if (Id > maxId)
            {
                Id--;
                Grid grid = Controlx.FindName("grid") as Grid;
                grid.Tag = Id;
                Controlx.Tag = Id;
                Thumb thumb = Controlx.FindName("thumb") as Thumb;
                thumb.Tag = Id;
            }
        }

        public string GetControlType()
        {
            return TypeControl;
        }

        //设置线的类型，同步另一控件
        public void SetLineType(int com, int type, List<ControlLine> ListControlLine)
        {
            // Writes the peer's matching port, then this one, so both ends draw the same type. The
            // port's peer must already be recorded.
            ListControlLine[ConnectId[com]].LineType[ConnectCom[com]] = type;
            LineType[com] = type;
        }

        public int GetLineType(int com)
        {
            return LineType[com];
        }

        //锁定线，并记录锁定的点
        public void SetLockLine(int com, bool islock, List<ControlLine> ListControlLine, int pointNum, CustomCanvas canvas)
        {
            // Both ends get the same lock flag and, further down, the same bend points, taken from
            // this end's segments in the same order.
            ControlLine other = ListControlLine[ConnectId[com]];
            int otherCom = ConnectCom[com];
            other.isLockLine[otherCom] = islock;
            isLockLine[com] = islock;
            ListPoint[com].Clear();
            // The port's point list must already be registered on the canvas, because the index
            // found here goes straight to RemoveAt on all four parallel lists.
            int index = canvas.listPoint.IndexOf(ListPointPoint[com]);
            canvas.listPoint.RemoveAt(index);
            canvas.listColorIndex.RemoveAt(index);
            canvas.isCgColor.RemoveAt(index);
            canvas.listBrush.RemoveAt(index);
            ListPointPoint[com].Clear();
            other.ListPoint[otherCom].Clear();
            // Bend points are the ends of every segment except the last. For example, three
            // segments give two bend points.
            for (int i = 0; i < list_line[com].Count - 1; i++)
            {
                ListPoint[com].Add(new Point((int)list_line[com][i].X2, (int)list_line[com][i].Y2));
                other.ListPoint[otherCom].Add(new Point((int)list_line[com][i].X2, (int)list_line[com][i].Y2));
            }
            // Needs at least one segment. The full list is the first start point plus every
            // segment end, each cast to int.
            ListPointPoint[com].Add(new Point((int)list_line[com][0].X1, (int)list_line[com][0].Y1));
            for (int i = 0; i < list_line[com].Count; i++)
            {
                ListPointPoint[com].Add(new Point((int)list_line[com][i].X2, (int)list_line[com][i].Y2));
            }
            if (IsChangeColor[com])
            {
                canvas.listBrush.Add(solidColorBrushx[com]);
                canvas.isCgColor.Add(true);
            }
            else
            {
                canvas.listBrush.Add(FinalConst.LineColor);
                canvas.isCgColor.Add(false);
            }
            canvas.listPoint.Add(ListPointPoint[com]);
            // On controls with Id above MAX_OUTPUT_Module_1, the color index is Id minus
            // MAX_OUTPUT_Module; otherwise it is the port number. moveId gets the same value.
            if (Id > FinalConst.MAX_OUTPUT_Module_1)
            {
                canvas.listColorIndex.Add(Id - FinalConst.MAX_OUTPUT_Module);
                canvas.moveId = Id - FinalConst.MAX_OUTPUT_Module;
            }
            else
            {
                canvas.listColorIndex.Add(com);
                canvas.moveId = com;
            }
            canvas.InvalidateVisual();

            List<Point> points = ListPoint[com];
            // Stores the chosen bend point and its neighbours in the lock slots of both ends, so
            // pointNum and every neighbour used must lie in 0 to 3. Example: with three bend
            // points and pointNum 1, slots 0, 1 and 2 are set.
            if (points.Count > 2)
            {
                if (pointNum == 0)
                {
                    ListLockPointX[com, pointNum] = points[pointNum];
                    ListLockPointX[com, pointNum + 1] = points[pointNum + 1];
                    other.ListLockPoint[otherCom, pointNum] = points[pointNum];
                    other.ListLockPoint[otherCom, pointNum + 1] = points[pointNum + 1];
                }
                else if (pointNum == points.Count - 1)
                {
                    ListLockPointX[com, pointNum] = points[pointNum];
                    ListLockPointX[com, pointNum - 1] = points[pointNum - 1];
                    other.ListLockPoint[otherCom, pointNum] = points[pointNum];
                    other.ListLockPoint[otherCom, pointNum - 1] = points[pointNum - 1];
                }
                else
                {
                    ListLockPointX[com, pointNum] = points[pointNum];
                    ListLockPointX[com, pointNum + 1] = points[pointNum + 1];
                    ListLockPointX[com, pointNum - 1] = points[pointNum - 1];
                    other.ListLockPoint[otherCom, pointNum] = points[pointNum];
                    other.ListLockPoint[otherCom, pointNum + 1] = points[pointNum + 1];
                    other.ListLockPoint[otherCom, pointNum - 1] = points[pointNum - 1];
                }
            }
            else
            {
                // With two or fewer bend points, only the first or the last point is handled.
                // pointNum 0 also reads points[1], so two bend points are needed there.
                if (pointNum == 0)
                {
                    ListLockPointX[com, pointNum] = points[pointNum];
                    ListLockPointX[com, pointNum + 1] = points[pointNum + 1];
                    other.ListLockPoint[otherCom, pointNum] = points[pointNum];
                    other.ListLockPoint[otherCom, pointNum + 1] = points[pointNum + 1];
                }
                else
                {
                    ListLockPointX[com, pointNum] = points[pointNum];
                    ListLockPointX[com, pointNum - 1] = points[pointNum - 1];
                    other.ListLockPoint[otherCom, pointNum] = points[pointNum];
                    other.ListLockPoint[otherCom, pointNum - 1] = points[pointNum - 1];
                }
            }
            // Only the chosen point is flagged as locked. Its neighbours are stored in
            // ListLockPoint but not flagged.
            pointIsLock[com][pointNum] = true;
            other.pointIsLock[otherCom][pointNum] = true;
        }

        public bool GetLockLine(int com)
        {
            return isLockLine[com];
        }

        /// <summary>
        /// Changes only this end and clears all four point locks of the port, whereas SetLockLine
        /// also updates the peer.
        /// </summary>
        public void SetLineLock(int com, bool isLock)
        {
            isLockLine[com] = isLock;
            for (int i = 0; i < 4; i++)
            {
                pointIsLock[com][i] = false;
            }
        }

        public Control GetControl()
        {
            return Controlx;
        }

        public bool isConnect(int com)
        {
            return IsConnect[com];
        }

        //记录与之相连的控件
        public void SetConnectionInf(int ownCom, int startCom, int startId)
        {
            // Marks only this end as connected; SetCom_Connect also marks the peer.
            ConnectCom[ownCom] = startCom;
            ConnectId[ownCom] = startId;
            IsConnect[ownCom] = true;
        }

        /// <summary>
        /// Relies on ConnectId and ConnectCom already being set, as SetConnectionInf does. It then
        /// makes this end's segments clickable.
        /// </summary>
        public void SetCom_Connect(int ownCom, List<ControlLine> ListControlLine)
        {
            IsConnect[ownCom] = true;
            ListControlLine[ConnectId[ownCom]].IsConnect[ConnectCom[ownCom]] = true;
            for (int i = 0; i < list_line[ownCom].Count; i++)
            {
                list_line[ownCom][i].IsHitTestVisible = true;
            }
        }

        public void GetConnectionInf(int ownCom, out int startCom, out int startId)
        {
            startCom = ConnectCom[ownCom];
            startId = ConnectId[ownCom];
        }

        //添加一段透明线，用于点击
        public void AddLinePoint(int com, double X1, double Y1, double X2, double Y2)
        {
            // The segment is transparent and not hit-testable until the connection is confirmed.
            // It is only stored here and reaches the canvas through UpdateLineUI.
            Line line = new Line();
            line.Stroke = Brushes.Transparent;
            line.StrokeThickness = FinalConst.LineWidth;
            line.IsHitTestVisible = false;
            Panel.SetZIndex(line, 0);
            line.X1 = X1;
            line.Y1 = Y1;
            line.X2 = X2;
            line.Y2 = Y2;
            list_line[com].Add(line);
        }

        public int Count(int com)
        {
            return list_line[com].Count;
        }

        //清除线和控制点
        public void ClearLine(int com, CustomCanvas canvas, List<Thumb> ListRec, bool setIsConnect)
        {
            // With setIsConnect false, the port keeps its connected flag while its drawing is
            // removed.
            if (setIsConnect)
            {
                IsConnect[com] = false;
            }
            // Iterates backwards so that removing entries does not skip any item.
            for (int i = list_line[com].Count - 1; i >= 0; i--)
            {
                canvas.Children.Remove(list_line[com][i]);
                list_line[com].Remove(list_line[com][i]);
            }
            // Every thumb in ListRec is removed from the canvas, and the caller's list is emptied.
            for (int i = ListRec.Count - 1; i >= 0; i--)
            {
                canvas.Children.Remove(ListRec[i]);
                ListRec.Remove(ListRec[i]);
            }
            // A port that is not registered (index -1) skips the canvas cleanup, and its
            // ListPointPoint is then left unchanged.
            int index = canvas.listPoint.IndexOf(ListPointPoint[com]);
            if (index != -1)
            {
                canvas.listPoint.RemoveAt(index);
                canvas.listBrush.RemoveAt(index);
                canvas.listColorIndex.RemoveAt(index);
                canvas.isCgColor.RemoveAt(index);
                ListPointPoint[com].Clear();
                canvas.InvalidateVisual();
            }
            ListPoint[com].Clear();
        }

        /// <summary>
        /// Removes the thumbs the same way ClearLine does, but from any children collection, and
        /// leaves the line itself alone.
        /// </summary>
        public void ClearRec(UIElementCollection UIChildren, List<Thumb> ListRec)
        {
            for (int i = ListRec.Count - 1; i >= 0; i--)
            {
                UIChildren.Remove(ListRec[i]);
                ListRec.Remove(ListRec[i]);
            }
        }

        public void setUpdate()
        {
        }

        //把线加到画布上，并重新记录线的点
        public void UpdateLineUI(int com, CustomCanvas canvas)
        {
            // The segments must not already belong to a panel, because a WPF element can have only
            // one parent. The IDCOM tag lets a clicked segment be traced back to this control and
            // port.
            for (int i = 0; i < list_line[com].Count; i++)
            {
                canvas.Children.Add(list_line[com][i]);
                list_line[com][i].Tag = new IDCOM(Id, com);
            }
            // Drops the old canvas entry, if any, before the rebuilt list is added again at the
            // end, which keeps all four lists aligned.
            int index = canvas.listPoint.IndexOf(ListPointPoint[com]);
            if (index != -1)
            {
                canvas.listPoint.RemoveAt(index);
                canvas.listBrush.RemoveAt(index);
                canvas.isCgColor.RemoveAt(index);
                canvas.listColorIndex.RemoveAt(index);
                ListPointPoint[com].Clear();
            }
            // Example: segments (0,0)-(10,0) and (10,0)-(10,20) give full points (0,0), (10,0),
            // (10,20) and the bend point (10,0). Coordinates are truncated to int.
            if (list_line[com].Count > 0)
                ListPointPoint[com].Add(new Point((int)list_line[com][0].X1, (int)list_line[com][0].Y1));
            for (int i = 0; i < list_line[com].Count; i++)
            {
                ListPointPoint[com].Add(new Point((int)list_line[com][i].X2, (int)list_line[com][i].Y2));
            }
            if (IsChangeColor[com])
            {
                canvas.listBrush.Add(solidColorBrushx[com]);
                canvas.isCgColor.Add(true);
            }
            else
            {
                canvas.listBrush.Add(FinalConst.LineColor);
                canvas.isCgColor.Add(false);
            }
            canvas.listPoint.Add(ListPointPoint[com]);
            if (Id > FinalConst.MAX_OUTPUT_Module_1)
            {
                canvas.listColorIndex.Add(Id - FinalConst.MAX_OUTPUT_Module);
                canvas.moveId = Id - FinalConst.MAX_OUTPUT_Module;
            }
            else
            {
                canvas.listColorIndex.Add(com);
                canvas.moveId = com;
            }
            canvas.InvalidateVisual();
            // ListPoint is appended to, not cleared, so it must be empty beforehand (ClearLine
            // empties it) or the bend points repeat.
            for (int i = 0; i < list_line[com].Count - 1; i++)
            {
                ListPoint[com].Add(new Point((int)list_line[com][i].X2, (int)list_line[com][i].Y2));
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this port.
        /// </summary>
        public List<Point> GetLinePointList(int com)
        {
            return ListPoint[com];
        }

        public Line GetLine(int com, int lineIndex)
        {
            return list_line[com][lineIndex];
        }

        /// <summary>
        /// Returns the live segment list, not a copy.
        /// </summary>
        public List<Line> GetComLine(int com)
        {
            return list_line[com];
        }

        /// <summary>
        /// Makes every segment of the port clickable without touching the connection flags.
        /// </summary>
        public void determineLine(int com)
        {
            for (int i = 0; i < list_line[com].Count; i++)
            {
                list_line[com][i].IsHitTestVisible = true;
            }
        }
    }
}
