/*
 * Runs MapViewViewModel's InitializeCommand on every Loaded event, taking the view model from
 * DataContext by cast.
 */
using System.Windows.Controls;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;

namespace VallaTro.Views
{
    public partial class MapView : UserControl
    {
        public MapView()
        {
            InitializeComponent();
            Loaded += (s, e) => ((MapViewViewModel)DataContext).InitializeCommand.Execute(null);
        }
    }
}
