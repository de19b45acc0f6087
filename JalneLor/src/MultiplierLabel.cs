/*
 * Stacked row label whose row index times height gives its top offset; for example, height 20 and
 * index 3 give top 60. The extra pixel of height makes the 1-pixel light grey borders of
 * neighbouring rows overlap into one line.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace JalneLor
{
    class MultiplierLabel : Label
    {
        public MultiplierLabel(double height, int index, string content)
        {
            this.Height = height + 1;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.Margin = new Thickness(0, index * height, 0, 0);
            this.Padding = new Thickness(4, 0, 0, 0);
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.Content = content;

            this.BorderThickness = new Thickness(1);
            this.BorderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xEE, 0xEE, 0xEE));
        }
    }
}
