/*
 * Plain observable store that NmeaParser fills and the pages bind to. It holds per-constellation
 * satellite lists and counts, the raw and the generated GGA lines, quality figures, RTK status and
 * terminal text. Set from ObservableObject notifies only when the new value differs. Lists compare
 * by reference, so a page sees a change only when a new list is assigned. Adding items to the
 * current list raises no notification.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using VallaTro.Enums;
using VallaTro.Models.NmeaMessages;

namespace VallaTro.Services
{
    /// <summary>
    /// What the receiver last reported, shared by the pages. Every property notifies under its own
    /// name; Channels and AccStat notify on every report, even when the value is the same.
    /// </summary>
    public class DataProvider : ObservableObject
    {
        /// <summary>
        /// The satellite lists start empty rather than null, so bindings can enumerate them before
        /// any report.
        /// </summary>
        private List<BrirariaSatelliteVehicle> _gpsSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> GpsSatellites
        {
            get => _gpsSatellites;
            set => Set(ref _gpsSatellites, value);
        }

        private List<BrirariaSatelliteVehicle> _sbasSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> SbasSatellites
        {
            get => _sbasSatellites;
            set => Set(ref _sbasSatellites, value);
        }

        private List<BrirariaSatelliteVehicle> _glonassSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> GlonassSatellites
        {
            get => _glonassSatellites;
            set => Set(ref _glonassSatellites, value);
        }

        private List<BrirariaSatelliteVehicle> _galileoSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> GalileoSatellites
        {
            get => _galileoSatellites;
            set => Set(ref _galileoSatellites, value);
        }

        private List<BrirariaSatelliteVehicle> _beidouSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> BeidouSatellites
        {
            get => _beidouSatellites;
            set => Set(ref _beidouSatellites, value);
        }

        private List<BrirariaSatelliteVehicle> _qzssSatellites = new List<BrirariaSatelliteVehicle>();
        public List<BrirariaSatelliteVehicle> QzssSatellites
        {
            get => _qzssSatellites;
            set => Set(ref _qzssSatellites, value);
        }

        /// <summary>
        /// NmeaParser replaces this with the result of SatelliteService.MergeSats on each GSA
        /// sentence, using the current list as input.
        /// </summary>
        private List<UsedSatelliteVehicle> _usedSatellites = new List<UsedSatelliteVehicle>();
        public List<UsedSatelliteVehicle> UsedSatellites
        {
            get => _usedSatellites;
            set => Set(ref _usedSatellites, value);
        }

        private int _gpsSatsInView;
        public int GpsSatsInView
        {
            get => _gpsSatsInView;
            set => Set(ref _gpsSatsInView, value);
        }

        private int _gpsSatsUsed;
        public int GpsSatsUsed
        {
            get => _gpsSatsUsed;
            set => Set(ref _gpsSatsUsed, value);
        }

        private int _sbasTracked;
        public int SbasTracked
        {
            get => _sbasTracked;
            set => Set(ref _sbasTracked, value);
        }

        private int _sbasRanging;
        public int SbasRanging
        {
            get => _sbasRanging;
            set => Set(ref _sbasRanging, value);
        }

        private int _glonasSatsInView;
        public int GlonasSatsInView
        {
            get => _glonasSatsInView;
            set => Set(ref _glonasSatsInView, value);
        }

        private int _glonassSatsUsed;
        public int GlonassSatsUsed
        {
            get => _glonassSatsUsed;
            set => Set(ref _glonassSatsUsed, value);
        }

        private int _galileoSatsInView;
        public int GalileoSatsInView
        {
            get => _galileoSatsInView;
            set => Set(ref _galileoSatsInView, value);
        }

        private int _galileoSatsUsed;
        public int GalileoSatsUsed
        {
            get => _galileoSatsUsed;
            set => Set(ref _galileoSatsUsed, value);
        }

        private int _beidouSatsInView;
        public int BeidouSatsInView
        {
            get => _beidouSatsInView;
            set => Set(ref _beidouSatsInView, value);
        }

        private int _beidouSatsUsed;
        public int BeidouSatsUsed
        {
            get => _beidouSatsUsed;
            set => Set(ref _beidouSatsUsed, value);
        }

        private int _qzssSatsInView;
        public int QzssSatsInView
        {
            get => _qzssSatsInView;
            set => Set(ref _qzssSatsInView, value);
        }

        private int _qzssSatsUsed;
        public int QzssSatsUsed
        {
            get => _qzssSatsUsed;
            set => Set(ref _qzssSatsUsed, value);
        }

        /// <summary>
        /// NmeaParser stores the raw text of the last GGA sentence here.
        /// </summary>
        private string _ggaLine;
        public string GgaLine
        {
            get => _ggaLine;
            set => Set(ref _ggaLine, value);
        }

        /// <summary>
        /// NmeaParser.GenerateGpggaCode writes a generated GGA sentence for a fixed position here.
        /// </summary>
        private string _staticGgaLine;
        public string StaticGgaLine
        {
            get => _staticGgaLine;
            set => Set(ref _staticGgaLine, value);
        }

        private bool _isNtripStaticGga;
        public bool IsNtripStaticGga
        {
            get => _isNtripStaticGga;
            set => Set(ref _isNtripStaticGga, value);
        }

        private double _staticLatitude;
        public double StaticLatitude
        {
            get => _staticLatitude;
            set => Set(ref _staticLatitude, value);
        }

        private double _staticLongitude;
        public double StaticLongitude
        {
            get => _staticLongitude;
            set => Set(ref _staticLongitude, value);
        }

        /// <summary>
        /// Cast by NmeaParser straight from the GGA quality number.
        /// </summary>
        private DiffStatus _diffStatus;
        public DiffStatus DiffStatus
        {
            get => _diffStatus;
            set => Set(ref _diffStatus, value);
        }

        /// <summary>
        /// Horizontal RMS: the root of the sum of the squared latitude and longitude sigmas from
        /// GST.
        /// </summary>
        private float _hRms;
        public float HRms
        {
            get => _hRms;
            set => Set(ref _hRms, value);
        }

        /// <summary>
        /// Like HRms, with the height sigma added under the root.
        /// </summary>
        private float _d3Rms;
        public float D3Rms
        {
            get => _d3Rms;
            set => Set(ref _d3Rms, value);
        }

        private float _pdop;
        public float Pdop
        {
            get => _pdop;
            set => Set(ref _pdop, value);
        }

        /// <summary>
        /// The GGA satellite count, used for the whole fix.
        /// </summary>
        private int _satsUsed;
        public int SatsUsed
        {
            get => _satsUsed;
            set => Set(ref _satsUsed, value);
        }

        /// <summary>
        /// NmeaParser stores 0 when GGA carries no differential age.
        /// </summary>
        private float _diffAge;
        public float DiffAge
        {
            get => _diffAge;
            set => Set(ref _diffAge, value);
        }

        /// <summary>
        /// NmeaParser fills this from the TYP field of the RTKSTAT reply.
        /// </summary>
        private string _receiving;
        public string Receiving
        {
            get => _receiving;
            set => Set(ref _receiving, value);
        }

        /// <summary>
        /// Starts true, so NmeaParser collects terminal lines from the first sentence; while false,
        /// lines are not recorded.
        /// </summary>
        private bool _isTerminalActive = true;
        public bool IsTerminalActive
        {
            get => _isTerminalActive;
            set => Set(ref _isTerminalActive, value);
        }

        /// <summary>
        /// Up to 100 of the latest lines, joined with the platform's newline.
        /// </summary>
        private string _terminalText;
        public string TerminalText
        {
            get => _terminalText;
            set => Set(ref _terminalText, value);
        }

        private string _currentWebBrowserUrl;
        public string CurrentWebBrowserUrl
        {
            get => _currentWebBrowserUrl;
            set => Set(ref _currentWebBrowserUrl, value);
        }

        private List<SNRQualityChannel> _channels = new List<SNRQualityChannel>();
        public List<SNRQualityChannel> Channels
        {
            get => _channels;
            set
            {
                // Assigning without comparing means bindings refresh on every RTKSTAT reply, even
                // when the new list has the same content.
                _channels = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The RTK status reply's ACCSTAT field, as hexadecimal text.
        /// </summary>
        private string _accStat;
        public string AccStat
        {
            get => _accStat;
            set
            {
                _accStat = value;
                RaisePropertyChanged();
            }
        }
    }
}
