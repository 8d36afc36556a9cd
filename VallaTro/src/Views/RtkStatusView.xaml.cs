/*
 * Runs RtkStatusViewModel's InitializeCommand each time the view loads. DataContext must be that
 * type, or the cast throws.
 */
using System.Windows.Controls;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;

namespace VallaTro.Views
{
    public partial class RtkStatusView : UserControl
    {
        public RtkStatusView()
        {
            InitializeComponent();
            Loaded += (s, e) => ((RtkStatusViewModel)DataContext).InitializeCommand.Execute(null);
        }
    }
}
