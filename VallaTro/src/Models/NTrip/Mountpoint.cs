/*
 * Turns one semicolon-separated text line into a mount point, taking the name from field 1, the
 * country from field 8, and latitude and longitude from fields 9 and 10.
 */
using System.Globalization;

namespace VallaTro.Models.NTrip
{
    public class Mountpoint
    {
        public string MountPointName { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public static Mountpoint ParseFromString(string line)
        {
            // A line with fewer than eleven fields makes the indexing below throw
            // IndexOutOfRangeException.
            string[] fields = line.Trim().Split(';');
            Mountpoint mountpoint = new Mountpoint
            {
                MountPointName = fields[1],
                Country = fields[8]
            };
            mountpoint.Latitude = ParseCoordinate(fields[9]);
            mountpoint.Longitude = ParseCoordinate(fields[10]);
            return mountpoint;
        }

        private static double ParseCoordinate(string text)
        {
            double value;
            // Invariant culture reads "48.5" as 48.5 whatever the device locale, and text that
            // cannot be parsed gives 0.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                value = 0d;
            }
            return value;
        }
    }
}
