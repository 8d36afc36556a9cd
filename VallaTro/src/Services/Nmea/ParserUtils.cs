using System.Globalization;

namespace VallaTro.Services.Nmea
{
    public static class ParserUtils
    {
        /// <summary>
        /// Reads a number written with a decimal point, whatever the machine's culture; 0 when the
        /// text is not a number.
        /// </summary>
        public static float TextToFloat(string text)
        {
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            return value;
        }
    }
}
