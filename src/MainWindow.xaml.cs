using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LineLib;

namespace Drag2
{
    public partial class MainWindow : Window
    {
        public delegate void updateDo2(Control ctl, out string TypeControl, out int MaxCom, out int ControlType,
            out ComType[] comType, out int Id);

        //控件的集合，索引即控件的Id
        public static List<ControlLine> List_ControlLine = new List<ControlLine>();

        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
