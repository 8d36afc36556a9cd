namespace VallaTro.Models
{
    /// <summary>
    /// Alarm picker entry; Value is in metres for distance limits, and the number itself otherwise.
    /// </summary>
    public class AlertComboItem
    {
        public string DisplayName { get; set; }

        public string Unit { get; set; }

        public float? Value { get; set; }
    }
}
