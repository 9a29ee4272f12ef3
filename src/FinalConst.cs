/*
 * Shared constants and small data holders: module limits, the default line brush, an
 * index-to-brush lookup, and plain classes pairing a control Id with a Com value and optionally a
 * point index.
 */
using System.Windows.Media;

namespace Drag2
{
    public class FinalConst
    {
        /// <summary>
        /// Static delegate of MainWindow's ControlInfGetter type, reachable from anywhere through
        /// this class.
        /// </summary>
        public static MainWindow.ControlInfGetter getControlInf;
        public const int MAX_OUTPUT_Module = 6;
        public const int MAX_OUTPUT_Module_1 = 5;
        public const int MAX_INPUT_Module = 6;
        public const int MAX_INPUT_Module_1 = 5;

        public static int enter = 0;
        /// <summary>
        /// Default line colour; CustomCanvas builds its initial pen from it.
        /// </summary>
        public static SolidColorBrush LineColor = new SolidColorBrush(Color.FromArgb(255, 100, 116, 153));
        public const int LineWidth = 6;

        /// <summary>
        /// Index 0 gives red, 1 blue, and any other value, negatives included, white.
        /// </summary>
        public static SolidColorBrush GetColor(int index)
        {
            switch (index)
            {
                case 0:
                    return Brushes.Red;
                case 1:
                    return Brushes.Blue;
                default:
                    return Brushes.White;
            }
        }
    }

    /// <summary>
    /// Abstract base holding four flag arrays; none of them is allocated here.
    /// </summary>
    public abstract class Com
    {
        public bool[] IsClickCom;
        public bool[] IsChangeColor;
        public bool[] IsConnect;
        public bool[] isLockLine;
    }

    //a传递ID com传递连接控件的com
    class IDCOM
    {
        public int Id;
        public int Com;

        public IDCOM(int id, int com)
        {
            Id = id;
            Com = com;
        }
    }

    class IDCOMPOINT
    {
        public int Id;
        public int Com;
        public int Point; //第几个点

        public IDCOMPOINT(int id, int com, int point)
        {
            Id = id;
            Com = com;
            Point = point;
        }
    }
}
