/*
 * Simulates a serial receiver for tests. The constructor starts socat to make two linked
 * pseudo-terminals, keeps the receiver's end open, and exposes the other end as AppPort. A
 * background thread copies everything the app writes into a locked buffer, which ReceivedBytes and
 * Received snapshot. Send writes checksummed sentences back to the app. Connect points the main
 * window at AppPort, and Dispose disconnects it before killing socat.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VallaTro.Enums;
using VallaTro.Models.Usb;
using VallaTro.Services;

namespace VallaTro.Tests
{
    /// <summary>
    /// The receiver stand-in: a socat pseudo-terminal pair, the app's side opened by UsbService
    /// through the main window's Connect, the receiver's side read and written here.
    /// </summary>
    public sealed class ReceiverStandIn : IDisposable
    {
        private readonly Process _socat;
        private readonly FileStream _input;
        private readonly FileStream _output;
        private readonly MemoryStream _received = new MemoryStream();

        public ReceiverStandIn()
        {
            string folder = Path.Combine(Path.GetTempPath(), "receiver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppPort = Path.Combine(folder, "app");
            string device = Path.Combine(folder, "receiver");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={AppPort} pty,raw,echo=0,link={device}") { UseShellExecute = false });
            // socat creates the links asynchronously, so this waits up to ten seconds for both
            // before opening the device.
            Locator.WaitFor(() => File.Exists(AppPort) && File.Exists(device));
            // Separate shared read and write streams let the reader thread block in Read while
            // Send writes.
            _input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _output = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            new Thread(Read) { IsBackground = true }.Start();
        }

        public string AppPort { get; }

        public byte[] ReceivedBytes
        {
            // Takes the same lock as the reader thread, so a copy never holds a partly appended
            // chunk.
            get { lock (_received) return _received.ToArray(); }
        }

        public string Received => Encoding.ASCII.GetString(ReceivedBytes);

        /// <summary>
        /// Connects the program's main window to this receiver over USB.
        /// </summary>
        public Task Connect()
        {
            var main = Locator.Instance.Main;
            main.SelectedConnectionType = main.ConnectionTypes.First(c => c.ConnectionType == ReceiverConnectionType.USB);
            main.SelectedDevice = new UsbDevice { DisplayName = "stand-in", OriginalName = "stand-in", Port = AppPort };
            return main.Connect();
        }

        /// <summary>
        /// Sends each sentence (given without '$' and checksum) as the receiver would.
        /// </summary>
        public void Send(params string[] sentences)
        {
            foreach (string body in sentences)
            {
                // The XOR of every character between '$' and '*', as NmeaParser checks it: "AB"
                // gives 0x41 ^ 0x42 = 0x03, written "03".
                int checksum = body.Aggregate(0, (sum, c) => sum ^ c);
                byte[] bytes = Encoding.ASCII.GetBytes("$" + body + "*" + checksum.ToString("X2") + "\r\n");
                _output.Write(bytes, 0, bytes.Length);
                _output.Flush();
            }
        }

        public static DataProvider Data => Locator.Get<DataProvider>();

        public static StateService State => Locator.Get<StateService>();

        private void Read()
        {
            var buffer = new byte[4096];
            try
            {
                int count;
                // Runs until Read returns 0. An IOException, as when socat is killed, ends the
                // thread quietly.
                while ((count = _input.Read(buffer, 0, buffer.Length)) > 0)
                    lock (_received)
                        _received.Write(buffer, 0, count);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The receiver goes away under the app, as a pulled cable does.
        /// </summary>
        public void Stop()
        {
            if (!_socat.HasExited)
                _socat.Kill();
        }

        public void Dispose()
        {
            // Disconnects the app before its pseudo-terminal goes away.
            Locator.Instance.Main.Disconnect();
            Stop();
        }
    }
}
