using System.Windows;
using System.Windows.Media;

namespace JalneLor
{
    public class Const
    {
        /// <summary>
        /// Set while the cable type is being changed, so the settings controls ignore the events
        /// that the change itself raises.
        /// </summary>
        public static bool bIsCableTypeChangedEvent = false;

        public static readonly Brush ATTRIBUTE_CTRL_BGCOLOR = Brushes.WhiteSmoke;
        public static readonly Brush BRUSH_PREVIEW_OBJ_NORMAL = Brushes.Gray;
        public static readonly Brush BRUSH_PREVIEW_OBJ_PRESSED = Brushes.Blue;
        public static readonly Thickness THICKNESS_PREVIEW_OBJ_NORMAL = new Thickness(1);
        public static readonly Thickness THICKNESS_PREVIEW_OBJ_WITH_BORDER = new Thickness(2);

        /// <summary>
        /// Library length units (1/1440 inch) in one inch and in one millimetre.
        /// </summary>
        public const double POINT_PER_INCH = bPACEx4DORRAVEL.Constant.DPI_PER_INCH;
        public const double POINT_PER_MM = bPACEx4DORRAVEL.Constant.DPI_PER_INCH / bPACEx4DORRAVEL.Constant.MM_PER_INCH;
    }
}
