/*
 * Declares a user control whose code-behind only builds its XAML in the constructor and exposes
 * two brushes and an item sequence as dependency properties for that XAML.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChannelControl
{
    /// <summary>
    /// Interaction logic for SnrChannelsControl.xaml
    /// </summary>
    public partial class SnrChannelsControl : UserControl
    {
        public SnrChannelsControl() => InitializeComponent();

        /// <summary>
        /// Both brushes default to Brushes.Transparent.
        /// </summary>
        public static readonly DependencyProperty MainColorProperty =
            DependencyProperty.Register( 
                nameof( MainColor ),
                typeof( Brush ),
                typeof( SnrChannelsControl),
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
                typeof( SnrChannelsControl),
                new PropertyMetadata( Brushes.Transparent ) );

        public Brush CellColor
        {
            get => (Brush)GetValue( CellColorProperty );
            set => SetValue( CellColorProperty, value );
        }

        /// <summary>
        /// Registered as IEnumerable with a null default. It has no change callback, so nothing in
        /// this class reacts when the sequence is replaced.
        /// </summary>
        public static readonly DependencyProperty ChannelsItemsProperty = 
            DependencyProperty.Register(
                nameof( ChannelsItems ),
                typeof( IEnumerable ),
                typeof( SnrChannelsControl ),
                new PropertyMetadata( null ) );

        public IEnumerable ChannelsItems
        {
            // The as cast returns null rather than throwing when the stored value is null.
            get => GetValue( ChannelsItemsProperty ) as IEnumerable;
            set => SetValue( ChannelsItemsProperty, value );
        }
    }
}
