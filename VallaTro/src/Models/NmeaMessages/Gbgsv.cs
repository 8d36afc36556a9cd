using NmeaParser.Nmea;
using NmeaParser.Nmea.Gps;

namespace VallaTro.Models.NmeaMessages
{
    /// <summary>
    /// BeiDou satellites in view, read from the GBGSV sentence the NMEA library leaves unknown.
    /// </summary>
    public class Gbgsv : Gsv
    {
        public Gbgsv(UnknownMessage message) : base(message.MessageType, message.MessageParts)
        {
        }
    }
}
