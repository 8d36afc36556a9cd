/*
 * Holds the web view's current address and writes every change through to the shared DataProvider.
 * A later WebViewModel instance therefore starts from the last address stored there.
 */
using System;
using VallaTro.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VallaTro.ViewModels
{
    public class WebViewModel : ViewModelBase
    {
        #region Properties
        public StateService StateService { get; set; }
        public DataProvider Data { get; set; }
        public MainWindowViewModel MainWindow { get; set; }

        private string _currentWebBrowserUrl;
        public string CurrentWebBrowserUrl
        {
            get => _currentWebBrowserUrl;
            set
            {
                _currentWebBrowserUrl = value;
                Data.CurrentWebBrowserUrl = _currentWebBrowserUrl;
                RaisePropertyChanged();
            }
        }
        #endregion

        public WebViewModel(StateService stateService, DataProvider data, MainWindowViewModel mainWindow)
        {
            StateService = stateService;
            Data = data;
            MainWindow = mainWindow;

            
            // An empty stored address is skipped, which leaves CurrentWebBrowserUrl null.
            // Otherwise the setter writes the same value back into Data and raises a change.
            if (!String.IsNullOrEmpty(Data.CurrentWebBrowserUrl))
            {
                CurrentWebBrowserUrl = Data.CurrentWebBrowserUrl;
            }
            
        }

    }
}
