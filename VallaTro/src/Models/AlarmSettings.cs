/*
 * Plain holder for the alarm limits and switches the user sets. It has no logic of its own. The
 * two RMS limits are nullable but start at 0.
 */
using VallaTro.Enums;

namespace VallaTro.Models
{
    /// <summary>
    /// Alarm limits; a limit of 0 turns its check off.
    /// </summary>
    public class AlarmSettings
    {
        public int Default { get; set; }

        public DifferentialType Differential { get; set; }

        public float? H_RMS_Limit { get; set; } = 0;

        public float? D_RMS_Limit { get; set; } = 0;

        public int PDOP_Mask { get; set; }

        public int SatsNumber { get; set; }

        public int DifferentialAge { get; set; }

        public int LowBattteryAlert { get; set; }

        public bool IsLostConnectionAlert { get; set; }

        public bool IsContiniousAlert { get; set; }

        public bool IsLocalNotification { get; set; }
    }
}
