using System;
using VallaTro.Enums.Nmea;

namespace VallaTro.Models.NmeaMessages
{
    /// <summary>
    /// A satellite a GSA sentence reports as used in the fix, stamped when it was seen.
    /// </summary>
    public class UsedSatelliteVehicle
    {
        public UsedSatelliteVehicle(int prnNumber, BrirariaSatelliteSystem system)
        {
            PrnNumber = prnNumber;
            System = system;
        }

        public int PrnNumber { get; }

        public BrirariaSatelliteSystem System { get; }

        public DateTime CreatedAtUtc { get; } = DateTime.UtcNow;
    }
}
