/*
 * Bit flags for reasons RTK quality may be poor; each member is a separate power of two, so
 * several combine in one uint.
 */
using System;

namespace VallaTro.ViewModels.Status
{

    /// <summary>
    /// Various potential realtime quality reasons for RTK
    /// </summary>
    [Flags]
    public enum AccStatFlags:uint
    {
        NoDiff          = 0x1,
        DiffMessageProblems = 0x2,
        PoorHRMS        = 0x4,
        PoorHDOP        = 0x8,
        FewerThat6L1    = 0x10,
        PoorL1SNRs      = 0x20,
        NotInRTK        = 0x40,
        RTKRecentlySolved = 0x80,
        RTKCompromissed = 0x100,
        /// <summary>
        /// SafeRtk is the highest bit; all ten flags together make 0x3FF.
        /// </summary>
        SafeRtk = 0x200,
    }
}
