/*
 * Button with a glass look whose template is found through the GlassButton style key; it adds
 * colours, corner radii, a highlight margin and a highlight brush as dependency properties for
 * that template to bind. The control's code reads none of these values, so their effect depends
 * wholly on the template. InitDefaultColors is a separate call, not made by the constructor, that
 * overwrites Background, BorderBrush and HighlightBrush with a grey scheme.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Alchemy.Windows.Controls
{
    public class GlassButton : Button
    {
        #region Constructor

        public GlassButton()
        {
            this.DefaultStyleKey = typeof(GlassButton);           
        }

        /// <summary>
        /// These are local values, which take precedence over style setters, so calling this
        /// replaces any colours a style supplied for these three properties.
        /// </summary>
        public void InitDefaultColors()
        {
            this.Background = new SolidColorBrush(Colors.Gray);
            this.BorderBrush = new SolidColorBrush(Colors.Transparent);

            // Builds a two-stop gradient: white at alpha 89 (about 35% opaque) at offset 0,
            // blending to solid grey at offset 0.6, with grey continuing to the end.
            GradientStopCollection gStopCol = new GradientStopCollection();
            GradientStop gStop1 = new GradientStop();
            gStop1.Color = Colors.Gray;
            gStop1.Offset = 0.6;
            GradientStop gStop2 = new GradientStop();
            gStop2.Color = Color.FromArgb(89, 255, 255, 255);
            gStop2.Offset = 0;

            gStopCol.Add(gStop1);
            gStopCol.Add(gStop2);

            // An angle of 90 degrees runs the gradient vertically, so the translucent white sits
            // at the top edge and fades into grey about 60% of the way down.
            this.HighlightBrush = new LinearGradientBrush(gStopCol, 90);
        }

        #endregion

        #region public Properties

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public Color MouseOverColor
        {
            get { return (Color)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        public static readonly DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Color), typeof(GlassButton), new PropertyMetadata(Colors.DarkGray));

        public Color MouseOverStroke
        {
            get { return (Color)GetValue(MouseOverStrokeProperty); }
            set { SetValue(MouseOverStrokeProperty, value); }
        }

        public static readonly DependencyProperty MouseOverStrokeProperty = DependencyProperty.Register("MouseOverStroke", typeof(Color), typeof(GlassButton), new PropertyMetadata(Colors.LightGray));

        /// <summary>
        /// Category groups this property under Appearance in designer property grids.
        /// </summary>
        [Category("Appearance")]
        public double RadiusX
        {
            get { return (double)GetValue(RadiusXProperty); }
            set { SetValue(RadiusXProperty, value); }
        }

        /// <summary>
        /// The default corner radius is 12 on each axis; only the template decides which element
        /// receives it.
        /// </summary>
        public static DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(GlassButton),
            new PropertyMetadata(12.0));

        [Category("Appearance")]
        public double RadiusY
        {
            get { return (double)GetValue(RadiusYProperty); }
            set { SetValue(RadiusYProperty, value); }
        }

        public static DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(GlassButton),
            new PropertyMetadata(12.0));

        [Category("Appearance")]
        public double HighlightMarginRadiusX
        {
            get { return (double)GetValue(HighlightMarginRadiusXProperty); }
            set { SetValue(HighlightMarginRadiusXProperty, value); }
        }

        public static DependencyProperty HighlightMarginRadiusXProperty = DependencyProperty.Register("HighlightMarginRadiusX", typeof(double), typeof(GlassButton),
            new PropertyMetadata(12.0));

        [Category("Appearance")]
        public double HighlightMarginRadiusY
        {
            get { return (double)GetValue(HighlightMarginRadiusYProperty); }
            set { SetValue(HighlightMarginRadiusYProperty, value); }
        }

        public static DependencyProperty HighlightMarginRadiusYProperty = DependencyProperty.Register("HighlightMarginRadiusY", typeof(double), typeof(GlassButton),
            new PropertyMetadata(12.0));

        [Category("Appearance")]
        public Thickness HighlightMargin
        {
            get { return (Thickness)GetValue(HighlightMarginProperty); }
            set { SetValue(HighlightMarginProperty, value); }
        }

        public static DependencyProperty HighlightMarginProperty = DependencyProperty.Register("HighlightMargin", typeof(Thickness), typeof(GlassButton),
            new PropertyMetadata(new Thickness(0)));

        [Category("Appearance")]
        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        /// <summary>
        /// The default brush is one object created during static initialisation and shared by every
        /// button that never sets HighlightBrush; it has no gradient stops.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register("HighlightBrush", typeof(Brush),
            typeof(GlassButton), new PropertyMetadata(new LinearGradientBrush()));

        /// <summary>
        /// Declared as double, this hides the inherited Thickness-typed BorderThickness when
        /// accessed through a GlassButton reference; code typed as Control or Button still reaches
        /// the base property, and the two hold separate values.
        /// </summary>
        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(double),
            typeof(GlassButton), new PropertyMetadata(5.0));

        #endregion
    }
}
