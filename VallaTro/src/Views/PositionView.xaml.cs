/*
 * Code-behind that only builds the position view from its XAML.
 */
using System.Windows.Controls;

namespace VallaTro.Views
{
    public partial class PositionView : UserControl
    {
        public PositionView()
        {
            InitializeComponent();
        }
    }
}
