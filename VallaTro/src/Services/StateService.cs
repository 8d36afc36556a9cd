/*
 * Shared observable state that services write and the pages bind to. The constructor copies the
 * connection type and the mock-location switch from Settings; the other properties start at their
 * defaults. Set from ObservableObject notifies only when the value changes.
 * AlarmNotificationService reads the alert switches at each alert, and NmeaParser drives
 * NmeaReceiverStatus.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using VallaTro.Enums;
using VallaTro.Enums.Nmea;
using VallaTro.Models;

namespace VallaTro.Services
{
    /// <summary>
    /// The app's state that the pages and services share. Every property notifies under its own
    /// name. Notification is the last message of the local notification service, and IsTxBlinking
    /// the Tx indicator the main window shows.
    /// </summary>
    public class StateService : ObservableObject
    {
        public StateService(Settings settings)
        {
            ConnectionType = settings.ConnectionType;
            IsMockLocationEnabled = settings.MockLocationEnabled;
        }

        private ReceiverConnectionType _connectionType;
        public ReceiverConnectionType ConnectionType
        {
            get => _connectionType;
            set => Set(ref _connectionType, value);
        }

        /// <summary>
        /// Starts as Disconnected until a connection is made.
        /// </summary>
        private ReceiverConnectionStatus _receiverConnectionStatus = ReceiverConnectionStatus.Disconnected;
        public ReceiverConnectionStatus ReceiverConnectionStatus
        {
            get => _receiverConnectionStatus;
            set => Set(ref _receiverConnectionStatus, value);
        }

        /// <summary>
        /// NmeaParser sets this to Receiving on each parsed sentence and back to NotReceiving after
        /// silence or on Stop.
        /// </summary>
        private NMEAReceiverStatus _nmeaReceiverStatus = NMEAReceiverStatus.NotReceiving;
        public NMEAReceiverStatus NmeaReceiverStatus
        {
            get => _nmeaReceiverStatus;
            set => Set(ref _nmeaReceiverStatus, value);
        }

        private NTripServiceStatus _nTripServiceStatus;
        public NTripServiceStatus NTripServiceStatus
        {
            get => _nTripServiceStatus;
            set => Set(ref _nTripServiceStatus, value);
        }

        private NTripNotification? _nTripNotification;
        public NTripNotification? NTripNotification
        {
            get => _nTripNotification;
            set => Set(ref _nTripNotification, value);
        }

        private bool _isRtkStatsActive;
        public bool IsRtkStatsActive
        {
            get => _isRtkStatsActive;
            set => Set(ref _isRtkStatsActive, value);
        }

        private bool _isMockLocationEnabled;
        public bool IsMockLocationEnabled
        {
            get => _isMockLocationEnabled;
            set => Set(ref _isMockLocationEnabled, value);
        }

        private UpdatingPopupType? _updatePopupToShow;
        public UpdatingPopupType? UpdatePopupToShow
        {
            get => _updatePopupToShow;
            set => Set(ref _updatePopupToShow, value);
        }

        /// <summary>
        /// An int, unlike the alert switches below, which are bools.
        /// </summary>
        private int _lowBatteryAlert;
        public int LowBatteryAlert
        {
            get => _lowBatteryAlert;
            set => Set(ref _lowBatteryAlert, value);
        }

        private bool _isLostConnectionAlert;
        public bool IsLostConnectionAlert
        {
            get => _isLostConnectionAlert;
            set => Set(ref _isLostConnectionAlert, value);
        }

        private bool _isContinuousAlert;
        public bool IsContinuousAlert
        {
            get => _isContinuousAlert;
            set => Set(ref _isContinuousAlert, value);
        }

        private bool _isLocalNotification;
        public bool IsLocalNotification
        {
            get => _isLocalNotification;
            set => Set(ref _isLocalNotification, value);
        }

        private string _notification;
        public string Notification
        {
            get => _notification;
            set => Set(ref _notification, value);
        }

        private bool _isTxBlinking;
        public bool IsTxBlinking
        {
            get => _isTxBlinking;
            set => Set(ref _isTxBlinking, value);
        }

        /// <summary>
        /// Read from the assembly's metadata on every get.
        /// </summary>
        public Version CurrentAppVersion => typeof(StateService).Assembly.GetName().Version;

        /// <summary>
        /// Lights the indicator for a fifth of a second.
        /// </summary>
        public void BlinkIndicator(IndicatorType indicator)
        {
            IsTxBlinking = true;
            // The continuation runs on a thread-pool thread, so the change back to false is raised
            // there. Two blinks less than 200 ms apart end when the first delay runs out.
            Task.Delay(200).ContinueWith(t => IsTxBlinking = false);
        }
    }
}
