using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using VallaTro.Models.Usb;
using VallaTro.Services.Interfaces;

namespace VallaTro.Services
{
    /// <summary>
    /// Reaches the receiver through its Bluetooth serial-port service. A device is listed with its
    /// Bluetooth address as Port; the baud rate does not apply to this link.
    /// </summary>
    public class BluetoothService : IDeviceStreamService
    {
        private BluetoothClient _client;
        private NetworkStream _stream;

        public List<UsbDevice> GetAvailableDevices()
        {
            using (var client = new BluetoothClient())
            {
                return client.DiscoverDevices()
                    .Select(d => new UsbDevice { DisplayName = d.DeviceName, OriginalName = d.DeviceName, Port = d.DeviceAddress.ToString() })
                    .ToList();
            }
        }

        /// <summary>
        /// False when the address is not a Bluetooth address or the device does not answer.
        /// </summary>
        public async Task<bool> OpenSerialDevice(string port, int baudRate)
        {
            CloseSerialDevice();
            if (!BluetoothAddress.TryParse(port, out BluetoothAddress address))
                return false;
            try
            {
                _client = new BluetoothClient();
                await _client.ConnectAsync(address, InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
                _stream = _client.GetStream();
                return true;
            }
            catch (SocketException)
            {
                CloseSerialDevice();
                return false;
            }
        }

        public void CloseSerialDevice()
        {
            _stream?.Dispose();
            _client?.Dispose();
            _stream = null;
            _client = null;
        }

        public Stream GetStream()
        {
            return _stream;
        }

        /// <summary>
        /// Does nothing while no device is connected.
        /// </summary>
        public void WriteToStream(byte[] buffer)
        {
            _stream?.Write(buffer, 0, buffer.Length);
        }
    }
}
