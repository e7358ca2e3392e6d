// Stand-in for the FJCore JPEG library (FluxJpeg.Core), which no package registry serves. It takes
// the image as FJCoreHelper hands it over, but writes nothing: a JPEG encoder would outgrow its one
// caller, and the real library does that work.
using System.IO;

namespace FluxJpeg.Core
{
    public enum ColorSpace
    {
        RGB
    }

    public class ColorModel
    {
        public ColorSpace colorspace;
    }

    /// <summary>
    /// An image as colour channels, each indexed [x, y].
    /// </summary>
    public class Image
    {
        public Image(ColorModel colorModel, byte[][,] raster)
        {
            ColorModel = colorModel;
            Raster = raster;
        }

        public ColorModel ColorModel { get; private set; }
        public byte[][,] Raster { get; private set; }
    }
}

namespace FluxJpeg.Core.Encoder
{
    public class JpegEncoder
    {
        private Image image;
        private int quality;
        private Stream output;

        public JpegEncoder(Image image, int quality, Stream output)
        {
            this.image = image;
            this.quality = quality;
            this.output = output;
        }

        /// <summary>
        /// The real encoder writes the image to the stream as a JPEG of the given quality.
        /// </summary>
        public void Encode()
        {
        }
    }
}
