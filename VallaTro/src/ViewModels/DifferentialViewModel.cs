/*
 * Keeps the caster address, credentials and protocol the page edits, and passes them as they stand
 * to NtripClient. LoadMountpoints asks the caster for its list and fills Mountpoints, and Start
 * opens the stream for the chosen mountpoint's name. The static GGA switch and coordinates have no
 * field here: they read and write DataProvider, so anything else that reads Data sees a change at
 * once. Each of those setters raises PropertyChanged itself, because Set needs a field to pass by
 * ref. Each command is built on first use and then reused.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VallaTro.Enums;
using VallaTro.Models.NTrip;
using VallaTro.Services;

namespace VallaTro.ViewModels
{
    /// <summary>
    /// The differential page: a caster's mountpoint list, and the correction stream from one
    /// mountpoint to the receiver, with a fixed position sent back instead of the receiver's own
    /// when static GGA is chosen.
    /// </summary>
    public class DifferentialViewModel : ViewModelBase
    {
        private readonly NtripClient _ntripClient;

        private NtripProtocolType _protocolType;
        private string _host;
        /// <summary>
        /// 2101 is the port commonly registered for NTRIP casters, so the page starts with it until
        /// another is typed.
        /// </summary>
        private int _port = 2101;
        private string _username;
        private string _password;
        private List<Mountpoint> _mountpoints = new List<Mountpoint>();
        private Mountpoint _selectedMountpoint;

        public DataProvider Data { get; }
        public StateService StateService { get; }

        public DifferentialViewModel(NtripClient ntripClient, DataProvider data, StateService stateService)
        {
            _ntripClient = ntripClient;
            Data = data;
            StateService = stateService;
        }

        /// <summary>
        /// The protocol picker offers exactly these two values, HTTP first.
        /// </summary>
        public NtripProtocolType[] ProtocolTypes { get; } = { NtripProtocolType.HTTP, NtripProtocolType.HTTPS };

        public NtripProtocolType ProtocolType { get => _protocolType; set => Set(ref _protocolType, value); }
        public string Host { get => _host; set => Set(ref _host, value); }
        public int Port { get => _port; set => Set(ref _port, value); }
        public string Username { get => _username; set => Set(ref _username, value); }
        public string Password { get => _password; set => Set(ref _password, value); }
        public List<Mountpoint> Mountpoints { get => _mountpoints; set => Set(ref _mountpoints, value); }
        public Mountpoint SelectedMountpoint { get => _selectedMountpoint; set => Set(ref _selectedMountpoint, value); }

        public bool IsStaticGga
        {
            get => Data.IsNtripStaticGga;
            set
            {
                Data.IsNtripStaticGga = value;
                RaisePropertyChanged();
            }
        }

        public double StaticLatitude
        {
            get => Data.StaticLatitude;
            set
            {
                Data.StaticLatitude = value;
                RaisePropertyChanged();
            }
        }

        public double StaticLongitude
        {
            get => Data.StaticLongitude;
            set
            {
                Data.StaticLongitude = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _loadMountpointsCommand;
        /// <summary>
        /// The command starts the load without waiting for it. The result reaches the view through
        /// the Mountpoints change notification once the caster answers.
        /// </summary>
        public RelayCommand LoadMountpointsCommand => _loadMountpointsCommand ?? (_loadMountpointsCommand = new RelayCommand(async () => await LoadMountpoints()));

        private RelayCommand _startCommand;
        public RelayCommand StartCommand => _startCommand ?? (_startCommand = new RelayCommand(async () => await Start()));

        private RelayCommand _stopCommand;
        public RelayCommand StopCommand => _stopCommand ?? (_stopCommand = new RelayCommand(_ntripClient.StopNtrip));

        /// <summary>
        /// An empty list when the caster cannot be read; the reason is in StateService.NTripNotification.
        /// </summary>
        public async Task LoadMountpoints()
        {
            // A null from the client becomes an empty list, so Mountpoints is never set to null. A
            // failed load also clears a list shown before.
            Mountpoints = await _ntripClient.GetMountpointsAsync(ProtocolType, Host, Port, Username, Password) ?? new List<Mountpoint>();
        }

        public Task Start()
        {
            // Nothing is checked here; with no mountpoint chosen, the name passed is null.
            return _ntripClient.StartNtrip(ProtocolType, Host, Port, SelectedMountpoint?.MountPointName, Username, Password);
        }
    }
}
