namespace VallaTro.Models
{
    /// <summary>
    /// Named set of alarm limits; null settings reset every limit.
    /// </summary>
    public class AlarmPreset
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public AlarmSettings PreSetSettings { get; set; }
    }
}
