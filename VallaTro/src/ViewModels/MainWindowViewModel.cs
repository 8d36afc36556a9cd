/*
 * Wires the receiver link, page navigation and the update popup together through events subscribed
 * in the constructor. Connect and Disconnect drive the parser and one of two stream services,
 * which is chosen each time from StateService.ConnectionType. The parser's ConnectionLost event
 * leads back to Disconnect. A change of UpdatePopupToShow to DownloadProgress starts
 * DownloadUpdate, which moves it on to ReadyToInstall when the download succeeds, so the popup's
 * stages pass only through StateService. Saved settings are read once in the constructor and
 * written back only after a Connect succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using VallaTro.Enums;
using VallaTro.Models;
using VallaTro.Models.Usb;
using VallaTro.Services;
using VallaTro.Services.Interfaces;

namespace VallaTro.ViewModels
{
    /// <summary>
    /// The main window: picks the receiver link, connects and disconnects it, and shows the page
    /// the navigation service is on. The last link type, device and baud rate are saved. A link
    /// lost under the reader is disconnected and alerted. While StateService.UpdatePopupToShow is
    /// set, the window shows the update popup: DownloadProgress downloads the newest version's
    /// installer and then turns ReadyToInstall, whose Install starts it and closes the app.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly UsbService _usbService;
        private readonly BluetoothService _bluetoothService;
        private readonly Services.Nmea.NmeaParser _nmeaParser;
        private readonly Settings _settings;
        private readonly SettingsProvider _settingsProvider;
        private readonly NavigationService _navigationService;
        private readonly UpdatingService _updatingService;

        private ReceiverConnectionTypeComboItem _selectedConnectionType;
        private List<UsbDevice> _devices = new List<UsbDevice>();
        private UsbDevice _selectedDevice;
        private ReceiverBaudRateComboItem _selectedBaudRate;
        private ViewModelBase _currentPage;
        private int _downloadProgress;

        public StateService StateService { get; }

        public List<ReceiverConnectionTypeComboItem> ConnectionTypes { get; } = new List<ReceiverConnectionTypeComboItem>
        {
            new ReceiverConnectionTypeComboItem { Name = "Bluetooth", ConnectionType = ReceiverConnectionType.Bluetooth },
            new ReceiverConnectionTypeComboItem { Name = "USB", ConnectionType = ReceiverConnectionType.USB }
        };

        /// <summary>
        /// Each item's name is the rate as decimal text, so 9600 gives "9600". BaudRates[0], which
        /// is 4800, is the constructor's fallback.
        /// </summary>
        public List<ReceiverBaudRateComboItem> BaudRates { get; } = new[] { 4800, 9600, 19200, 38400, 57600, 115200 }
            .Select(rate => new ReceiverBaudRateComboItem { Name = rate.ToString(), BaudRateValue = rate }).ToList();

        public MainWindowViewModel(StateService stateService, UsbService usbService, BluetoothService bluetoothService,
            Services.Nmea.NmeaParser nmeaParser, Settings settings, SettingsProvider settingsProvider, INavigationService navigationService,
            AlarmNotificationService alarmNotificationService, UpdatingService updatingService)
        {
            StateService = stateService;
            _usbService = usbService;
            _bluetoothService = bluetoothService;
            _nmeaParser = nmeaParser;
            _settings = settings;
            _settingsProvider = settingsProvider;
            // The concrete NavigationService is needed for Navigated and CurrentPageKey; any other
            // INavigationService makes this cast throw.
            _navigationService = (NavigationService)navigationService;
            // Disconnect runs before the alarm, so the status already reads Disconnected when the
            // alarm is raised.
            _nmeaParser.ConnectionLost += (s, e) =>
            {
                Disconnect();
                alarmNotificationService.OnConnectionLost();
            };
            _updatingService = updatingService;
            // Only a change to DownloadProgress starts a download; changes to ReadyToInstall or
            // null are ignored here.
            StateService.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(StateService.UpdatePopupToShow) && StateService.UpdatePopupToShow == UpdatingPopupType.DownloadProgress)
                    DownloadUpdate();
            };
            // A key that PageOf does not know leaves CurrentPage null.
            _navigationService.Navigated += (s, e) => CurrentPage = PageOf(_navigationService.CurrentPageKey);

            // The fields are set directly, skipping the setters, so building the view model
            // neither changes StateService.ConnectionType nor lists devices. First throws if the
            // saved type matches neither item.
            _selectedConnectionType = ConnectionTypes.First(c => c.ConnectionType == settings.ConnectionType);
            // A saved rate that is not in the list, such as 14400, falls back to 4800.
            _selectedBaudRate = BaudRates.FirstOrDefault(b => b.BaudRateValue == settings.LastBaudRate) ?? BaudRates[0];
            // Only a USB device is restored. After a Bluetooth link no device is selected, and
            // Connect does nothing until one is picked.
            _selectedDevice = settings.ConnectionType == ReceiverConnectionType.USB ? settings.LastConnectedUsbDevice : null;
        }

        public ReceiverConnectionTypeComboItem SelectedConnectionType
        {
            get => _selectedConnectionType;
            set
            {
                // The order matters: Service reads StateService.ConnectionType, so that must be
                // updated before RefreshDevices lists the devices of the new type.
                Set(ref _selectedConnectionType, value);
                StateService.ConnectionType = value.ConnectionType;
                RefreshDevices();
            }
        }

        public List<UsbDevice> Devices
        {
            get => _devices;
            set => Set(ref _devices, value);
        }

        public UsbDevice SelectedDevice
        {
            get => _selectedDevice;
            set => Set(ref _selectedDevice, value);
        }

        public ReceiverBaudRateComboItem SelectedBaudRate
        {
            get => _selectedBaudRate;
            set => Set(ref _selectedBaudRate, value);
        }

        /// <summary>
        /// The view model of the page the navigation service is on.
        /// </summary>
        public ViewModelBase CurrentPage
        {
            get => _currentPage;
            set => Set(ref _currentPage, value);
        }

        /// <summary>
        /// The percentage of the installer downloaded.
        /// </summary>
        public int DownloadProgress
        {
            get => _downloadProgress;
            set => Set(ref _downloadProgress, value);
        }

        private RelayCommand _refreshDevicesCommand;
        public RelayCommand RefreshDevicesCommand => _refreshDevicesCommand ?? (_refreshDevicesCommand = new RelayCommand(RefreshDevices));

        private RelayCommand _connectCommand;
        public RelayCommand ConnectCommand => _connectCommand ?? (_connectCommand = new RelayCommand(async () => await Connect()));

        private RelayCommand _disconnectCommand;
        public RelayCommand DisconnectCommand => _disconnectCommand ?? (_disconnectCommand = new RelayCommand(Disconnect));

        private RelayCommand<string> _navigateCommand;
        public RelayCommand<string> NavigateCommand => _navigateCommand ?? (_navigateCommand = new RelayCommand<string>(key => _navigationService.NavigateTo(key)));

        private RelayCommand _installCommand;
        public RelayCommand InstallCommand => _installCommand ?? (_installCommand = new RelayCommand(Install));

        private RelayCommand _laterCommand;
        public RelayCommand LaterCommand => _laterCommand ?? (_laterCommand = new RelayCommand(() => StateService.UpdatePopupToShow = null));

        /// <summary>
        /// Any type other than Bluetooth uses the USB service.
        /// </summary>
        private IDeviceStreamService Service =>
            StateService.ConnectionType == ReceiverConnectionType.Bluetooth ? (IDeviceStreamService)_bluetoothService : _usbService;

        private void RefreshDevices()
        {
            // The list is replaced rather than filled, so the Devices binding gets a change
            // notification.
            Devices = Service.GetAvailableDevices();
        }

        /// <summary>
        /// Opens the chosen device and starts reading it; the choice is saved once it is connected.
        /// </summary>
        public async Task Connect()
        {
            // With no device chosen nothing happens, and a link that is already open stays open.
            if (SelectedDevice == null)
                return;
            // The old link is closed first, so if the open fails the receiver is left
            // disconnected, not on the previous device.
            Disconnect();
            // Service is read once, so the open and the stream come from the same service even if
            // the type changes in between.
            IDeviceStreamService service = Service;
            // A failed open returns before anything is saved, so the settings keep the last link
            // that worked.
            if (!await service.OpenSerialDevice(SelectedDevice.Port, SelectedBaudRate.BaudRateValue))
                return;

            // The parser gets the stream before the status turns Connected.
            _nmeaParser.Start(service.GetStream());
            StateService.ReceiverConnectionStatus = ReceiverConnectionStatus.Connected;

            _settings.ConnectionType = StateService.ConnectionType;
            _settings.LastBaudRate = SelectedBaudRate.BaudRateValue;
            if (StateService.ConnectionType == ReceiverConnectionType.USB)
                _settings.LastConnectedUsbDevice = SelectedDevice;
            else
                _settings.LastConnectedDeviceAddress = InTheHand.Net.BluetoothAddress.Parse(SelectedDevice.Port);
            _settingsProvider.Write(_settings);
        }

        public void Disconnect()
        {
            // Both services are closed whichever one is open, so a link opened before the
            // connection type was switched is still closed.
            _nmeaParser.Stop();
            _usbService.CloseSerialDevice();
            _bluetoothService.CloseSerialDevice();
            StateService.IsRtkStatsActive = false;
            StateService.ReceiverConnectionStatus = ReceiverConnectionStatus.Disconnected;
        }

        private async void DownloadUpdate()
        {
            // Reset to zero so the bar does not start at a previous download's value.
            DownloadProgress = 0;
            Version version = await _updatingService.GetLastVersionAsync();
            // The download runs only when a newest version is found; each progress report sets
            // DownloadProgress to its percent.
            if (version != null && await _updatingService.DownloadVersionAsync(version, percent => DownloadProgress = percent))
                StateService.UpdatePopupToShow = UpdatingPopupType.ReadyToInstall;
            else
                StateService.Notification = "The new version could not be downloaded.";
        }

        private async void Install()
        {
            // The newest version is asked for again; if none comes back, nothing is installed and
            // the app keeps running.
            Version version = await _updatingService.GetLastVersionAsync();
            if (version == null)
                return;
            _updatingService.StartInstaller(version);
            // Shutdown follows as soon as the installer is started, without waiting for it.
            System.Windows.Application.Current.Shutdown();
        }

        public override void Cleanup()
        {
            // Disconnect comes first so the parser stops and the device is closed before the base
            // cleanup runs.
            Disconnect();
            base.Cleanup();
        }

        /// <summary>
        /// The keys are the strings NavigateCommand receives, and each page's view model comes from
        /// the service locator. Any other key gives null.
        /// </summary>
        private static ViewModelBase PageOf(string key)
        {
            switch (key)
            {
                case "Status": return ServiceLocator.Current.GetInstance<StatusViewModel>();
                case "Alarm": return ServiceLocator.Current.GetInstance<AlarmViewModel>();
                case "Differential": return ServiceLocator.Current.GetInstance<DifferentialViewModel>();
                case "Terminal": return ServiceLocator.Current.GetInstance<TerminalViewModel>();
                case "Web": return ServiceLocator.Current.GetInstance<WebViewModel>();
                case "About": return ServiceLocator.Current.GetInstance<AboutViewModel>();
                default: return null;
            }
        }
    }
}
