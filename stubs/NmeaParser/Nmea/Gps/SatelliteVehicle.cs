// Stand-in for the NMEA sentence library: a satellite as a GSV sentence reports it.
namespace NmeaParser.Nmea.Gps
{
    public class SatelliteVehicle
    {
        internal SatelliteVehicle(string[] parts, int index)
        {
            PrnNumber = NmeaMessage.ToInt(parts[index]);
            SignalToNoiseRatio = NmeaMessage.ToInt(parts[index + 3], -1);
        }

        public int PrnNumber { get; }

        /// <summary>In dB-Hz; -1 when the satellite is not tracked.</summary>
        public int SignalToNoiseRatio { get; }
    }
}
