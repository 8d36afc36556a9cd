using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using VallaTro.ViewModels;

namespace VallaTro.Views
{
    /// <summary>
    /// The browser opens the view model's address when the page loads and on Go, and reports the
    /// address it ends up on back to it.
    /// </summary>
    public partial class WebView : UserControl
    {
        public WebView()
        {
            InitializeComponent();
            Loaded += OnGo;
        }

        private void OnGo(object sender, RoutedEventArgs e)
        {
            if (Uri.TryCreate(Address.Text, UriKind.Absolute, out Uri address))
                Browser.Navigate(address);
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            ((WebViewModel)DataContext).CurrentWebBrowserUrl = e.Uri.ToString();
        }
    }
}
