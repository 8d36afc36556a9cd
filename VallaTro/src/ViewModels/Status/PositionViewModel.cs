/*
 * Exposes the receiver's position-quality readings (differential status, horizontal and 3D RMS,
 * PDOP, satellites used, differential age) as display strings for binding. It also checks each
 * reading against the limits in AlarmSettings and passes the result to AlarmNotificationService.
 * The checks run as a side effect of reading each getter, and only while the receiver is connected
 * and NMEA data is arriving. Every DataProvider property-change notification is re-raised under
 * the same name, so a bound getter whose name matches is read again and rechecked. When the
 * connection drops or NMEA data stops, all validity flags are reset to true.
 */
using GalaSoft.MvvmLight;

using System;
using System.Globalization;

using VallaTro.Enums;
using VallaTro.Enums.Nmea;
using VallaTro.Models;
using VallaTro.Services;

namespace VallaTro.ViewModels.Status
{
    public class PositionViewModel : ViewModelBase
    {
        /// <summary>
        /// A configured limit equal to zero disables its check.
        /// </summary>
        private const float SETTING_OFF = 0f;
        /// <summary>
        /// Used only to format the differential age; a decimal comma in the result is then turned
        /// into a point.
        /// </summary>
        private CultureInfo CULTURE;
        public readonly AlarmSettings Settings;
        private AlarmNotificationService _notificationService;

        public DataProvider Data { get; set; }

        /// <summary>
        /// Reading any of these properties can change a validity flag and notify the alarm service.
        /// </summary>
        public DiffStatus DiffStatus => UpdateDifferentialStatus();
        public string HRms => UpdateHRms();
        public string D3Rms => UpdateD3Rms();
        public string Pdop => UpdatePdop();
        public string SatsUsed => UpdateSatsUsed();
        public string DiffAge => UpdateDifferentialAge();

        private bool _isDifferentialValid = true;
        /// <summary>
        /// Set raises PropertyChanged only when the value changes, but the alarm service is
        /// assigned on every set, even with an unchanged value.
        /// </summary>
        public bool IsDifferentialValid
        {
            get => _isDifferentialValid;
            set
            { 
                Set(ref _isDifferentialValid, value);
                _notificationService.IsDifferentialValid = IsDifferentialValid;
            }
        }

        private bool _isHRmsValid = true;
        public bool IsHRmsValid
        {
            get => _isHRmsValid;
            set
            {
                Set(ref _isHRmsValid, value);
                _notificationService.IsHRmsValid = IsHRmsValid;
            }
        }

        private bool _isD3RmsValid = true;
        public bool IsD3RmsValid
        {
            get => _isD3RmsValid;
            set
            {
                Set(ref _isD3RmsValid, value);
                _notificationService.IsD3RmsValid = IsD3RmsValid;
            }
        }

        private bool _isPdopValid = true;
        public bool IsPdopValid
        {
            get => _isPdopValid;
            set
            {
                Set(ref _isPdopValid, value);
                _notificationService.IsPdopValid = IsPdopValid;
            }
        }

        private bool _isSatsUsedValid = true;
        public bool IsSatsUsedValid
        {
            get => _isSatsUsedValid;
            set
            {
                Set(ref _isSatsUsedValid, value);
                // The matching alarm-service property is named IsSatsNumberValid.
                _notificationService.IsSatsNumberValid = IsSatsUsedValid;
            }
        }

        private bool _isDifferentialAgeValid = true;
        public bool IsDifferentialAgeValid
        {
            get => _isDifferentialAgeValid;
            set
            {
                Set(ref _isDifferentialAgeValid, value);
                _notificationService.IsDiffAgeValid = IsDifferentialAgeValid;
            }
        }

        public StateService StateService { get; set; }

        /// <summary>
        /// AlarmSettings and AlarmNotificationService come from the service locator, so both must
        /// be registered before construction; data and stateService are used at once to attach
        /// handlers.
        /// </summary>
        public PositionViewModel(DataProvider data, StateService stateService)
        {
            Settings = CommonServiceLocator.ServiceLocator.Current.GetInstance<AlarmSettings>();
            _notificationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<AlarmNotificationService>();

            CULTURE = new CultureInfo("sv-SE");

            Data = data;

            StateService = stateService;

            StateService.PropertyChanged += StateServiceOnPropertyChanged;
            // Re-raising on this view model makes bound views read the computed getters again,
            // which reruns their limit checks.
            Data.PropertyChanged += (s, e) =>
            {
                RaisePropertyChanged(e.PropertyName);
            };
        }

        private void StateServiceOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other StateService property changes are ignored here.
            if (e.PropertyName == nameof(StateService.ReceiverConnectionStatus) ||
                    e.PropertyName == nameof(StateService.NmeaReceiverStatus))
            {
                // Either a disconnect or a stop in NMEA data clears every alarm flag, so old
                // failures do not persist while there is no live data.
                if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Disconnected ||
                     StateService.NmeaReceiverStatus == NMEAReceiverStatus.NotReceiving)
                {
                    IsDifferentialValid   = true;
                    IsHRmsValid           = true;
                    IsD3RmsValid          = true;
                    IsPdopValid           = true;
                    IsSatsUsedValid       = true;
                    IsDifferentialAgeValid = true;
                }
            }
        }

        /// <summary>
        /// Without a live connection the flag keeps its last value (or the reset value true), and
        /// only the raw status is returned.
        /// </summary>
        private DiffStatus UpdateDifferentialStatus()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                IsDifferentialValid = CheckDifferentialValid();
            }
            return Data.DiffStatus;
        }

        private string UpdateHRms()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                // The limit is treated as off when its text equals that of 0f. Example: limit 0.05
                // and HRms 0.03 gives valid; HRms exactly 0.05 fails, because the comparison is
                // strict.
                IsHRmsValid = Settings.H_RMS_Limit.ToString() == SETTING_OFF.ToString() || Data.HRms < Settings.H_RMS_Limit;
            }
            // Formats to three decimals in the current culture and replaces every comma with a
            // point, e.g. 0.0123 becomes "0.012".
            return Data.HRms.ToString("#,0.000").Replace(',', '.');
        }

        private string UpdateD3Rms()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                IsD3RmsValid = Settings.D_RMS_Limit.ToString() == SETTING_OFF.ToString() || Data.D3Rms < Settings.D_RMS_Limit;
            }
            return Data.D3Rms.ToString("#,0.000").Replace(',', '.');
        }

        private string UpdatePdop()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                // Example: mask 3 and PDOP 2.5 gives valid; PDOP 3.0 fails the strict comparison.
                IsPdopValid = Settings.PDOP_Mask == 0 || Data.Pdop < Settings.PDOP_Mask;
            }
            return Data.Pdop.ToString("#,0.0").Replace(',', '.');
        }

        private string UpdateSatsUsed()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                // The satellite count only has to reach the setting, e.g. a setting of 5 with 5
                // used is valid.
                IsSatsUsedValid = Settings.SatsNumber == 0 || Data.SatsUsed >= Settings.SatsNumber;
            }
            return Data.SatsUsed.ToString();
        }

        private string UpdateDifferentialAge()
        {
            if (StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected &&
                    StateService.NmeaReceiverStatus == NMEAReceiverStatus.Receiving)
            {
                // Example: a limit of 10 with an age of 10 fails, because the comparison is
                // strict.
                IsDifferentialAgeValid = Settings.DifferentialAge == 0 || Data.DiffAge < Settings.DifferentialAge;
            }
            return Data.DiffAge.ToString(CULTURE).Replace(',', '.');
        }

        /// <summary>
        /// Each stricter setting accepts a subset of the fix kinds accepted by the looser one: any
        /// DGNSS accepts DGPS, float and fixed RTK; fixed-or-float drops DGPS; fixed accepts only
        /// RTK.
        /// </summary>
        private bool CheckDifferentialValid()
        {
            DiffStatus rtk = Data.DiffStatus;
            DifferentialType dif = Settings.Differential;

            switch (dif)
            {
                case DifferentialType.Off: // OFF
                    return true;

                case DifferentialType.Any_DGNSS: // Any DGxNSS
                    return rtk == DiffStatus.DgpsFix || rtk == DiffStatus.FloatRtk || rtk == DiffStatus.Rtk;

                case DifferentialType.RTK_FixedOrFloat: // RTK Fixed or Float
                    return rtk == DiffStatus.FloatRtk || rtk == DiffStatus.Rtk;

                case DifferentialType.RTK_Fixed: // RTK Fixed
                    return rtk == DiffStatus.Rtk;
            }
            // Any DifferentialType value not handled above counts as invalid.
            return false;
        }
    }
}
