/*
 * Describes a USB device by display name, original name and port, all plain strings.
 */
namespace VallaTro.Models.Usb
{
    public class UsbDevice
    {
        public string DisplayName { get; set; }

        public string OriginalName { get; set; }

        public string Port { get; set; }
    }
}
