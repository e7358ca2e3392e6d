using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FluxJpeg.Core;
using FluxJpeg.Core.Encoder;

namespace BrainYogaJournal.Helpers
{
    public static class FJCoreHelper
    {
        /// <summary>
        /// JPEG quality, from 0 to 100.
        /// </summary>
        private const int jpegQuality = 90;

        /// <summary>
        /// Renders the element to a bitmap and writes it as a JPEG to a file that the user chooses.
        /// It must be called from a user's click, as Silverlight opens the save dialog only then.
        /// </summary>
        public static void SaveToImage(UIElement element)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "JPEG (*.jpg)|*.jpg";
            dialog.DefaultExt = "jpg";
            if (dialog.ShowDialog() != true)
                return;

            WriteableBitmap bitmap = new WriteableBitmap(element, null);
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            byte[][,] raster = new byte[3][,];
            for (int channel = 0; channel < 3; channel++)
                raster[channel] = new byte[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each pixel is an ARGB int.
                    int pixel = bitmap.Pixels[y * width + x];
                    raster[0][x, y] = (byte)(pixel >> 16);
                    raster[1][x, y] = (byte)(pixel >> 8);
                    raster[2][x, y] = (byte)pixel;
                }
            }

            ColorModel model = new ColorModel();
            model.colorspace = ColorSpace.RGB;
            using (Stream stream = dialog.OpenFile())
            {
                new JpegEncoder(new FluxJpeg.Core.Image(model, raster), jpegQuality, stream).Encode();
            }
        }
    }
}
