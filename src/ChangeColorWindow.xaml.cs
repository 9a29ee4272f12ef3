/*
 * Dialog window that creates a ChangeColorViewModel, from the canvas alone or with a control-line
 * list plus Id and Com values, and sets it as the data context after InitializeComponent so the
 * XAML bindings resolve against it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Drag2.ViewModels;

namespace Drag2
{
    public partial class ChangeColorWindow : Window
    {
        public ChangeColorWindow(CustomCanvas canvas)
        {
            InitializeComponent();

            this.DataContext = new ChangeColorViewModel(canvas);
        }

        public ChangeColorWindow(CustomCanvas canvas, List<ControlLine> listcl, int Id,
            int Com)
        {
            InitializeComponent();

            this.DataContext = new ChangeColorViewModel(canvas, listcl, Id, Com);
        }

        private void border1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double x = e.GetPosition(this).X;
            double y = e.GetPosition(this).Y;
        }
    }
}
