using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Alchemy.Helpers
{
    public static class WPFHelper
    {
        /// <summary>
        /// The size that the text takes in a TextBlock of that font; a TextBlock measures itself as
        /// soon as its text is set.
        /// </summary>
        public static Size GetTextBlockSize(string text, string fontFamily, double fontSize)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.FontFamily = new FontFamily(fontFamily);
            textBlock.FontSize = fontSize;
            textBlock.Text = text;
            return new Size(textBlock.ActualWidth, textBlock.ActualHeight);
        }
    }
}
