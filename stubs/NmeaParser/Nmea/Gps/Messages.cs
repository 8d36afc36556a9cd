// Stand-in for the NMEA sentence library: the GGA, GSA, GST and GSV sentences the project reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NmeaParser.Nmea.Gps
{
    /// <summary>Fix data.</summary>
    public class Gga : NmeaMessage
    {
        public Gga(string type, string[] parts) : base(type, parts)
        {
            if (parts[0].Length >= 6)
                FixTime = TimeSpan.ParseExact(parts[0].Substring(0, 6), "hhmmss", CultureInfo.InvariantCulture)
                    .Add(TimeSpan.FromSeconds(parts[0].Length > 6 ? ToDouble("0" + parts[0].Substring(6)) : 0));
            Quality = ToInt(parts[5]);
            NumberOfSatellites = ToInt(parts[6]);
            DgpsAge = parts.Length > 12 ? ToDouble(parts[12]) : double.NaN;
        }

        /// <summary>UTC time of the fix; null when the receiver sends none.</summary>
        public TimeSpan? FixTime { get; }

        /// <summary>0 invalid, 1 GPS, 2 DGPS, 4 RTK fixed, 5 RTK float.</summary>
        public int Quality { get; }

        public int NumberOfSatellites { get; }

        /// <summary>Seconds since the last differential update; NaN when empty.</summary>
        public double DgpsAge { get; }
    }

    /// <summary>Satellites used in the fix and dilution of precision.</summary>
    public class Gsa : NmeaMessage
    {
        public Gsa(string type, string[] parts) : base(type, parts)
        {
            SVs = parts.Skip(2).Take(12).Where(p => p.Length > 0).Select(p => ToInt(p)).ToList();
            Pdop = ToDouble(parts[14]);
            SystemId = parts.Length > 17 && parts[17].Length > 0 ? ToInt(parts[17]) : 1;
        }

        public IReadOnlyList<int> SVs { get; }

        public double Pdop { get; }

        /// <summary>The GNSS system ID field of NMEA 4.1; 1 (GPS) when the sentence has none.</summary>
        public int SystemId { get; }
    }

    /// <summary>Pseudorange error statistics, in metres.</summary>
    public class Gst : NmeaMessage
    {
        public Gst(string type, string[] parts) : base(type, parts)
        {
            SigmaLatitudeError = ToDouble(parts[5]);
            SigmaLongitudeError = ToDouble(parts[6]);
            SigmaHeightError = ToDouble(parts[7]);
        }

        public double SigmaLatitudeError { get; }

        public double SigmaLongitudeError { get; }

        public double SigmaHeightError { get; }
    }

    /// <summary>Satellites in view, up to four a sentence.</summary>
    public class Gsv : NmeaMessage
    {
        public Gsv(string type, string[] parts) : base(type, parts)
        {
            SVsInView = ToInt(parts[2]);
            var svs = new List<SatelliteVehicle>();
            for (int i = 3; i + 3 < parts.Length && parts[i].Length > 0; i += 4)
                svs.Add(new SatelliteVehicle(parts, i));
            SVs = svs;
        }

        public int SVsInView { get; }

        public IReadOnlyList<SatelliteVehicle> SVs { get; }
    }
}
