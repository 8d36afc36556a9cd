/*
 * Code-behind that only builds the main window from its XAML.
 */
using System.Windows;

namespace VallaTro.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
