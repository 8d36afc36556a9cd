/*
 * Defines a templated WPF control that shows a channel title and three columns of title, sats and
 * snr strings. It also derives layout values for its template from two boolean inputs. Setting
 * IsDoubleColumn runs ColumnHandler, which collapses ThirdColumnStatus when true. Setting
 * IsPortraitOrientation runs OrientationHandler, which switches the two title visibilities, the
 * two grid visibilities and the main grid margin together. The derived properties have private CLR
 * setters and keep their registered defaults until their input first changes; the display strings
 * and brushes have no callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChannelControl
{
    public class ChannelControl : Control
    {
        /// <summary>
        /// Derived from IsDoubleColumn by ColumnHandler. The Visible default agrees with
        /// IsDoubleColumn's false default, so a control that never sets IsDoubleColumn shows the
        /// third column.
        /// </summary>
        public static readonly DependencyProperty ThirdColumnStatusProperty =
            DependencyProperty.Register(
                nameof(ThirdColumnStatus),
                typeof(Visibility),
                typeof( ChannelControl ),
                new PropertyMetadata( Visibility.Visible ) );

        public Visibility ThirdColumnStatus
        {
            get => (Visibility)GetValue(ThirdColumnStatusProperty);
            // The private setter means code outside this class drives this value through
            // IsDoubleColumn; the other Status properties and MainGridMargin follow the same
            // pattern with IsPortraitOrientation.
            private set => SetValue(ThirdColumnStatusProperty, value);
        }

        /// <summary>
        /// WPF runs this only when IsDoubleColumn's effective value changes, and it reads the new
        /// value from the property rather than from args. Example: setting true gives Collapsed,
        /// and setting false again gives Visible.
        /// </summary>
        private static void ColumnHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args) =>
            ( obj as ChannelControl ).ThirdColumnStatus = ( obj as ChannelControl ).IsDoubleColumn ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// OrientationHandler always writes FirstMainTitleStatus and SecondMainTitleStatus as a
        /// pair, one Visible and one Collapsed, and these defaults match its landscape branch.
        /// </summary>
        public static readonly DependencyProperty FirstMainTitleStatusProperty =
            DependencyProperty.Register(
                nameof(FirstMainTitleStatus),
                typeof(Visibility),
                typeof( ChannelControl ),
                new PropertyMetadata( Visibility.Visible ) );

        public Visibility FirstMainTitleStatus
        {
            get => (Visibility)GetValue(FirstMainTitleStatusProperty);
            private set => SetValue(FirstMainTitleStatusProperty, value);
        }

        public static readonly DependencyProperty SecondMainTitleStatusProperty =
            DependencyProperty.Register(
                nameof(SecondMainTitleStatus),
                typeof(Visibility),
                typeof( ChannelControl ),
                new PropertyMetadata( Visibility.Collapsed ) );

        public Visibility SecondMainTitleStatus
        {
            get => (Visibility)GetValue(SecondMainTitleStatusProperty);
            private set => SetValue(SecondMainTitleStatusProperty, value);
        }

        /// <summary>
        /// Thickness is left, top, right, bottom. The default has top 63 while the landscape branch
        /// writes top 51, so the margin reads 24,63,24,0 until IsPortraitOrientation first turns
        /// true, and 24,51,24,0 after it turns back to false.
        /// </summary>
        public static readonly DependencyProperty MainGridMarginProperty =
            DependencyProperty.Register(
                nameof(MainGridMargin),
                typeof(Thickness),
                typeof( ChannelControl ),
                new PropertyMetadata(new Thickness(24.0, 63.0, 24.0, 0.0)));

        public Thickness MainGridMargin
        {
            get => (Thickness)GetValue(MainGridMarginProperty);
            private set => SetValue(MainGridMarginProperty, value);
        }

        /// <summary>
        /// OrientationHandler sets one of LandscapeGridStatus and PortraitGridStatus Visible and
        /// the other Collapsed, and the defaults already follow the landscape case.
        /// </summary>
        public static readonly DependencyProperty LandscapeGridStatusProperty =
            DependencyProperty.Register(
                nameof(LandscapeGridStatus),
                typeof(Visibility),
                typeof( ChannelControl ),
                new PropertyMetadata( Visibility.Visible ) );

        public Visibility LandscapeGridStatus
        {
            get => (Visibility)GetValue(LandscapeGridStatusProperty);
            private set => SetValue(LandscapeGridStatusProperty, value);
        }

        public static readonly DependencyProperty PortraitGridStatusProperty =
            DependencyProperty.Register(
                nameof(PortraitGridStatus),
                typeof(Visibility),
                typeof( ChannelControl ),
                new PropertyMetadata( Visibility.Collapsed ) );

        public Visibility PortraitGridStatus
        {
            get => (Visibility)GetValue(PortraitGridStatusProperty);
            private set => SetValue( PortraitGridStatusProperty, value );
        }

        /// <summary>
        /// Sets all five orientation-derived properties in one pass, so after it returns the
        /// template never mixes portrait and landscape values. The cast assumes the sender is a
        /// ChannelControl, which holds because the callback is registered only on this type's
        /// IsPortraitOrientation. Portrait example: the left margin becomes 120 with top 24, and
        /// the second main title and the portrait grid become visible.
        /// </summary>
        private static void OrientationHandler( DependencyObject obj, DependencyPropertyChangedEventArgs args )
        {
            var instance = ( obj as ChannelControl );

            if ( instance.IsPortraitOrientation )
            {
                instance.FirstMainTitleStatus = Visibility.Collapsed;
                instance.SecondMainTitleStatus = Visibility.Visible;
                instance.MainGridMargin = new Thickness(120.0, 24.0, 24.0, 0.0);
                instance.PortraitGridStatus = Visibility.Visible;
                instance.LandscapeGridStatus = Visibility.Collapsed;
            }
            else
            {
                instance.FirstMainTitleStatus = Visibility.Visible;
                instance.SecondMainTitleStatus = Visibility.Collapsed;
                instance.MainGridMargin = new Thickness(24.0, 51.0, 24.0, 0.0);
                instance.PortraitGridStatus = Visibility.Collapsed;
                instance.LandscapeGridStatus = Visibility.Visible;
            }
        }

        /// <summary>
        /// Setting false on a fresh control does not invoke ColumnHandler because the value does
        /// not change, which matches the Visible default of ThirdColumnStatus.
        /// </summary>
        public static readonly DependencyProperty IsDoubleColumnProperty =
            DependencyProperty.Register(
                nameof(IsDoubleColumn),
                typeof(bool),
                typeof(ChannelControl),
                new FrameworkPropertyMetadata(default(bool), ColumnHandler));

        public bool IsDoubleColumn
        {
            get => (bool)GetValue(IsDoubleColumnProperty);
            set => SetValue(IsDoubleColumnProperty, value);
        }

        /// <summary>
        /// OrientationHandler runs only on real changes, so the landscape branch first executes
        /// when the value goes from true back to false.
        /// </summary>
        public static readonly DependencyProperty IsPortraitOrientationProperty =
            DependencyProperty.Register(
                nameof(IsPortraitOrientation),
                typeof(bool),
                typeof(ChannelControl),
                new FrameworkPropertyMetadata(default(bool), OrientationHandler));

        public bool IsPortraitOrientation
        {
            get => (bool)GetValue(IsPortraitOrientationProperty);
            set => SetValue(IsPortraitOrientationProperty, value);
        }

        /// <summary>
        /// MainColor and CellColor default to Brushes.Transparent, so anything painted from them
        /// stays invisible until a brush is supplied.
        /// </summary>
        public static readonly DependencyProperty MainColorProperty =
            DependencyProperty.Register(
                nameof(MainColor),
                typeof(Brush),
                typeof(ChannelControl),
                new PropertyMetadata(Brushes.Transparent));

        public Brush MainColor
        {
            get => (Brush)GetValue(MainColorProperty);
            set => SetValue(MainColorProperty, value);
        }

        public static readonly DependencyProperty CellColorProperty =
            DependencyProperty.Register(
                nameof(CellColor),
                typeof(Brush),
                typeof(ChannelControl),
                new PropertyMetadata(Brushes.Transparent));

        public Brush CellColor
        {
            get => (Brush)GetValue(CellColorProperty);
            set => SetValue(CellColorProperty, value);
        }

        public static readonly DependencyProperty ChannelTitleProperty =
            DependencyProperty.Register(
                nameof(ChannelTitle),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata(string.Empty));

        public string ChannelTitle
        {
            get => (string)GetValue(ChannelTitleProperty);
            set => SetValue(ChannelTitleProperty, value);
        }

        /// <summary>
        /// Column title and sats strings default to a dash, whereas the three Snr strings below
        /// default to the empty string.
        /// </summary>
        public static readonly DependencyProperty FirstColumnTitleProperty =
            DependencyProperty.Register(
                nameof(FirstColumnTitle),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string FirstColumnTitle
        {
            get => (string)GetValue(FirstColumnTitleProperty);
            set => SetValue(FirstColumnTitleProperty, value);
        }

        public static readonly DependencyProperty SecondColumnTitleProperty =
            DependencyProperty.Register(
                nameof(SecondColumnTitle),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string SecondColumnTitle
        {
            get => (string)GetValue(SecondColumnTitleProperty);
            set => SetValue(SecondColumnTitleProperty, value);
        }

        public static readonly DependencyProperty ThirdColumnTitleProperty =
            DependencyProperty.Register(
                nameof(ThirdColumnTitle),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string ThirdColumnTitle
        {
            get => (string)GetValue(ThirdColumnTitleProperty);
            set => SetValue(ThirdColumnTitleProperty, value);
        }

        public static readonly DependencyProperty FirstColumnSatsProperty =
            DependencyProperty.Register(
                nameof(FirstColumnSats),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string FirstColumnSats
        {
            get => (string)GetValue(FirstColumnSatsProperty);
            set => SetValue(FirstColumnSatsProperty, value);
        }

        public static readonly DependencyProperty SecondColumnSatsProperty =
            DependencyProperty.Register(
                nameof(SecondColumnSats),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string SecondColumnSats
        {
            get => (string)GetValue(SecondColumnSatsProperty);
            set => SetValue(SecondColumnSatsProperty, value);
        }

        public static readonly DependencyProperty ThirdColumnSatsProperty =
            DependencyProperty.Register(
                nameof(ThirdColumnSats),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata("-"));

        public string ThirdColumnSats
        {
            get => (string)GetValue(ThirdColumnSatsProperty);
            set => SetValue(ThirdColumnSatsProperty, value);
        }

        /// <summary>
        /// No callback is attached to the Snr strings, so changing one runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty FirstColumnSnrProperty =
            DependencyProperty.Register(
                nameof(FirstColumnSnr),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata(""));

        public string FirstColumnSnr
        {
            get => (string)GetValue(FirstColumnSnrProperty);
            set => SetValue(FirstColumnSnrProperty, value);
        }

        public static readonly DependencyProperty SecondColumnSnrProperty =
            DependencyProperty.Register(
                nameof(SecondColumnSnr),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata(""));

        public string SecondColumnSnr
        {
            get => (string)GetValue(SecondColumnSnrProperty);
            set => SetValue(SecondColumnSnrProperty, value);
        }

        public static readonly DependencyProperty ThirdColumnSnrProperty =
            DependencyProperty.Register(
                nameof(ThirdColumnSnr),
                typeof(string),
                typeof(ChannelControl),
                new PropertyMetadata(""));

        public string ThirdColumnSnr
        {
            get => (string)GetValue(ThirdColumnSnrProperty);
            set => SetValue(ThirdColumnSnrProperty, value);
        }

        /// <summary>
        /// Overrides the default style key so WPF looks up this control's style by
        /// typeof(ChannelControl) instead of by the base Control type.
        /// </summary>
        static ChannelControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ChannelControl), new FrameworkPropertyMetadata(typeof(ChannelControl)));
    }
}
