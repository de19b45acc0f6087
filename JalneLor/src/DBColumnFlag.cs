/*
 * Blue label with white text showing a database column name, aligned to the right edge at a given
 * top offset. Names wider than 50 pixels are cut off with an ellipsis. SetColumnName fills in the
 * text and sets the distance from the right edge.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace JalneLor
{
    class DBColumnFlag : Label
    {
        TextBlock textBlock = new TextBlock();
        public DBColumnFlag(double Y)
        {
            this.HorizontalAlignment = HorizontalAlignment.Right;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.Height = 20;
            this.Margin = new Thickness(0, Y, 0, 0);
            this.Padding = new Thickness(4, 0, 4, 0);
            this.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;           

            textBlock.MaxWidth = 50;
            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            textBlock.TextAlignment = TextAlignment.Center;

            this.AddChild(textBlock);            

            this.Background = new SolidColorBrush(Colors.Blue);
            this.Foreground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// A negative right is clamped to 0, so the flag never pushes past the container's right
        /// edge. The constructor's top offset is kept.
        /// </summary>
        public void SetColumnName(string strColumnName, double right)
        {
            if (right < 0)
                right = 0;

            textBlock.Text = strColumnName;            
            this.Margin = new Thickness(0, this.Margin.Top, right, 0);
        }
    }
}
