/*
 * Code-behind that only builds the satellites view from its XAML.
 */
using System.Windows.Controls;

namespace VallaTro.Views
{
    public partial class SatellitesView : UserControl
    {
        public SatellitesView()
        {
            InitializeComponent();
        }
    }
}
