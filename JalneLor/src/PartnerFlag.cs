/*
 * Square 18-pixel badge showing "1" in white, placed at the top-right corner of an object label.
 * It is red for the first object and blue for all others.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace JalneLor
{
    class PartnerFlag : Label
    {
        public readonly int labelSize = 18;
        public PartnerFlag(int idxObject, double lfLeft, double lfTop)
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            this.Width = labelSize;
            this.Height = labelSize;
            // lfLeft is the label's right edge. The badge starts 17 pixels left of it, so with
            // lfLeft 110 it spans from 93 to 111 and overlaps the border by one pixel.
            this.Margin = new Thickness(lfLeft - labelSize + 1, lfTop, 0, 0);
            this.Padding = new Thickness(0);
            this.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.FontSize = 10;
            this.Content = "1";
            if (idxObject == 0)
            {
                this.Background = new SolidColorBrush(Colors.Red);
            }
            else
            {
                this.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x55, 0xFF));
            }
            this.Foreground = new SolidColorBrush(Colors.White);
        }
    }
}
