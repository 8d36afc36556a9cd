/*
 * Keeps one validity flag per figure in a dictionary keyed by the figure's display name. The
 * public properties read and write that dictionary. SetFlag alerts on a change from valid to
 * invalid. A five-second timer, started in the constructor, repeats the alert for every invalid
 * flag while continuous alerts are on. Every alert goes to the sound service, and also to the
 * local notification service when StateService enables it. The lock on the dictionary is needed
 * because the setters and the timer run on different threads.
 */
using System.Collections.Generic;
using System.Timers;
using VallaTro.Services.NotificationServices;

namespace VallaTro.Services
{
    /// <summary>
    /// Alerts when a position figure breaks its alarm limit: the flags are set by the position
    /// page, and a flag turning false alerts once, or every few seconds while it stays false when
    /// continuous alerts are on. A lost receiver link, which the main window reports, alerts when
    /// that alert is on.
    /// </summary>
    public class AlarmNotificationService
    {
        /// <summary>
        /// 5000 ms between repeated alerts.
        /// </summary>
        private const double RepeatInterval = 5000;

        private readonly StateService _stateService;
        private readonly SoundNotificationService _soundNotificationService;
        private readonly LocalNotificationService _localNotificationService;
        /// <summary>
        /// The keys also start the alert text, for example "PDOP is out of its alarm limit".
        /// </summary>
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        private readonly Timer _repeatTimer = new Timer(RepeatInterval);

        public AlarmNotificationService(StateService stateService, SoundNotificationService soundNotificationService,
            LocalNotificationService localNotificationService)
        {
            _stateService = stateService;
            _soundNotificationService = soundNotificationService;
            _localNotificationService = localNotificationService;
            // The timer runs for the whole life of the service; nothing here stops it.
            _repeatTimer.Elapsed += (s, e) => RepeatAlerts();
            _repeatTimer.Start();
        }

        public bool IsDifferentialValid { get => IsValid("Differential"); set => SetFlag("Differential", value); }
        public bool IsHRmsValid { get => IsValid("HRMS"); set => SetFlag("HRMS", value); }
        public bool IsD3RmsValid { get => IsValid("3D RMS"); set => SetFlag("3D RMS", value); }
        public bool IsPdopValid { get => IsValid("PDOP"); set => SetFlag("PDOP", value); }
        public bool IsSatsNumberValid { get => IsValid("Satellites used"); set => SetFlag("Satellites used", value); }
        public bool IsDiffAgeValid { get => IsValid("Differential age"); set => SetFlag("Differential age", value); }

        /// <summary>
        /// A figure that has never been set counts as valid, so it can't alert before its first
        /// report.
        /// </summary>
        private bool IsValid(string figure)
        {
            lock (_flags)
                return !_flags.TryGetValue(figure, out bool valid) || valid;
        }

        private void SetFlag(string figure, bool valid)
        {
            bool wasValid;
            lock (_flags)
            {
                // Only a change from valid to invalid alerts. Setting false twice in a row alerts
                // once, and any later alerts come from the timer.
                wasValid = !_flags.TryGetValue(figure, out bool old) || old;
                _flags[figure] = valid;
            }
            if (wasValid && !valid)
                Alert(figure + " is out of its alarm limit");
        }

        private void RepeatAlerts()
        {
            if (!_stateService.IsContinuousAlert)
                return;
            // Collects the invalid figures under the lock, then alerts outside it, so slow
            // notification services never hold the lock against the setters.
            List<string> broken = new List<string>();
            lock (_flags)
                foreach (var flag in _flags)
                    if (!flag.Value)
                        broken.Add(flag.Key);
            foreach (var figure in broken)
                Alert(figure + " is out of its alarm limit");
        }

        public void OnConnectionLost()
        {
            // The switch is read at each call, so changing it in StateService takes effect at
            // once.
            if (_stateService.IsLostConnectionAlert)
                Alert("Receiver connection lost");
        }

        private void Alert(string message)
        {
            _soundNotificationService.PushNotification(message);
            if (_stateService.IsLocalNotification)
                _localNotificationService.PushNotification(message);
        }
    }
}
