/*
 * Declares how callers list USB devices, open or close a serial device by port and baud rate, and
 * exchange bytes through its stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VallaTro.Models.Usb;

namespace VallaTro.Services.Interfaces
{
    public interface IDeviceStreamService
    {
        List<UsbDevice> GetAvailableDevices();
        Task<bool> OpenSerialDevice(string port, int baudRate);
        void CloseSerialDevice();
        Stream GetStream();
        void WriteToStream(byte[] buffer);
    }
}
