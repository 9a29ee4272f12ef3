using System.Windows;

namespace Drag2
{
    public partial class App : Application
    {
    }
}
