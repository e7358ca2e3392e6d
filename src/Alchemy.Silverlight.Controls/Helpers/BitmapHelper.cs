using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Alchemy.Helpers
{
    public static class BitmapHelper
    {
        /// <summary>
        /// An Image of the given width showing the image at a component URI, such as
        /// "/Assembly;component/Icons/a.png".
        /// </summary>
        public static Image GetImageByWidth(string uri, int width)
        {
            Image image = new Image();
            image.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
            image.Width = width;
            return image;
        }
    }
}
