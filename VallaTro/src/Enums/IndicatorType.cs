namespace VallaTro.Enums
{
    /// <summary>
    /// Activity indicators that blink on the main window.
    /// </summary>
    public enum IndicatorType
    {
        Tx
    }
}
