/*
 * Runs AlarmViewModel's UnloadCommand whenever the view is unloaded, taking the view model from
 * DataContext by cast.
 */
using System.Windows.Controls;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;

namespace VallaTro.Views
{
    public partial class AlarmView : UserControl
    {
        public AlarmView()
        {
            InitializeComponent();
            Unloaded += (s, e) => ((AlarmViewModel)DataContext).UnloadCommand.Execute(null);
        }
    }
}
