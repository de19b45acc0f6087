/*
 * Transparent bordered box marking a scaled object in the preview.
 */
using System;
using bPACEx4DORRAVEL;
using System.Windows;
using System.Windows.Controls;

using bpaccable;

namespace JalneLor
{
    class ObjectLabel : Label
    {
        private const double minHeight = 16;

        public ObjectLabel(double marginLeft, double marginTop, double width, double height)
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            // Objects shorter than 16 pixels are raised to 16 and moved up by half the difference,
            // so they stay centred. For example, height 10 at top 50 becomes height 16 at top 47.
            this.Margin = new Thickness(marginLeft, marginTop -
                Math.Max((minHeight - height) / 2.0, 0), 0, 0);
            this.Padding = new Thickness(0);
            this.Width = width;
            this.Height = Math.Max(height, minHeight);

            this.BorderThickness = Const.THICKNESS_PREVIEW_OBJ_NORMAL;
            this.BorderBrush = Const.BRUSH_PREVIEW_OBJ_NORMAL;
        }
    }
}
