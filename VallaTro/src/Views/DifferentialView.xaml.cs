/*
 * Code-behind that only builds the differential view from its XAML.
 */
using System.Windows.Controls;

namespace VallaTro.Views
{
    public partial class DifferentialView : UserControl
    {
        public DifferentialView()
        {
            InitializeComponent();
        }
    }
}
