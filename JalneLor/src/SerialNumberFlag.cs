/*
 * 21x10 image marker placed at a given top-left margin. Its picture comes from the relative path
 * Resources/SerialNumberFlag.png.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JalneLor
{
    class SerialNumberFlag : Image
    {
        public SerialNumberFlag(double X, double Y)
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            this.Width = 21;
            this.Height = 10;
            this.Margin = new Thickness(X, Y, 0, 0);
            Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("Resources/SerialNumberFlag.png", System.UriKind.RelativeOrAbsolute));
        }
    }
}
