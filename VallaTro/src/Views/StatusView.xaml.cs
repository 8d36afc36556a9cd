/*
 * Runs StatusViewModel's InitializeCommand on every Loaded event, taking the view model from
 * DataContext by cast.
 */
using System.Windows.Controls;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;

namespace VallaTro.Views
{
    public partial class StatusView : UserControl
    {
        public StatusView()
        {
            InitializeComponent();
            Loaded += (s, e) => ((StatusViewModel)DataContext).InitializeCommand.Execute(null);
        }
    }
}
