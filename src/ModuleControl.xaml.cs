/*
 * Builds one module box for a given kind and id, and takes its ports from the Ellipses in its
 * grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LineLib;

namespace Drag2
{
    public partial class ModuleControl : UserControl
    {
        public ComType Kind;
        //端口，索引即com
        public List<Ellipse> Ports;

        public ModuleControl(ComType kind, int id)
        {
            InitializeComponent();
            Kind = kind;
            // The id goes on the control, its grid and its thumb, because MainWindow reads it from
            // menus, port parents and drags.
            Tag = id;
            grid.Tag = id;
            thumb.Tag = id;
            caption.Text = kind.ToString();
            // Ports keep the grid's child order, which fixes each com. Outputs sit on the right
            // edge and inputs on the left.
            Ports = grid.Children.OfType<Ellipse>().ToList();
            foreach (Ellipse port in Ports)
            {
                port.Fill = FinalConst.GetColor((int)kind);
                port.HorizontalAlignment = kind == ComType.Output ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            }
        }
    }
}
