namespace VallaTro.Enums
{
    /// <summary>
    /// Differential state valued as the GGA fix quality, so 0 is no differential.
    /// </summary>
    public enum DiffStatus
    {
        DgpsFix = 2,
        FloatRtk = 5,
        Rtk = 4
    }
}
