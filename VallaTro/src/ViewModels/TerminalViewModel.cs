/*
 * Lets the user pause or resume the terminal feed and send typed commands to the receiver over the
 * link StateService reports, either Bluetooth or USB. Each non-empty message is UTF-8 encoded with
 * a CRLF terminator, sent, and then flashes the Tx indicator. It is also added to a short history
 * of distinct commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VallaTro.Enums;
using VallaTro.Services;

namespace VallaTro.ViewModels
{
    public class TerminalViewModel : ViewModelBase
    {
        private BluetoothService _bluetoothService;
        private UsbService _usbService;

        #region Fields
        private string _pauseBtnText = "Pause";
        private string _message = string.Empty;
        #endregion

        #region Properties
        public DataProvider DataProvider { get; set; }
        public StateService StateService { get; set; }

        public ObservableCollection<string> CommandsHistory { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// The history holds at most five distinct commands, and the oldest is dropped first.
        /// </summary>
        private int _maxCommandsHistoryCount = 5;
        #endregion

        #region Constructor
        public TerminalViewModel(DataProvider dataProvider, BluetoothService bluetoothService,
            UsbService usbService, StateService stateService)
        {
            DataProvider = dataProvider;
            _bluetoothService = bluetoothService;
            _usbService = usbService;
            StateService = stateService;
        }
        #endregion

        #region Commands

        public string PauseBtnText
        {
            get => _pauseBtnText;
            set
            {
                _pauseBtnText = value;
                RaisePropertyChanged();
            }
        }
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _terminalPauseCommand;
        public RelayCommand TerminalPauseCommand => _terminalPauseCommand ??
                                                    (_terminalPauseCommand =
                                                        new RelayCommand(SwitchPauseTerminal));

        private RelayCommand _sendMsgCommand;
        public RelayCommand SendMsgCommand => _sendMsgCommand ??
                                              (_sendMsgCommand =
                                                  new RelayCommand(SendMessage));

        #endregion

        #region Methods
        /// <summary>
        /// Toggles the shared DataProvider flag and labels the button with its next action: "Play"
        /// while paused, "Pause" while running.
        /// </summary>
        private void SwitchPauseTerminal()
        {
            if (DataProvider.IsTerminalActive)
            {
                DataProvider.IsTerminalActive = false;
                PauseBtnText = "Play";
            }
            else
            {
                DataProvider.IsTerminalActive = true;
                PauseBtnText = "Pause";
            }
        }

        private void SendMessage()
        {
            // Null or empty input sends nothing and leaves the history unchanged; whitespace-only
            // text is still sent.
            if (!string.IsNullOrEmpty(Message))
            {
                // Any connection type other than Bluetooth or USB writes nothing, but the Tx blink
                // and the history update below still happen.
                switch (StateService.ConnectionType)
                {
                    case ReceiverConnectionType.Bluetooth:
                        // CRLF is appended after the text, so a three-character ASCII command goes
                        // out as five bytes.
                        _bluetoothService.WriteToStream(Encoding.UTF8.GetBytes(Message + "\r\n"));
                        break;
                    case ReceiverConnectionType.USB:
                        _usbService.WriteToStream(Encoding.UTF8.GetBytes(Message + "\r\n"));
                        break;
                }

                StateService.BlinkIndicator(IndicatorType.Tx);

                // A repeated command is neither added again nor moved to the end. With five
                // entries a to e, sending f removes a (index 0) and appends f; sending c instead
                // leaves the history as it is.
                if (!CommandsHistory.Contains(Message))
                {
                    if (CommandsHistory.Count >= _maxCommandsHistoryCount)
                        CommandsHistory.Remove(CommandsHistory[0]);

                    CommandsHistory.Add(Message);
                }
                    
            }
        }
        #endregion
    }
}
