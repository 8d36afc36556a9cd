/*
 * Runs the view model locator's cleanup when the application exits.
 */
using System.Windows;
using VallaTro.ViewModels;

namespace VallaTro
{
    public partial class App : Application
    {
        private void OnExit(object sender, ExitEventArgs e)
        {
            ViewModelLocator.Cleanup();
        }
    }
}
