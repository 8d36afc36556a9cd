/*
 * Groups three text values, Sats, SNR and Freq, with no parsing or checks.
 */
namespace VallaTro.Models.NmeaMessages
{
    public class SNRQualityChannel
    {
        public string Sats { get; set; }

        public string SNR { get; set; }

        public string Freq { get; set; }
    }
}
