using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using VallaTro.Models.Usb;
using VallaTro.Services.Interfaces;

namespace VallaTro.Services
{
    /// <summary>
    /// Reaches the receiver over a serial port (a USB serial adapter shows up as one).
    /// </summary>
    public class UsbService : IDeviceStreamService
    {
        private SerialPort _port;

        public List<UsbDevice> GetAvailableDevices()
        {
            return SerialPort.GetPortNames()
                .Select(name => new UsbDevice { DisplayName = name, OriginalName = name, Port = name })
                .ToList();
        }

        /// <summary>
        /// Closes any open port first; false when the port cannot be opened.
        /// </summary>
        public Task<bool> OpenSerialDevice(string port, int baudRate)
        {
            return Task.Run(() =>
            {
                CloseSerialDevice();
                try
                {
                    _port = new SerialPort(port, baudRate);
                    _port.Open();
                    return true;
                }
                catch (IOException)
                {
                    _port = null;
                    return false;
                }
                catch (System.UnauthorizedAccessException)
                {
                    _port = null;
                    return false;
                }
            });
        }

        public void CloseSerialDevice()
        {
            if (_port != null && _port.IsOpen)
                _port.Close();
            _port = null;
        }

        public Stream GetStream()
        {
            return _port?.BaseStream;
        }

        /// <summary>
        /// Does nothing while no port is open.
        /// </summary>
        public void WriteToStream(byte[] buffer)
        {
            if (_port != null && _port.IsOpen)
                _port.Write(buffer, 0, buffer.Length);
        }
    }
}
