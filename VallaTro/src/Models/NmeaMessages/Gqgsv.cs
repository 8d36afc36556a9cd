using NmeaParser.Nmea;
using NmeaParser.Nmea.Gps;

namespace VallaTro.Models.NmeaMessages
{
    /// <summary>
    /// QZSS satellites in view, read from the GQGSV sentence the NMEA library leaves unknown.
    /// </summary>
    public class Gqgsv : Gsv
    {
        public Gqgsv(UnknownMessage message) : base(message.MessageType, message.MessageParts)
        {
        }
    }
}
