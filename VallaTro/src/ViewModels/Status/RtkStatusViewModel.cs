/*
 * Shows per-frequency satellite counts and signal-to-noise values for six satellite
 * constellations, and colors ten status rows from a hexadecimal accuracy-status word. The
 * constructor subscribes to property changes on the injected DataProvider and StateService. When
 * DataProvider raises "Channels", every display value is reset and then refilled from
 * Data.Channels, sorted by the first letter of each channel's Freq. When it raises "AccStat", all
 * rows go back to the default color and each flagged row gets the alert color. InitializeCommand
 * writes a fixed command string over whichever link is connected and sets
 * StateService.IsRtkStatsActive; when that flag later turns false, rows and values are reset.
 */
using ChannelControl.ViewModel;
using VallaTro.Enums;
using VallaTro.Models.NmeaMessages;
using VallaTro.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace VallaTro.ViewModels.Status
{
    /// <summary>
    /// RaisePropertyChanged comes from MvvmLight's ViewModelBase, and every setter below passes it
    /// a literal string, so renaming a property means renaming its string too or bindings stop
    /// updating.
    /// </summary>
    public class RtkStatusViewModel : ViewModelBase
    {
        /// <summary>
        /// Both transports are read only by Initialize, which picks one according to
        /// StateService.ConnectionType.
        /// </summary>
        private BluetoothService _bluetoothService;
        private UsbService _usbService;



        /// <summary>
        /// Each channel object starts with a satellite count of "0" and a fixed title. The shown
        /// code never reassigns these properties; it only calls UpdateChannel on them, so the
        /// per-constellation collections below always hold the same instances.
        /// </summary>
        public SnrChannelViewModel GpsL1Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "L1" };
        public SnrChannelViewModel GpsL2Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "L2" };
        public SnrChannelViewModel GpsL2CChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "L2C" };
        public SnrChannelViewModel GpsL5Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "L5" };

        public SnrChannelViewModel GlonassG1Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "G1" };
        public SnrChannelViewModel GlonassG2Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "G2" };
        public SnrChannelViewModel GlonassG3Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "G3" };

        public SnrChannelViewModel GalileoE1BChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "E1B" };
        public SnrChannelViewModel GalileoE5AChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "E5A" };
        public SnrChannelViewModel GalileoE5BChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "E5B" };
        public SnrChannelViewModel GalileoE5ABChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "E5AB" };
        public SnrChannelViewModel GalileoE6Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "E6" };

        public SnrChannelViewModel BeiDouB1Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "B1" };
        public SnrChannelViewModel BeiDouB2Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "B2" };
        /// <summary>
        /// B3, B2B and B2AB start with "-" instead of "0", and SetDefaultValues puts the same "-"
        /// back, so a reset keeps them looking distinct from channels that report zero satellites.
        /// </summary>
        public SnrChannelViewModel BeiDouB3Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "-", ChannelTitle = "B3" };
        public SnrChannelViewModel BeiDouB1CChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "B1C" };
        public SnrChannelViewModel BeiDouB2AChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "B2A" };
        public SnrChannelViewModel BeiDouB2BChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "-", ChannelTitle = "B2B" };
        public SnrChannelViewModel BeiDouB2ABChannel { get; set; } = new SnrChannelViewModel() { ChannelSats = "-", ChannelTitle = "B2AB" };

        public SnrChannelViewModel QzssQL1Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "QL1" };
        public SnrChannelViewModel QzssQL2Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "QL2" };
        public SnrChannelViewModel QzssQL3Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "QL3" };

        /// <summary>
        /// Its title "L5" is the same as GPS L5; only its membership in IrnssChannelViewModels
        /// tells the two apart.
        /// </summary>
        public SnrChannelViewModel IrnssL5Channel { get; set; } = new SnrChannelViewModel() { ChannelSats = "0", ChannelTitle = "L5" };

        /// <summary>
        /// All four services must be non-null, because the constructor dereferences StateService
        /// and Data right away, and Initialize dereferences whichever transport it selects.
        /// </summary>
        public RtkStatusViewModel(DataProvider data, StateService stateService, BluetoothService bluetoothService, UsbService usbService)
        {
            Data = data;
            StateService = stateService;
            _bluetoothService = bluetoothService;
            _usbService = usbService;

            // The handlers are attached to the instances passed here; if Data or StateService is
            // later given a new object, the handlers keep listening to the old one while reads go
            // to the new one.
            StateService.PropertyChanged += StateServiceOnPropertyChanged;
            Data.PropertyChanged += ChannelsPropertyChanged;

            // Filling the defaults here means no bound column text is null before the first
            // "Channels" event.
            SetDefaultValues();
            // The rows start in the same color that the "AccStat" and IsRtkStatsActive handlers
            // use to clear them, so every non-alert row looks the same.
            Row1Color = "#757575";
            Row2Color = "#757575";
            Row3Color = "#757575";
            Row4Color = "#757575";
            Row5Color = "#757575";
            Row6Color = "#757575";
            Row7Color = "#757575";
            Row8Color = "#757575";
            Row9Color = "#757575";
            Row10Color = "#757575";
        }

        /// <summary>
        /// Does nothing while the receiver is not Connected; in that case the flag is left as it
        /// was and no command is sent.
        /// </summary>
        private void Initialize()
        {
            if(StateService.ReceiverConnectionStatus == ReceiverConnectionStatus.Connected)
            {
                // The same UTF-8 bytes, ending in CR LF, go to whichever transport matches the
                // connection type. Any other type falls through to the default case, which sends
                // nothing but still reaches the flag assignment below.
                switch (StateService.ConnectionType)
                {
                    case ReceiverConnectionType.Bluetooth:
                        _bluetoothService.WriteToStream(Encoding.UTF8.GetBytes("$JASC,PSAT,RTKSTAT,1\r\n"));
                        break;
                    case ReceiverConnectionType.USB:
                        _usbService.WriteToStream(Encoding.UTF8.GetBytes("$JASC,PSAT,RTKSTAT,1\r\n"));
                        break;
                    default:
                        break;
                }

                // Setting the flag to true causes no reset, because StateServiceOnPropertyChanged
                // acts only when the flag turns false.
                StateService.IsRtkStatsActive = true;
            }
        }

        public RelayCommand InitializeCommand
        {
            // Created on first read and then reused, so every binding shares one command. The true
            // argument tells MvvmLight to keep a strong reference to Initialize's target, and the
            // command can always execute.
            get { return _initializeCommand ?? (_initializeCommand = new RelayCommand(Initialize, true)); }
        }

        /// <summary>
        /// Compares against the literal "IsRtkStatsActive", which must match the name that
        /// StateService raises.
        /// </summary>
        private void StateServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRtkStatsActive")
            {
                // Only the change to false resets rows and values, so the screen clears when the
                // statistics stop.
                if (!StateService.IsRtkStatsActive)
                {
                    Row1Color = "#757575";
                    Row2Color = "#757575";
                    Row3Color = "#757575";
                    Row4Color = "#757575";
                    Row5Color = "#757575";
                    Row6Color = "#757575";
                    Row7Color = "#757575";
                    Row8Color = "#757575";
                    Row9Color = "#757575";
                    Row10Color = "#757575";

                    SetDefaultValues();
                }
            }
        }

        private RelayCommand _initializeCommand;

        /// <summary>
        /// Read by the handlers on every event; Data.Channels, Data.AccStat and Data.Receiving are
        /// the inputs to the display logic.
        /// </summary>
        public DataProvider Data { get; set; }
        public StateService StateService { get; set; }

        /// <summary>
        /// The First, Second and Third column pairs repeat the values of specific frequencies: for
        /// GPS, L1 goes to the first, L2 to the second and L5 to the third column. Each setter
        /// raises a notification even when the value has not changed.
        /// </summary>
        private string _gpsFirstColumnSats;
        public string GpsFirstColumnSats
        {
            get { return _gpsFirstColumnSats; }
            set
            {
                _gpsFirstColumnSats = value;
                RaisePropertyChanged("GpsFirstColumnSats");
            }
        }

        private string _gpsFirstColumnSnr;
        public string GpsFirstColumnSnr
        {
            get { return _gpsFirstColumnSnr; }
            set
            {
                _gpsFirstColumnSnr = value;
                RaisePropertyChanged("GpsFirstColumnSnr");
            }
        }

        private string _gpsSecondColumnSats;
        public string GpsSecondColumnSats
        {
            get { return _gpsSecondColumnSats; }
            set
            {
                _gpsSecondColumnSats = value;
                RaisePropertyChanged("GpsSecondColumnSats");
            }
        }

        private string _gpsSecondColumnSnr;
        public string GpsSecondColumnSnr
        {
            get { return _gpsSecondColumnSnr; }
            set
            {
                _gpsSecondColumnSnr = value;
                RaisePropertyChanged("GpsSecondColumnSnr");
            }
        }

        private string _gpsThirdColumnSats;
        public string GpsThirdColumnSats
        {
            get { return _gpsThirdColumnSats; }
            set
            {
                _gpsThirdColumnSats = value;
                RaisePropertyChanged("GpsThirdColumnSats");
            }
        }

        private string _gpsThirdColumnSnr;
        public string GpsThirdColumnSnr
        {
            get { return _gpsThirdColumnSnr; }
            set
            {
                _gpsThirdColumnSnr = value;
                RaisePropertyChanged("GpsThirdColumnSnr");
            }
        }

        /// <summary>
        /// Each read builds a new collection, but its items are the shared channel instances, so a
        /// view bound to it shows UpdateChannel changes only through those items. The collection
        /// itself never raises add or remove events afterwards.
        /// </summary>
        public ObservableCollection<SnrChannelViewModel> GpsChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    GpsL1Channel, GpsL2Channel, GpsL2CChannel, GpsL5Channel
                };
            }
        }

        private string _glonassFirstColumnSats;
        public string GlonassFirstColumnSats
        {
            get { return _glonassFirstColumnSats; }
            set
            {
                _glonassFirstColumnSats = value;
                RaisePropertyChanged("GlonassFirstColumnSats");
            }
        }

        private string _glonassFirstColumnSnr;
        public string GlonassFirstColumnSnr
        {
            get { return _glonassFirstColumnSnr; }
            set
            {
                _glonassFirstColumnSnr = value;
                RaisePropertyChanged("GlonassFirstColumnSnr");
            }
        }

        private string _glonassSecondColumnSats;
        public string GlonassSecondColumnSats
        {
            get { return _glonassSecondColumnSats; }
            set
            {
                _glonassSecondColumnSats = value;
                RaisePropertyChanged("GlonassSecondColumnSats");
            }
        }

        private string _glonassSecondColumnSnr;
        public string GlonassSecondColumnSnr
        {
            get { return _glonassSecondColumnSnr; }
            set
            {
                _glonassSecondColumnSnr = value;
                RaisePropertyChanged("GlonassSecondColumnSnr");
            }
        }

        public ObservableCollection<SnrChannelViewModel> GlonassChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    GlonassG1Channel, GlonassG2Channel, GlonassG3Channel
                };
            }
        }

        private string _galileoFirstColumnSats;
        public string GalileoFirstColumnSats
        {
            get { return _galileoFirstColumnSats; }
            set
            {
                _galileoFirstColumnSats = value;
                RaisePropertyChanged("GalileoFirstColumnSats");
            }
        }

        private string _galileoFirstColumnSnr;
        public string GalileoFirstColumnSnr
        {
            get { return _galileoFirstColumnSnr; }
            set
            {
                _galileoFirstColumnSnr = value;
                RaisePropertyChanged("GalileoFirstColumnSnr");
            }
        }

        private string _galileoSecondColumnSats;
        public string GalileoSecondColumnSats
        {
            get { return _galileoSecondColumnSats; }
            set
            {
                _galileoSecondColumnSats = value;
                RaisePropertyChanged("GalileoSecondColumnSats");
            }
        }

        private string _galileoSecondColumnSnr;
        public string GalileoSecondColumnSnr
        {
            get { return _galileoSecondColumnSnr; }
            set
            {
                _galileoSecondColumnSnr = value;
                RaisePropertyChanged("GalileoSecondColumnSnr");
            }
        }

        private string _galileoThirdColumnSats;
        public string GalileoThirdColumnSats
        {
            get { return _galileoThirdColumnSats; }
            set
            {
                _galileoThirdColumnSats = value;
                RaisePropertyChanged("GalileoThirdColumnSats");
            }
        }

        private string _galileoThirdColumnSnr;
        public string GalileoThirdColumnSnr
        {
            get { return _galileoThirdColumnSnr; }
            set
            {
                _galileoThirdColumnSnr = value;
                RaisePropertyChanged("GalileoThirdColumnSnr");
            }
        }

        public ObservableCollection<SnrChannelViewModel> GalileoChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    GalileoE1BChannel, GalileoE5AChannel, GalileoE5BChannel, GalileoE5ABChannel, GalileoE6Channel
                };
            }
        }

        private string _beidouFirstColumnSats;
        public string BeidouFirstColumnSats
        {
            get { return _beidouFirstColumnSats; }
            set
            {
                _beidouFirstColumnSats = value;
                RaisePropertyChanged("BeidouFirstColumnSats");
            }
        }

        private string _beidouFirstColumnSnr;
        public string BeidouFirstColumnSnr
        {
            get { return _beidouFirstColumnSnr; }
            set
            {
                _beidouFirstColumnSnr = value;
                RaisePropertyChanged("BeidouFirstColumnSnr");
            }
        }

        private string _beidouSecondColumnSats;
        public string BeidouSecondColumnSats
        {
            get { return _beidouSecondColumnSats; }
            set
            {
                _beidouSecondColumnSats = value;
                RaisePropertyChanged("BeidouSecondColumnSats");
            }
        }

        private string _beidouSecondColumnSnr;
        public string BeidouSecondColumnSnr
        {
            get { return _beidouSecondColumnSnr; }
            set
            {
                _beidouSecondColumnSnr = value;
                RaisePropertyChanged("BeidouSecondColumnSnr");
            }
        }

        private string _beidouThirdColumnSats;
        public string BeidouThirdColumnSats
        {
            get { return _beidouThirdColumnSats; }
            set
            {
                _beidouThirdColumnSats = value;
                RaisePropertyChanged("BeidouThirdColumnSats");
            }
        }

        private string _beidouThirdColumnSnr;
        public string BeidouThirdColumnSnr
        {
            get { return _beidouThirdColumnSnr; }
            set
            {
                _beidouThirdColumnSnr = value;
                RaisePropertyChanged("BeidouThirdColumnSnr");
            }
        }

        /// <summary>
        /// Holds the Freq text of the last B-prefixed channel that matches none of the named BeiDou
        /// frequencies, or "-" after a reset.
        /// </summary>
        private string _beidouThirdColumnFreq;
        public string BeidouThirdColumnFreq
        {
            get { return _beidouThirdColumnFreq; }
            set
            {
                _beidouThirdColumnFreq = value;
                RaisePropertyChanged("BeidouThirdColumnFreq");
            }
        }

        public ObservableCollection<SnrChannelViewModel> BeiDouChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    BeiDouB1Channel, BeiDouB2Channel, BeiDouB3Channel, BeiDouB1CChannel, BeiDouB2AChannel, BeiDouB2BChannel, BeiDouB2ABChannel
                };
            }
        }

        private string _qzssFirstColumnSats;
        public string QzssFirstColumnSats
        {
            get { return _qzssFirstColumnSats; }
            set
            {
                _qzssFirstColumnSats = value;
                RaisePropertyChanged("QzssFirstColumnSats");
            }
        }

        private string _qzssFirstColumnSnr;
        public string QzssFirstColumnSnr
        {
            get { return _qzssFirstColumnSnr; }
            set
            {
                _qzssFirstColumnSnr = value;
                RaisePropertyChanged("QzssFirstColumnSnr");
            }
        }

        private string _qzssSecondColumnSats;
        public string QzssSecondColumnSats
        {
            get { return _qzssSecondColumnSats; }
            set
            {
                _qzssSecondColumnSats = value;
                RaisePropertyChanged("QzssSecondColumnSats");
            }
        }

        private string _qzssSecondColumnSnr;
        public string QzssSecondColumnSnr
        {
            get { return _qzssSecondColumnSnr; }
            set
            {
                _qzssSecondColumnSnr = value;
                RaisePropertyChanged("QzssSecondColumnSnr");
            }
        }

        public ObservableCollection<SnrChannelViewModel> QzssChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    QzssQL1Channel, QzssQL2Channel, QzssQL3Channel
                };
            }
        }

        /// <summary>
        /// IRNSS L5 is reset in SetDefaultValues, but none of the loops in ChannelsPropertyChanged
        /// update it.
        /// </summary>
        public ObservableCollection<SnrChannelViewModel> IrnssChannelViewModels
        {
            get
            {
                return new ObservableCollection<SnrChannelViewModel>()
                {
                    IrnssL5Channel
                };
            }
        }

        /// <summary>
        /// Ten row colors, each set independently, so any combination of rows can show the alert
        /// color at once.
        /// </summary>
        private string _row1Color;
        public string Row1Color
        {
            get { return _row1Color; }
            set
            {
                _row1Color = value;
                RaisePropertyChanged("Row1Color");
            }
        }
        
        private string _row2Color;
        public string Row2Color
        {
            get { return _row2Color; }
            set
            {
                _row2Color = value;
                RaisePropertyChanged("Row2Color");
            }
        }


        private string _row3Color;
        public string Row3Color
        {
            get { return _row3Color; }
            set
            {
                _row3Color = value;
                RaisePropertyChanged("Row3Color");
            }
        }


        private string _row4Color;
        public string Row4Color
        {
            get { return _row4Color; }
            set
            {
                _row4Color = value;
                RaisePropertyChanged("Row4Color");
            }
        }


        private string _row5Color;
        public string Row5Color
        {
            get { return _row5Color; }
            set
            {
                _row5Color = value;
                RaisePropertyChanged("Row5Color");
            }
        }


        private string _row6Color;
        public string Row6Color
        {
            get { return _row6Color; }
            set
            {
                _row6Color = value;
                RaisePropertyChanged("Row6Color");
            }
        }


        private string _row7Color;
        public string Row7Color
        {
            get { return _row7Color; }
            set
            {
                _row7Color = value;
                RaisePropertyChanged("Row7Color");
            }
        }


        private string _row8Color;
        public string Row8Color
        {
            get { return _row8Color; }
            set
            {
                _row8Color = value;
                RaisePropertyChanged("Row8Color");
            }
        }


        private string _row9Color;
        public string Row9Color
        {
            get { return _row9Color; }
            set
            {
                _row9Color = value;
                RaisePropertyChanged("Row9Color");
            }
        }


        private string _row10Color;
        public string Row10Color
        {
            get { return _row10Color; }
            set
            {
                _row10Color = value;
                RaisePropertyChanged("Row10Color");
            }
        }

        /// <summary>
        /// A handler on Data.PropertyChanged that reacts only to "Channels" and "AccStat"; any
        /// other property name passes through with no effect.
        /// </summary>
        private void ChannelsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Channels")
            {
                // Resetting first means a constellation or frequency missing from the new list
                // goes back to its defaults instead of keeping stale numbers.
                SetDefaultValues();

                // Data.Channels and each channel's Freq must be non-null, since Where and
                // StartsWith are called on them. The first letter picks the constellation loop,
                // and the exact string picks the target. For example, Freq "L5" with Sats "7"
                // updates GpsL5Channel and sets GpsThirdColumnSats to "7".
                var gpsChannels = Data.Channels.Where(c => c.Freq.StartsWith("L")).ToArray();
                foreach (var channel in gpsChannels)
                {
                    if (channel.Freq.Equals("L1"))
                    {
                        GpsL1Channel.UpdateChannel(channel.SNR, channel.Sats);
                        GpsFirstColumnSats = channel.Sats;
                        GpsFirstColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("L2"))
                    {
                        GpsL2Channel.UpdateChannel(channel.SNR, channel.Sats);
                        GpsSecondColumnSats = channel.Sats;
                        GpsSecondColumnSnr = channel.SNR;
                    }

                    // This chain is separate from the L1/L2 chain above, so a channel is tested
                    // against both. Only one name can match, though, so each channel still updates
                    // at most one target.
                    if (channel.Freq.Equals("L2C"))
                        GpsL2CChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("L5"))
                    {
                        GpsL5Channel.UpdateChannel(channel.SNR, channel.Sats);
                        GpsThirdColumnSats = channel.Sats;
                        GpsThirdColumnSnr = channel.SNR;
                    }
                }

                // Freq strings starting with "G" but other than G1, G2 and G3 are ignored. G3 has
                // no column pair, only its channel entry.
                var glChannels = Data.Channels.Where(c => c.Freq.StartsWith("G")).ToArray();
                foreach (var channel in glChannels)
                {
                    if (channel.Freq.Equals("G1"))
                    {
                        GlonassG1Channel.UpdateChannel(channel.SNR, channel.Sats);
                        GlonassFirstColumnSats = channel.Sats;
                        GlonassFirstColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("G2"))
                    {
                        GlonassG2Channel.UpdateChannel(channel.SNR, channel.Sats);
                        GlonassSecondColumnSats = channel.Sats;
                        GlonassSecondColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("G3"))
                        GlonassG3Channel.UpdateChannel(channel.SNR, channel.Sats);
                }

                // E1B, E5A and E5B fill the three Galileo columns; E5AB and E6 update only their
                // channel entries, and any other "E" frequency is ignored.
                var gaChannels = Data.Channels.Where(c => c.Freq.StartsWith("E")).ToArray();
                foreach (var channel in gaChannels)
                {
                    if (channel.Freq.Equals("E1B"))
                    {
                        GalileoE1BChannel.UpdateChannel(channel.SNR, channel.Sats);
                        GalileoFirstColumnSats = channel.Sats;
                        GalileoFirstColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("E5A"))
                    {
                        GalileoE5AChannel.UpdateChannel(channel.SNR, channel.Sats);
                        GalileoSecondColumnSats = channel.Sats;
                        GalileoSecondColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("E5B"))
                    {
                        GalileoE5BChannel.UpdateChannel(channel.SNR, channel.Sats);
                        GalileoThirdColumnSats = channel.Sats;
                        GalileoThirdColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("E5AB"))
                        GalileoE5ABChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("E6"))
                        GalileoE6Channel.UpdateChannel(channel.SNR, channel.Sats);
                }

                // Unlike the other loops, BeiDou has a catch-all branch: a Freq such as "B9"
                // matches no named case and lands in the third column together with its own Freq
                // text.
                var bdChannels = Data.Channels.Where(c => c.Freq.StartsWith("B")).ToArray();
                foreach (var channel in bdChannels)
                {
                    if (channel.Freq.Equals("B1"))
                    {
                        BeiDouB1Channel.UpdateChannel(channel.SNR, channel.Sats);
                        BeidouFirstColumnSats = channel.Sats;
                        BeidouFirstColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("B2"))
                    {
                        BeiDouB2Channel.UpdateChannel(channel.SNR, channel.Sats);
                        BeidouSecondColumnSats = channel.Sats;
                        BeidouSecondColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("B3")) BeiDouB3Channel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("B1C")) BeiDouB1CChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("B2A")) BeiDouB2AChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("B2B")) BeiDouB2BChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else if (channel.Freq.Equals("B2AB")) BeiDouB2ABChannel.UpdateChannel(channel.SNR, channel.Sats);
                    else
                    {
                        // When more than one unmatched B channel arrives, each one overwrites the
                        // previous, so the last in list order is the one shown.
                        BeidouThirdColumnSats = channel.Sats;
                        BeidouThirdColumnSnr = channel.SNR;
                        BeidouThirdColumnFreq = channel.Freq;
                    }
                        
                }


                // Only QL1 and QL2 have column pairs; QL3 updates just its channel entry, and any
                // other "Q" frequency is ignored.
                var qzChannels = Data.Channels.Where(c => c.Freq.StartsWith("Q")).ToArray();
                foreach (var channel in qzChannels)
                {
                    if (channel.Freq.Equals("QL1"))
                    {
                        QzssQL1Channel.UpdateChannel(channel.SNR, channel.Sats);
                        QzssFirstColumnSats = channel.Sats;
                        QzssFirstColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("QL2"))
                    {
                        QzssQL2Channel.UpdateChannel(channel.SNR, channel.Sats);
                        QzssSecondColumnSats = channel.Sats;
                        QzssSecondColumnSnr = channel.SNR;
                    }
                    else if (channel.Freq.Equals("QL3"))
                        QzssQL3Channel.UpdateChannel(channel.SNR, channel.Sats);
                }
            }

            // Checked separately from "Channels", so each raised name runs only its own block.
            if (e.PropertyName == "AccStat")
            {
                // Every row is cleared first, so a flag that was set last time and is now clear
                // does not leave its row in the alert color.
                Row1Color = "#757575";
                Row2Color = "#757575";
                Row3Color = "#757575";
                Row4Color = "#757575";
                Row5Color = "#757575";
                Row6Color = "#757575";
                Row7Color = "#757575";
                Row8Color = "#757575";
                Row9Color = "#757575";
                Row10Color = "#757575";

                // Data.AccStat must hold a hexadecimal string, with or without leading zeros but
                // without a "0x" prefix; uint.Parse throws on null, on other text, and on values
                // above FFFFFFFF. For example, "A" parses to 10, which HasFlag then tests bit by
                // bit against the AccStatFlags members.
                var flags = (AccStatFlags)uint.Parse(Data.AccStat, System.Globalization.NumberStyles.HexNumber);


                // Each flag is tested on its own and colors rows 10 down to 2, so a word that
                // carries both NotInRTK and NoDiff colors both rows 8 and 2. Bits that belong to
                // no listed member have no effect.
                if (flags.HasFlag(AccStatFlags.RTKCompromissed)) Row10Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.RTKRecentlySolved)) Row9Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.NotInRTK)) Row8Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.PoorL1SNRs)) Row7Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.FewerThat6L1)) Row6Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.PoorHDOP)) Row5Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.PoorHRMS)) Row4Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.DiffMessageProblems)) Row3Color = "#FF3B30";
                if (flags.HasFlag(AccStatFlags.NoDiff)) Row2Color = "#FF3B30";
                // Row 1 needs both the SafeRtk flag and a Data.Receiving value that matches one of
                // these seven strings exactly, using case-sensitive ordinal comparison; with any
                // other value, including null, the row keeps the default color.
                if (flags.HasFlag(AccStatFlags.SafeRtk) && (Data.Receiving == "RTCM3" || Data.Receiving == "CMR" ||
                                                   Data.Receiving == "CMR+" || Data.Receiving == "ROX" ||
                                                   Data.Receiving == "DFX" || Data.Receiving == "RTCM2" ||
                                                   Data.Receiving == "RTCM_23")) Row1Color = "#FF3B30";
            }
        }

        /// <summary>
        /// Called from the constructor, from the IsRtkStatsActive reset and at the start of each
        /// "Channels" update. Satellite counts become "0" and SNR values become empty, and each
        /// column pair and channel entry is reset.
        /// </summary>
        private void SetDefaultValues()
        {
            GpsFirstColumnSats = "0";
            GpsFirstColumnSnr = "";
            GpsSecondColumnSats = "0";
            GpsSecondColumnSnr = "";
            GpsThirdColumnSats = "0";
            GpsThirdColumnSnr = "";

            GpsL1Channel.UpdateChannel(string.Empty, "0");
            GpsL2Channel.UpdateChannel(string.Empty, "0");
            GpsL2CChannel.UpdateChannel(string.Empty, "0");
            GpsL5Channel.UpdateChannel(string.Empty, "0");

            GlonassFirstColumnSats = "0";
            GlonassFirstColumnSnr = "";
            GlonassSecondColumnSats = "0";
            GlonassSecondColumnSnr = "";

            GlonassG1Channel.UpdateChannel(string.Empty, "0");
            GlonassG2Channel.UpdateChannel(string.Empty, "0");
            GlonassG3Channel.UpdateChannel(string.Empty, "0");

            GalileoFirstColumnSats = "0";
            GalileoFirstColumnSnr = "";
            GalileoSecondColumnSats = "0";
            GalileoSecondColumnSnr = "";
            GalileoThirdColumnSats = "0";
            GalileoThirdColumnSnr = "";

            GalileoE1BChannel.UpdateChannel(string.Empty, "0");
            GalileoE5AChannel.UpdateChannel(string.Empty, "0");
            GalileoE5BChannel.UpdateChannel(string.Empty, "0");
            GalileoE5ABChannel.UpdateChannel(string.Empty, "0");
            GalileoE6Channel.UpdateChannel(string.Empty, "0");

            BeidouFirstColumnSats = "0";
            BeidouFirstColumnSnr = "";
            BeidouSecondColumnSats = "0";
            BeidouSecondColumnSnr = "";
            // The BeiDou third column defaults to "-" for both count and frequency, because it is
            // filled only by the catch-all branch in ChannelsPropertyChanged.
            BeidouThirdColumnSats = "-";
            BeidouThirdColumnSnr = "";
            BeidouThirdColumnFreq = "-";

            BeiDouB1Channel.UpdateChannel(string.Empty, "0");
            BeiDouB2Channel.UpdateChannel(string.Empty, "0");
            BeiDouB3Channel.UpdateChannel(string.Empty, "-");
            BeiDouB1CChannel.UpdateChannel(string.Empty, "0");
            BeiDouB2AChannel.UpdateChannel(string.Empty, "0");
            BeiDouB2BChannel.UpdateChannel(string.Empty, "-");
            BeiDouB2ABChannel.UpdateChannel(string.Empty, "-");

            QzssFirstColumnSats = "0";
            QzssFirstColumnSnr = "";
            QzssSecondColumnSats = "0";
            QzssSecondColumnSnr = "";

            QzssQL1Channel.UpdateChannel(string.Empty, "0");
            QzssQL2Channel.UpdateChannel(string.Empty, "0");
            QzssQL3Channel.UpdateChannel(string.Empty, "0");

            // Resetting the IRNSS entry here keeps it in line with the others, so it shows "0" and
            // an empty SNR after every reset.
            IrnssL5Channel.UpdateChannel(string.Empty, "0");
        }


    }



}
