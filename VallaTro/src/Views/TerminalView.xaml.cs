/*
 * Code-behind that only builds the terminal view from its XAML.
 */
using System.Windows.Controls;

namespace VallaTro.Views
{
    public partial class TerminalView : UserControl
    {
        public TerminalView()
        {
            InitializeComponent();
        }
    }
}
