/*
 * Shows one of five signal-strength images picked from a poor-signal reading. The constructor
 * fills the shared image array, ChangeMeterImages can replace it, and SetSignalStrength indexes
 * into it, with index 4 the best signal and 0 the worst.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Alchemy.Helpers;

namespace Alchemy.Hardware.Controls
{
    /// <summary>
    /// A control that indicates the quality of a signal
    /// </summary>
    public partial class SignalMeter : UserControl
    {
        protected Image[] images = new Image[5];

        public SignalMeter()
        {
            InitializeComponent();

            for (int i = 0; i < 5; i++)
            {
                images[i] = BitmapHelper.GetImageByWidth("/Alchemy.Silverlight.Controls;component/Icons/SignalMeter/signalStrength" + i + ".png", 100);
            }

            this.Loaded += new RoutedEventHandler(SignalMeter_Loaded);
        }

        /// <summary>
        /// Reads the first five URIs, so the array needs at least five, and shows index 4 at once.
        /// </summary>
        public void ChangeMeterImages(string[] uriToImages, int width)
        {
            for (int i = 0; i < 5; i++)
            {
                images[i] = BitmapHelper.GetImageByWidth(uriToImages[i], width);
            }
            this.meterImage.Source = images[4].Source;
        }

        private void SignalMeter_Loaded(object sender, RoutedEventArgs e)
        {
            // 255 falls to the final branch, so the meter starts at index 0.
            SetSignalStrength(255);
        }


        public void SetSignalStrength(int poorsignal)
        {
            int index;
            // Lower readings mean a better signal. For example, 30 gives index 4, 120 gives 2, 200
            // gives 1, and anything negative or above 200 gives 0.
            if (poorsignal < 200 && poorsignal >= 0)
                index = 4 - (poorsignal / 50) % 4;
            else if (poorsignal == 200)
                index = 1;
            else
                index = 0;
            this.meterImage.Source = images[index].Source;

        }
    }
}
