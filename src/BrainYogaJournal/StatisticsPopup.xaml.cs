/*
 * Shows a pop-up listing the average, standard deviation and kurtosis of attention data and of
 * meditation data. The two-argument constructor runs the parameterless one first, so the XAML
 * parts exist before it fills attentionStack and meditationStack. Each stack gets one styled text
 * line per figure, in the order average, deviation, kurtosis.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrainYogaJournal.Localization;
using PersistenceLayer;

namespace BrainYogaJournal
{
    public partial class StatisticsPopup : ChildWindow
    {
        public StatisticsPopup()
        {
            InitializeComponent();

            this.MouseRightButtonDown += new MouseButtonEventHandler(StatisticsPopup_MouseRightButtonDown);
        }

        /// <summary>
        /// Swallows right-clicks inside the pop-up, so they are not passed further up the element
        /// tree.
        /// </summary>
        void StatisticsPopup_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public StatisticsPopup(StatisticalData attentionData, StatisticalData meditationData)
            : this()
        {
            TextBlock attentionWAvgTextBlock = new TextBlock();

            // The "F0" format rounds to a whole number, so a weighted average of 57.6 shows as 58.
            attentionWAvgTextBlock.Text = AppStrings.averageLabel + " " + attentionData.WeightedAverage.ToString("F0");
            // The style is looked up by key in the application resources; the as cast yields null
            // if the entry is missing or is not a Style.
            attentionWAvgTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock attentionSDTextBlock = new TextBlock();

            attentionSDTextBlock.Text = AppStrings.StandardDeviationLabel + " " + attentionData.StandardDeviation.ToString("F0");
            attentionSDTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock attentionKurtosisTextBlock = new TextBlock();

            // Kurtosis is appended in its default string form, not rounded like the average and
            // the deviation.
            attentionKurtosisTextBlock.Text = AppStrings.KurtosisLabel + " " + attentionData.Kurtosis;
            attentionKurtosisTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock meditationWAvgTextBlock = new TextBlock();

            meditationWAvgTextBlock.Text = AppStrings.averageLabel + " " + meditationData.WeightedAverage.ToString("F0");
            meditationWAvgTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock meditationSDTextBlock = new TextBlock();

            meditationSDTextBlock.Text = AppStrings.StandardDeviationLabel + " " + meditationData.StandardDeviation.ToString("F0");
            meditationSDTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;

            TextBlock meditationKurtosisTextBlock = new TextBlock();

            meditationKurtosisTextBlock.Text = AppStrings.KurtosisLabel + " " + meditationData.Kurtosis;
            meditationKurtosisTextBlock.Style = Application.Current.Resources["SessionPickerTextBoxStyle"] as Style;


            attentionStack.Children.Add(attentionWAvgTextBlock);
            attentionStack.Children.Add(attentionSDTextBlock);
            attentionStack.Children.Add(attentionKurtosisTextBlock);
            
            meditationStack.Children.Add(meditationWAvgTextBlock);
            meditationStack.Children.Add(meditationSDTextBlock);
            meditationStack.Children.Add(meditationKurtosisTextBlock);

        }

        private void ChildWindow_Closed(object sender, EventArgs e)
        {

        }
    }
}
