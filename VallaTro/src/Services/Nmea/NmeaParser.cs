/*
 * Turns receiver output into DataProvider values. Start begins a background reader thread and a
 * silence timer; each line goes to ParseLine. ParseLine records the line for the terminal, parses
 * it, pushes the silence timer back and dispatches by sentence type. Stop and Read share _reader
 * to tell a deliberate stop from the stream ending by itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NmeaParser.Nmea;
using NmeaParser.Nmea.Gps;
using VallaTro.Enums;
using VallaTro.Enums.Nmea;
using VallaTro.Models.NmeaMessages;

namespace VallaTro.Services.Nmea
{
    /// <summary>
    /// Reads the receiver's sentences line by line on a background thread and fills DataProvider.
    /// NmeaReceiverStatus is Receiving while sentences arrive and NotReceiving once none has come
    /// for SilenceTimeout. ConnectionLost is raised when reading ends by itself, not through Stop.
    /// </summary>
    public class NmeaParser
    {
        /// <summary>
        /// Milliseconds without a parsed sentence before the status turns to NotReceiving.
        /// </summary>
        private const int SilenceTimeout = 3000;
        private const int TerminalLines = 100;

        /// <summary>
        /// Captures the text inside each parenthesised group, without the parentheses:
        /// "(GPS,L1,8,45)" gives "GPS,L1,8,45".
        /// </summary>
        private static readonly Regex RtkStatGroup = new Regex(@"\(([^)]*)\)");

        private readonly DataProvider _data;
        private readonly StateService _stateService;
        private readonly UTCTimeSync _utcTimeSync;
        private readonly Dictionary<int, BrirariaSatelliteSystem> _systems = SatelliteService.GetBrirariaSatelliteSystems("N/A", "N/A");
        private readonly Queue<string> _terminal = new Queue<string>();
        private Thread _reader;
        private Timer _silenceTimer;

        public event EventHandler ConnectionLost;

        public NmeaParser(DataProvider data, StateService stateService, UTCTimeSync utcTimeSync)
        {
            _data = data;
            _stateService = stateService;
            _utcTimeSync = utcTimeSync;
        }

        /// <summary>
        /// Starts reading the stream; reading ends when the stream ends, fails or is closed.
        /// </summary>
        public void Start(Stream stream)
        {
            // A one-shot timer (period Infinite) that fires once, 3 s from now, unless ParseLine
            // pushes it back first.
            _silenceTimer = new Timer(_ => _stateService.NmeaReceiverStatus = NMEAReceiverStatus.NotReceiving,
                null, SilenceTimeout, Timeout.Infinite);
            // A background thread does not keep the process alive at exit.
            _reader = new Thread(() => Read(stream)) { IsBackground = true };
            _reader.Start();
        }

        public void Stop()
        {
            _silenceTimer?.Dispose();
            _silenceTimer = null;
            // Clearing _reader makes the reader thread, which runs until the stream is closed or
            // fails, end without raising ConnectionLost.
            _reader = null;
            _stateService.NmeaReceiverStatus = NMEAReceiverStatus.NotReceiving;
        }

        private void Read(Stream stream)
        {
            try
            {
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        ParseLine(line);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (TimeoutException)
            {
                // Mono's serial port stream reports a port closed under a pending read this way.
            }
            // Raises ConnectionLost only while this thread is still the current reader, so neither
            // Stop nor a newer Start sees it.
            if (_reader == Thread.CurrentThread)
                ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles one sentence; one that does not parse is only shown on the terminal.
        /// </summary>
        public void ParseLine(string line)
        {
            // Every line is recorded before parsing, including lines that fail to parse.
            if (_data.IsTerminalActive)
            {
                lock (_terminal)
                {
                    _terminal.Enqueue(line);
                    // Keeps at most 100 lines: the 101st pushes out the oldest.
                    if (_terminal.Count > TerminalLines)
                        _terminal.Dequeue();
                    _data.TerminalText = string.Join(Environment.NewLine, _terminal);
                }
            }

            NmeaMessage message;
            try
            {
                message = NmeaMessage.Parse(line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                // A line that fails to parse doesn't count as receiving, so it leaves the silence
                // timer running.
                return;
            }

            _silenceTimer?.Change(SilenceTimeout, Timeout.Infinite);
            _stateService.NmeaReceiverStatus = NMEAReceiverStatus.Receiving;

            switch (message)
            {
                case Gga gga:
                    _data.GgaLine = line;
                    _data.SatsUsed = gga.NumberOfSatellites;
                    // A NaN age means the sentence has no age field.
                    _data.DiffAge = double.IsNaN(gga.DgpsAge) ? 0 : (float)gga.DgpsAge;
                    // Relies on DiffStatus values matching the GGA quality numbers.
                    _data.DiffStatus = (DiffStatus)gga.Quality;
                    _utcTimeSync.OnGga(gga);
                    break;
                case Gsa gsa:
                    _data.Pdop = (float)gsa.Pdop;
                    // A GSA from a system missing from the map still updates PDOP but leaves the
                    // used list as it is.
                    if (_systems.TryGetValue(gsa.SystemId, out BrirariaSatelliteSystem system))
                        _data.UsedSatellites = SatelliteService.MergeSats(_data.UsedSatellites, gsa.SVs, system);
                    break;
                case Gst gst:
                    // Sigmas of 0.03 and 0.04 give an HRms of 0.05; adding a height sigma of 0.12
                    // gives a D3Rms of 0.13.
                    _data.HRms = (float)Math.Sqrt(gst.SigmaLatitudeError * gst.SigmaLatitudeError + gst.SigmaLongitudeError * gst.SigmaLongitudeError);
                    _data.D3Rms = (float)Math.Sqrt(gst.SigmaLatitudeError * gst.SigmaLatitudeError + gst.SigmaLongitudeError * gst.SigmaLongitudeError
                        + gst.SigmaHeightError * gst.SigmaHeightError);
                    break;
                case Gsv gsv:
                    // Sorted by talker prefix: GL for GLONASS, GA for Galileo, anything else for
                    // GPS and SBAS.
                    if (gsv.MessageType.StartsWith("GL"))
                        SatelliteService.UpdateGlonas(_data, gsv.SVs, gsv.SVsInView);
                    else if (gsv.MessageType.StartsWith("GA"))
                        SatelliteService.UpdateGalileo(_data, gsv.SVs, gsv.SVsInView);
                    else
                        SatelliteService.UpdateGpsAndSbas(_data, gsv.SVs, gsv.SVsInView);
                    break;
                // BeiDou and QZSS satellites-in-view sentences arrive here as unknown messages,
                // matched by their full type.
                case UnknownMessage unknown when unknown.MessageType == "GBGSV":
                    SatelliteService.UpdateBeidou(_data, unknown);
                    break;
                case UnknownMessage unknown when unknown.MessageType == "GQGSV":
                    SatelliteService.UpdateQzss(_data, unknown);
                    break;
                // MessageParts[0] is the first field after the message type.
                case UnknownMessage unknown when unknown.MessageType == "PSAT" && unknown.MessageParts[0] == "RTKSTAT":
                    ParseRtkStat(line);
                    break;
            }
        }

        /// <summary>
        /// Reads the reply to $JASC,PSAT,RTKSTAT: $PSAT,RTKSTAT,MODE,TYP,AGE,SUBOPT,DIST, then one
        /// (SYS,FREQ,SATS,SNR,...) group per system, then RSF,BSF,HAG,ACCSTAT,SNT*hh.
        /// </summary>
        private void ParseRtkStat(string line)
        {
            // Removes the "*hh" checksum so that it does not stick to the last field.
            string body = line.Trim();
            int star = body.LastIndexOf('*');
            if (star >= 0)
                body = body.Substring(0, star);

            var channels = new List<SNRQualityChannel>();
            foreach (Match group in RtkStatGroup.Matches(body))
            {
                string[] fields = group.Groups[1].Value.Split(',');
                // The group's first field is the system, then come Freq, Sats, SNR triples.
                // "GPS,L1,8,45,L2,7,40" gives two channels, and an incomplete trailing triple is
                // dropped.
                for (int i = 1; i + 2 < fields.Length; i += 3)
                    channels.Add(new SNRQualityChannel { Freq = fields[i], Sats = fields[i + 1], SNR = fields[i + 2] });
            }

            // Text before the first group, split by commas: [0] "$PSAT", [1] "RTKSTAT", [2] MODE,
            // [3] TYP.
            string[] head = body.Split('(')[0].Split(',');
            // Text after the last group starts with a comma, so [0] is empty and [1] to [4] are
            // RSF, BSF, HAG and ACCSTAT. With no group, LastIndexOf gives -1 and the whole body is
            // used.
            string[] tail = body.Substring(body.LastIndexOf(')') + 1).Split(',');

            _data.Receiving = head[3];
            _data.Channels = channels;
            // Only a field that parses as hexadecimal replaces the previous ACCSTAT; otherwise the
            // old value stays.
            if (tail.Length > 4 && uint.TryParse(tail[4], NumberStyles.HexNumber, null, out _))
                _data.AccStat = tail[4];
        }

        /// <summary>
        /// Puts a GGA sentence for this fixed position, with the current UTC time and its checksum,
        /// into DataProvider.StaticGgaLine.
        /// </summary>
        public void GenerateGpggaCode(double latitude, double longitude)
        {
            // Fixed fields after the position: quality 1, 12 satellites, HDOP 1.0, altitude 0.0 M,
            // geoid separation 0.0 M, and empty age and station. The invariant culture keeps the
            // decimal point a dot.
            string body = string.Format(CultureInfo.InvariantCulture,
                "GPGGA,{0:HHmmss}.00,{1},{2},{3},{4},1,12,1.0,0.0,M,0.0,M,,",
                DateTime.UtcNow, ToNmeaAngle(Math.Abs(latitude), 2), latitude < 0 ? "S" : "N",
                ToNmeaAngle(Math.Abs(longitude), 3), longitude < 0 ? "W" : "E");
            // The NMEA checksum: XOR of every character between '$' and '*', written as two hex
            // digits.
            int checksum = body.Aggregate(0, (sum, c) => sum ^ c);
            _data.StaticGgaLine = "$" + body + "*" + checksum.ToString("X2");
        }

        /// <summary>
        /// Degrees with a fixed number of digits followed by decimal minutes: 48.5 with 2 digits
        /// gives "4830.00000", and 7.25 with 3 digits gives "00715.00000".
        /// </summary>
        private static string ToNmeaAngle(double degrees, int degreeDigits)
        {
            int whole = (int)degrees;
            double minutes = (degrees - whole) * 60;
            return whole.ToString(new string('0', degreeDigits), CultureInfo.InvariantCulture)
                + minutes.ToString("00.00000", CultureInfo.InvariantCulture);
        }
    }
}
