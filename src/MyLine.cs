/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LineLib;

namespace Drag2
{
    public class MyLine
    {
        public MyLine() { }
    }
}
