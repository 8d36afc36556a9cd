/*
 * Implements a user control for one snr entry that carries a title, a sats string and a level
 * string for its XAML. It dims itself according to the level. Setting SnrLevel runs LevelHandler,
 * which sets the whole control's Opacity; no other property has code attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChannelControl
{
    /// <summary>
    /// Interaction logic for SnrChannelItemControl.xaml
    /// </summary>
    public partial class SnrChannelItemControl : UserControl
    {
        public SnrChannelItemControl() => InitializeComponent();

        public static readonly DependencyProperty MainColorProperty =
            DependencyProperty.Register( 
                nameof( MainColor ),
                typeof( Brush ),
                typeof( SnrChannelItemControl),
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
                typeof( SnrChannelItemControl),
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
                typeof( SnrChannelItemControl ),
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
                typeof( SnrChannelItemControl ),
                new PropertyMetadata( "-" ) );

        public string SnrSats
        {
            get => (string)GetValue( SnrSatsProperty );
            set => SetValue( SnrSatsProperty, value );
        }

        /// <summary>
        /// The default is the empty string, and WPF does not call LevelHandler for a default value,
        /// so the control keeps UIElement's default Opacity of 1.0 until SnrLevel first changes.
        /// </summary>
        public static readonly DependencyProperty SnrLevelProperty =
            DependencyProperty.Register(
                nameof( SnrLevel ),
                typeof( string ),
                typeof( SnrChannelItemControl ),
                new FrameworkPropertyMetadata( "", LevelHandler ) );

        public string SnrLevel
        {
            get => (string)GetValue( SnrLevelProperty );
            set => SetValue( SnrLevelProperty, value );
        }

        /// <summary>
        /// Only the exact, case-sensitive strings A, B, C and D give full opacity; any other value,
        /// including empty, null or lowercase a, gives 0.5. Example: setting E yields 0.5, then
        /// setting C restores 1.0. All four lettered cases write the same value, so which letter is
        /// set does not change the result.
        /// </summary>
        private static void LevelHandler( DependencyObject obj, DependencyPropertyChangedEventArgs args )
        {
            // The cast holds because this callback is registered only on this type's SnrLevel.
            var instance = obj as SnrChannelItemControl;

            switch ( instance.SnrLevel )
            {
                case "A":
                    instance.Opacity = 1.0;
                    break;
                case "B":
                    instance.Opacity = 1.0;
                    break;
                case "C":
                    instance.Opacity = 1.0;
                    break;
                case "D":
                    instance.Opacity = 1.0;
                    break;
                default:
                    instance.Opacity = 0.5;
                    break;
            }
        }
    }
}
