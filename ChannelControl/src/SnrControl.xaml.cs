/*
 * Implements a user control that draws an snr level as four cells, Cell1 to Cell4, which
 * InitializeComponent builds from its XAML. Setting SnrLevel runs LevelHandler, which lights cells
 * from Cell1 upward: four for A, down to one for D, and none for any other value. Lit cells are
 * painted with MainColor and unlit ones with CellColor at half opacity. MainColor and CellColor
 * have no callbacks, so their brushes reach the cells only when SnrLevel changes; set the colours
 * before SnrLevel, or set SnrLevel again afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChannelControl
{
    /// <summary>
    /// Interaction logic for SnrControl.xaml
    /// </summary>
    public partial class SnrControl : UserControl
    {
        /// <summary>
        /// InitializeComponent creates the Cell fields that LevelHandler writes, and it runs before
        /// any property can be set on the instance.
        /// </summary>
        public SnrControl() => InitializeComponent();

        public static readonly DependencyProperty MainColorProperty =
            DependencyProperty.Register( 
                nameof( MainColor ),
                typeof( Brush ),
                typeof( SnrControl),
                new PropertyMetadata( Brushes.Transparent ) );

        public Brush MainColor
        {
            get => (Brush)GetValue( MainColorProperty );
            set => SetValue( MainColorProperty, value );
        }

        public static readonly DependencyProperty CellColorProperty =
            DependencyProperty.Register(
                nameof( CellColor ),
                typeof( Brush ),
                typeof( SnrControl),
                new PropertyMetadata( Brushes.Transparent ) );

        public Brush CellColor
        {
            get => (Brush)GetValue( CellColorProperty );
            set => SetValue( CellColorProperty, value );
        }

        public static readonly DependencyProperty SnrTitleProperty =
            DependencyProperty.Register(
                nameof( SnrTitle ),
                typeof( string ),
                typeof( SnrControl ),
                new PropertyMetadata("-"));

        public string SnrTitle
        {
            get => (string)GetValue( SnrTitleProperty );
            set => SetValue( SnrTitleProperty, value );
        }

        public static readonly DependencyProperty SnrSatsProperty =
            DependencyProperty.Register(
                nameof( SnrSats ),
                typeof( string ),
                typeof( SnrControl ),
                new PropertyMetadata( "-" ) );

        public string SnrSats
        {
            get => (string)GetValue( SnrSatsProperty );
            set => SetValue( SnrSatsProperty, value );
        }

        /// <summary>
        /// The default is the empty string. WPF skips the callback for a default value, so the
        /// cells keep whatever fill and opacity the XAML gives them until SnrLevel first changes.
        /// </summary>
        public static readonly DependencyProperty SnrLevelProperty =
            DependencyProperty.Register(
                nameof( SnrLevel ),
                typeof( string ),
                typeof( SnrControl ),
                new FrameworkPropertyMetadata( "", LevelHandler ) );

        public string SnrLevel
        {
            get => (string)GetValue( SnrLevelProperty );
            set => SetValue( SnrLevelProperty, value );
        }

        /// <summary>
        /// Each branch writes all four fills, all four cell opacities and the control's own
        /// opacity, so the result never depends on the previous level. Lit cells take MainColor at
        /// opacity 1, and unlit cells take CellColor at 0.5. Example: C lights Cell1 and Cell2 and
        /// leaves Cell3 and Cell4 unlit.
        /// </summary>
        private static void LevelHandler( DependencyObject obj, DependencyPropertyChangedEventArgs args )
        {
            var instance = obj as SnrControl;

            switch ( instance.SnrLevel )
            {
                case "A":
                    instance.Cell4.Fill = instance.MainColor;
                    instance.Cell3.Fill = instance.MainColor;
                    instance.Cell2.Fill = instance.MainColor;
                    instance.Cell1.Fill = instance.MainColor;
                    instance.Cell4.Opacity = 1;
                    instance.Cell3.Opacity = 1;
                    instance.Cell2.Opacity = 1;
                    instance.Cell1.Opacity = 1;
                    instance.Opacity = 1.0;
                    break;
                case "B":
                    instance.Cell4.Fill = instance.CellColor;
                    instance.Cell3.Fill = instance.MainColor;
                    instance.Cell2.Fill = instance.MainColor;
                    instance.Cell1.Fill = instance.MainColor;
                    instance.Cell4.Opacity = 0.5;
                    instance.Cell3.Opacity = 1;
                    instance.Cell2.Opacity = 1;
                    instance.Cell1.Opacity = 1;
                    instance.Opacity = 1.0;
                    break;
                case "C":
                    instance.Cell4.Fill = instance.CellColor;
                    instance.Cell3.Fill = instance.CellColor;
                    instance.Cell2.Fill = instance.MainColor;
                    instance.Cell1.Fill = instance.MainColor;
                    instance.Cell4.Opacity = 0.5;
                    instance.Cell3.Opacity = 0.5;
                    instance.Cell2.Opacity = 1;
                    instance.Cell1.Opacity = 1;
                    instance.Opacity = 1.0;
                    break;
                case "D":
                    instance.Cell4.Fill = instance.CellColor;
                    instance.Cell3.Fill = instance.CellColor;
                    instance.Cell2.Fill = instance.CellColor;
                    instance.Cell1.Fill = instance.MainColor;
                    instance.Cell4.Opacity = 0.5;
                    instance.Cell3.Opacity = 0.5;
                    instance.Cell2.Opacity = 0.5;
                    instance.Cell1.Opacity = 1;
                    instance.Opacity = 1.0;
                    break;
                // Any value outside the exact strings A to D, including empty, null or lowercase
                // letters, leaves every cell unlit and also halves the whole control's opacity.
                // Opacity multiplies down the visual tree, so the cells then render at 0.5 times
                // 0.5, an effective 0.25.
                default:
                    instance.Cell4.Fill = instance.CellColor;
                    instance.Cell3.Fill = instance.CellColor;
                    instance.Cell2.Fill = instance.CellColor;
                    instance.Cell1.Fill = instance.CellColor;
                    instance.Cell4.Opacity = 0.5;
                    instance.Cell3.Opacity = 0.5;
                    instance.Cell2.Opacity = 0.5;
                    instance.Cell1.Opacity = 0.5;
                    instance.Opacity = 0.5;
                    break;
            }
        }
    }
}
