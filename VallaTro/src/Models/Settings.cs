/*
 * Gathers user preferences into one mutable object: the receiver connection type, the last used
 * USB device, baud rate and Bluetooth address, altitude, datum and antenna options, the NTRIP
 * profile, TCP server and COM port switches, alarms, update checks and UTC sync. It holds values
 * only and has no logic.
 */
using System;
using VallaTro.Enums;
using VallaTro.Models.NTrip;
using VallaTro.Models.Usb;
using InTheHand.Net;

namespace VallaTro.Models
{
    public class Settings
    {
        public ReceiverConnectionType ConnectionType { get; set; }

        public UsbDevice LastConnectedUsbDevice { get; set; }

        public int LastBaudRate { get; set; }

        public BluetoothAddress LastConnectedDeviceAddress { get; set; }

        public bool AutoStartEnabled { get; set; }

        /// <summary>
        /// Starts true, as IsUpdateNotify does, and every other bool here starts false.
        /// </summary>
        public bool ILocationRoundEnabled { get; set; } = true;

        public bool MockLocationEnabled { get; set; }

        public bool EsriAutoStartEnabled { get; set; }

        public OrthometricCountry AltitudeCountry { get; set; }

        public AltitudeReferenceType AltitudeReference { get; set; }

        public string LastOrthometricModel { get; set; }

        public AltitudeUnits AltitudeUnit { get; set; }

        public Profile LastSelectedNTripProfile { get; set; }

        public float AntennaHeight { get; set; }

        public DatumShiftSettings DatumShift { get; set; }

        public int TcpServerPort { get; set; }

        public bool TcpServerEnabled { get; set; }

        public bool ComPortEnabled { get; set; }

        public DateTime? LastUpdateCheck { get; set; }

        /// <summary>
        /// Created up front, so a new instance already has alarm settings to read.
        /// </summary>
        public AlarmSettings AlarmSettings { get; set; } = new AlarmSettings();

        public string LastWebBrowserUrl { get; set; }

        public bool IsUpdateNotify { get; set; } = true;

        public string LastUTCSync { get; set; }

        public bool IstUTCSyncEnabled { get; set; }
    }
}
