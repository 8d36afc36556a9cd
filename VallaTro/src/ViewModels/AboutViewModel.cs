/*
 * Backs an about screen that checks for a newer app version and offers to download or install it.
 * Initialize fetches the latest version from the updating service, compares it with the current
 * version held by the state service, and sets five bound string properties: status text, icon
 * kind, icon color, button visibility and button label. DownloadNewVersion fetches the latest
 * version again. It then asks the shared state service for an install popup or a download-progress
 * popup, depending on whether that version is already downloaded.
 */
using VallaTro.Enums;
using VallaTro.Models;
using VallaTro.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace VallaTro.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private readonly UpdatingService _updatingService;
        public DataProvider Data { get; set; }
        public StateService StateService { get; set; }

        private RelayCommand _initializeCommand;
        /// <summary>
        /// The command is built on first access and then cached. Passing true keeps a strong
        /// reference to the target method, so the command does not depend on a weak reference
        /// staying alive.
        /// </summary>
        public RelayCommand InitializeCommand => _initializeCommand ??
            (_initializeCommand = new RelayCommand(Initialize, true));

        private RelayCommand _downloadButtonClickCommand;
        public RelayCommand DownloadButtonClickCommand => _downloadButtonClickCommand ??
            (_downloadButtonClickCommand = new RelayCommand(DownloadNewVersion, true));

        /// <summary>
        /// These defaults match the up-to-date state that Initialize's else branch sets, so the
        /// view shows that state until a newer version is found.
        /// </summary>
        private string _currentVersionStatusText = "You already have the latest version";
        public string CurrentVersionStatusText
        {
            get => _currentVersionStatusText;
            set
            {
                _currentVersionStatusText = value;
                RaisePropertyChanged("CurrentVersionStatusText");
            }
        }

        private string _updateStatusIconKind = "CheckboxMarkedCircle";
        public string UpdateStatusIconKind
        {
            get => _updateStatusIconKind;
            set
            {
                _updateStatusIconKind = value;
                RaisePropertyChanged("UpdateStatusIconKind");
            }
        }

        private string _updateStatusIconColor = "Green";
        public string UpdateStatusIconColor
        {
            get => _updateStatusIconColor;
            set
            {
                _updateStatusIconColor = value;
                RaisePropertyChanged("UpdateStatusIconColor");
            }
        }

        /// <summary>
        /// Visibility is held as a string such as Visible or Collapsed for the view to bind to.
        /// </summary>
        private string _downloadButtonVisibility = "Collapsed";
        public string DownloadButtonVisibility
        {
            get => _downloadButtonVisibility;
            set
            {
                _downloadButtonVisibility = value;
                RaisePropertyChanged("DownloadButtonVisibility");
            }
        }

        private string _downloadButtonText = "Download";
        public string DownloadButtonText
        {
            get => _downloadButtonText;
            set
            {
                _downloadButtonText = value;
                RaisePropertyChanged("DownloadButtonText");
            }
        }

        public AboutViewModel(DataProvider data, StateService stateService, UpdatingService updatingService)
        {
            Data = data;
            StateService = stateService;
            _updatingService = updatingService;
        }
        private async void Initialize()
        {
            var lastVersion = await _updatingService.GetLastVersionAsync();
            // When the lookup returns null, every property keeps its current value.
            if (lastVersion != null)
            {
                // Only a strictly newer version counts as an update; an equal or older one shows
                // the up-to-date state.
                if (lastVersion > StateService.CurrentAppVersion)
                {
                    CurrentVersionStatusText = "A new version is available.";
                    UpdateStatusIconKind = "About";
                    UpdateStatusIconColor = "Orange";
                    DownloadButtonVisibility = "Visible";
                    // The same button installs once the version is already on disk.
                    DownloadButtonText = _updatingService.CheckIfVersionDownloaded(lastVersion) ? "Install" : "Download";
                }
                else
                {
                    CurrentVersionStatusText = "You already have the latest version";
                    UpdateStatusIconKind = "CheckboxMarkedCircle";
                    UpdateStatusIconColor = "Green";
                    DownloadButtonVisibility = "Collapsed";
                    DownloadButtonText = "Download";
                }
            }
        }
        private async void DownloadNewVersion()
        {
            // The version is looked up again here rather than reusing the one Initialize found.
            var lastVersion = await _updatingService.GetLastVersionAsync();
            if (lastVersion != null)
            {
                // The popup is requested by setting this shared state-service property; nothing is
                // set when no version is returned.
                StateService.UpdatePopupToShow = _updatingService.CheckIfVersionDownloaded(lastVersion)
                    ? UpdatingPopupType.ReadyToInstall : UpdatingPopupType.DownloadProgress;
            }
        }
    }
}
