using System;
using NmeaParser.Nmea.Gps;
using VallaTro.Enums.Nmea;

namespace VallaTro.Models.NmeaMessages
{
    /// <summary>
    /// A satellite in view of one system, stamped when it was seen; Opacity is 1 when it is used
    /// in the fix and 0.5 otherwise.
    /// </summary>
    public class BrirariaSatelliteVehicle
    {
        public BrirariaSatelliteVehicle(SatelliteVehicle vehicle, BrirariaSatelliteSystem system)
        {
            PrnNumber = vehicle.PrnNumber;
            SignalToNoiseRatio = vehicle.SignalToNoiseRatio;
            System = system;
        }

        public BrirariaSatelliteVehicle(BrirariaSatelliteVehicle vehicle, BrirariaSatelliteSystem system)
        {
            PrnNumber = vehicle.PrnNumber;
            SignalToNoiseRatio = vehicle.SignalToNoiseRatio;
            System = system;
        }

        public int PrnNumber { get; }

        public BrirariaSatelliteSystem System { get; set; }

        public int SignalToNoiseRatio { get; }

        public double Opacity { get; set; }

        public DateTime CreatedAtUtc { get; } = DateTime.UtcNow;
    }
}
