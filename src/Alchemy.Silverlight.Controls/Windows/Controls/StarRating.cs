/*
 * Five-star rating display: each star's visibility is its own dependency property, and SetRating
 * turns a Ratings value into the first N stars shown and the rest collapsed. All five visibilities
 * default to Visible, so a fresh control shows five stars until SetRating is called. Fill, stroke
 * and stroke thickness are single styling properties rather than one per star; the control's code
 * reads none of them, so only the template, located through the StarRating style key, gives them
 * effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Alchemy.Windows.Controls
{
    public class StarRating : Control
    {
        #region constructor

        public StarRating()
        {
            this.DefaultStyleKey = typeof(StarRating);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Writes all five visibilities on every call, so the result never depends on an earlier
        /// rating. Example: Ratings.Three leaves stars one to three Visible and collapses four and
        /// five; a later Ratings.One also collapses stars two and three.
        /// </summary>
        public void SetRating(Ratings rating)
        {
            switch (rating)
            {
                case Ratings.One:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Collapsed;
                    StarThreeVisibility = Visibility.Collapsed;
                    StarFourVisibility = Visibility.Collapsed;
                    StarFiveVisibility = Visibility.Collapsed;
                    break;
                case Ratings.Two:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Visible;
                    StarThreeVisibility = Visibility.Collapsed;
                    StarFourVisibility = Visibility.Collapsed;
                    StarFiveVisibility = Visibility.Collapsed;
                    break;
                case Ratings.Three:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Visible;
                    StarThreeVisibility = Visibility.Visible;
                    StarFourVisibility = Visibility.Collapsed;
                    StarFiveVisibility = Visibility.Collapsed;
                    break;
                case Ratings.Four:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Visible;
                    StarThreeVisibility = Visibility.Visible;
                    StarFourVisibility = Visibility.Visible;
                    StarFiveVisibility = Visibility.Collapsed;
                    break;
                case Ratings.Five:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Visible;
                    StarThreeVisibility = Visibility.Visible;
                    StarFourVisibility = Visibility.Visible;
                    StarFiveVisibility = Visibility.Visible;
                    break;
                // Reached by any value outside 1 to 5, such as (Ratings)0 or (Ratings)6; it shows
                // all five stars, the same as Ratings.Five, so no value passed here leaves every
                // star hidden.
                default:
                    StarOneVisibility = Visibility.Visible;
                    StarTwoVisibility = Visibility.Visible;
                    StarThreeVisibility = Visibility.Visible;
                    StarFourVisibility = Visibility.Visible;
                    StarFiveVisibility = Visibility.Visible;
                    break;
            }
        }

        #endregion

        #region static Properties
        
        #region Star Properties

        /// <summary>
        /// Both default brushes are single objects created at static initialisation and shared by
        /// every StarRating that leaves them unset.
        /// </summary>
        public static readonly DependencyProperty StarFillProperty = DependencyProperty.Register("StarFill", typeof(Brush), typeof(StarRating),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty StarStrokeProperty = DependencyProperty.Register("StarStroke", typeof(Brush), typeof(StarRating),
            new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        public static readonly DependencyProperty StarStrokeThicknessProperty = DependencyProperty.Register("StarStrokeThickness", typeof(double), typeof(StarRating),
            new PropertyMetadata(5.0));

        #endregion

        #region Star visibility props

        /// <summary>
        /// Protected: outside code can't reach individual stars and must go through SetRating,
        /// while derived classes can still change them directly.
        /// </summary>
        protected static readonly DependencyProperty StarOneVisibilityProperty = DependencyProperty.Register("StarOneVisibility", typeof(Visibility),
            typeof(StarRating), new PropertyMetadata(Visibility.Visible));

        protected static readonly DependencyProperty StarTwoVisibilityProperty = DependencyProperty.Register("StarTwoVisibility", typeof(Visibility),
            typeof(StarRating), new PropertyMetadata(Visibility.Visible));

        protected static readonly DependencyProperty StarThreeVisibilityProperty = DependencyProperty.Register("StarThreeVisibility", typeof(Visibility),
            typeof(StarRating), new PropertyMetadata(Visibility.Visible));

        protected static readonly DependencyProperty StarFourVisibilityProperty = DependencyProperty.Register("StarFourVisibility", typeof(Visibility),
            typeof(StarRating), new PropertyMetadata(Visibility.Visible));

        protected static readonly DependencyProperty StarFiveVisibilityProperty = DependencyProperty.Register("StarFiveVisibility", typeof(Visibility),
            typeof(StarRating), new PropertyMetadata(Visibility.Visible));

        #endregion

        #endregion

        #region public properties

        public Brush StarFill
        {
            get { return (Brush)GetValue(StarFillProperty); }
            set { SetValue(StarFillProperty, value); }
        }

        public Brush StarStroke
        {
            get { return (Brush)GetValue(StarStrokeProperty); }
            set { SetValue(StarStrokeProperty, value); }
        }

        public double StarStrokeThickness
        {
            get { return (double)GetValue(StarStrokeThicknessProperty); }
            set { SetValue(StarStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// These wrappers are protected like their fields; within this class SetRating is their
        /// only writer.
        /// </summary>
        protected Visibility StarOneVisibility
        {
            get { return (Visibility)GetValue(StarOneVisibilityProperty); }
            set { SetValue(StarOneVisibilityProperty, value); }
        }

        protected Visibility StarTwoVisibility
        {
            get { return (Visibility)GetValue(StarTwoVisibilityProperty); }
            set { SetValue(StarTwoVisibilityProperty, value); }
        }

        protected Visibility StarThreeVisibility
        {
            get { return (Visibility)GetValue(StarThreeVisibilityProperty); }
            set { SetValue(StarThreeVisibilityProperty, value); }
        }

        protected Visibility StarFourVisibility
        {
            get { return (Visibility)GetValue(StarFourVisibilityProperty); }
            set { SetValue(StarFourVisibilityProperty, value); }
        }

        protected Visibility StarFiveVisibility
        {
            get { return (Visibility)GetValue(StarFiveVisibilityProperty); }
            set { SetValue(StarFiveVisibilityProperty, value); }
        }
        #endregion

    }

    /// <summary>
    /// Each numeric value equals the count of stars SetRating shows; there is no zero member, so
    /// default(Ratings) is 0 and falls to the default case, showing five stars.
    /// </summary>
    public enum Ratings
    {
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5
    }
}
