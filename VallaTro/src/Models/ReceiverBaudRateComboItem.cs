/*
 * Pairs a display name with an integer baud rate as one selectable entry.
 */
namespace VallaTro.Models
{
    public class ReceiverBaudRateComboItem
    {
        public string Name { get; set; }

        public int BaudRateValue { get; set; }
    }
}
