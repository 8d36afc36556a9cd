namespace VallaTro.Enums.Nmea
{
    /// <summary>
    /// Satellite systems the satellite lists are kept for.
    /// </summary>
    public enum BrirariaSatelliteSystem
    {
        Gps,
        Glonass,
        Galileo,
        Qzss,
        Beidou,
        Waas
    }
}
