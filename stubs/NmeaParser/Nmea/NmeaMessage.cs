// Stand-in for the NMEA sentence library that is not served here: it splits a sentence, checks
// its checksum and hands back the typed messages the project reads.
using System;
using System.Globalization;
using System.Linq;
using NmeaParser.Nmea.Gps;

namespace NmeaParser.Nmea
{
    public abstract class NmeaMessage
    {
        protected NmeaMessage(string type, string[] parts)
        {
            MessageType = type;
            MessageParts = parts;
        }

        /// <summary>Sentence name without the '$', such as GPGGA or PSAT.</summary>
        public string MessageType { get; }

        /// <summary>The fields after the sentence name, without the checksum.</summary>
        public string[] MessageParts { get; }

        /// <summary>
        /// Parses one sentence. A sentence whose checksum does not match, or that does not start
        /// with '$', throws ArgumentException.
        /// </summary>
        public static NmeaMessage Parse(string sentence)
        {
            sentence = sentence.Trim();
            if (!sentence.StartsWith("$"))
                throw new ArgumentException("Not an NMEA sentence");
            string body = sentence.Substring(1);
            int star = body.LastIndexOf('*');
            if (star >= 0)
            {
                int expected = int.Parse(body.Substring(star + 1), NumberStyles.HexNumber);
                body = body.Substring(0, star);
                if (body.Aggregate(0, (sum, c) => sum ^ c) != expected)
                    throw new ArgumentException("Invalid checksum");
            }
            string[] fields = body.Split(',');
            string type = fields[0];
            string[] parts = fields.Skip(1).ToArray();
            string talker = type.Length == 5 ? type.Substring(0, 2) : string.Empty;
            string kind = type.Length == 5 ? type.Substring(2) : string.Empty;
            switch (kind)
            {
                case "GGA": return new Gga(type, parts);
                case "GSA": return new Gsa(type, parts);
                case "GST": return new Gst(type, parts);
                case "GSV":
                    if (talker == "GP" || talker == "GL" || talker == "GA" || talker == "GN")
                        return new Gsv(type, parts);
                    break;
            }
            return new UnknownMessage(type, parts);
        }

        internal static double ToDouble(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }

        internal static int ToInt(string text, int empty = 0)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : empty;
        }
    }

    /// <summary>A sentence this library has no type for; its fields are left as text.</summary>
    public class UnknownMessage : NmeaMessage
    {
        public UnknownMessage(string type, string[] parts) : base(type, parts)
        {
        }
    }
}
