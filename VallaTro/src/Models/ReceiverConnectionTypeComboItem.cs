/*
 * Pairs a display name with a receiver connection type as one selectable entry.
 */
using VallaTro.Enums;

namespace VallaTro.Models
{
    public class ReceiverConnectionTypeComboItem
    {
        public string Name { get; set; }

        public ReceiverConnectionType ConnectionType { get; set; }
    }
}
