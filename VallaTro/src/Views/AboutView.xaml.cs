/*
 * Runs the AboutViewModel's InitializeCommand on every Loaded event, taking the view model from
 * DataContext by cast.
 */
using System.Windows.Controls;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;

namespace VallaTro.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
            Loaded += (s, e) => ((AboutViewModel)DataContext).InitializeCommand.Execute(null);
        }
    }
}
