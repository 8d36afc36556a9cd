// Stand-in for an NTRIP caster on this machine: version 1 over plain TCP, or version 2 over TLS when
// it is given a certificate. A request without a mountpoint, or for an unknown one, gets the source
// table; a known mountpoint with a wrong user or password gets 401; a known one with the right
// credentials gets "ICY 200 OK" (version 2: "HTTP/1.1 200 OK" with gnss/data), then the bytes of
// the corrections file once the client has sent its first GGA line. Every GGA line received is
// recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace NtripCaster
{
    public class Caster : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _mountpoint;
        private readonly string _credentials;
        private readonly byte[] _corrections;
        private readonly X509Certificate2 _certificate;
        private readonly List<string> _ggaLines = new List<string>();

        public Caster(int port, string mountpoint, string user, string password, byte[] corrections, X509Certificate2 certificate = null)
        {
            _certificate = certificate;
            _mountpoint = mountpoint;
            _credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
            _corrections = corrections;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public List<string> GgaLines
        {
            get { lock (_ggaLines) return new List<string>(_ggaLines); }
        }

        public static void Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.WriteLine("Usage: NtripCaster.exe PORT MOUNTPOINT USER PASSWORD CORRECTIONS_FILE [PKCS12_FILE PASSWORD]");
                return;
            }
            X509Certificate2 certificate = args.Length > 6 ? new X509Certificate2(args[5], args[6]) : null;
            using (var caster = new Caster(int.Parse(args[0]), args[1], args[2], args[3], File.ReadAllBytes(args[4]), certificate))
            {
                Console.WriteLine("Caster listening on 127.0.0.1:{0}, mountpoint {1}; Ctrl+C ends it", caster.Port, args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (Stream stream = _certificate == null ? (Stream)client.GetStream() : new SslStream(client.GetStream()))
            {
                try
                {
                    (stream as SslStream)?.AuthenticateAsServer(_certificate);
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string mountpoint = reader.ReadLine().Split(' ')[1].TrimStart('/');
                    string authorization = null;
                    string header;
                    // The version a client asks for in its Ntrip-Version header is never read
                    // here; only the certificate picks the version-2 replies. A real NTRIP 2
                    // caster answers according to that header.
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                        if (header.StartsWith("Authorization: Basic "))
                            authorization = header.Substring("Authorization: Basic ".Length);

                    if (mountpoint != _mountpoint)
                    {
                        Send(stream, (_certificate == null ? "SOURCETABLE 200 OK\r\nContent-Type: text/plain" : "HTTP/1.1 200 OK\r\nContent-Type: gnss/sourcetable") + "\r\n\r\n"
                            + "STR;" + _mountpoint + ";" + _mountpoint + ";RTCM 3.2;1004(1),1012(1);2;GPS+GLO;SNIP;SWE;57.70;11.97;1;0;sNTRIP;none;B;N;0;\r\n"
                            + "ENDSOURCETABLE\r\n");
                        return;
                    }
                    if (authorization != _credentials)
                    {
                        Send(stream, "HTTP/1.0 401 Unauthorized\r\n\r\n");
                        return;
                    }

                    Send(stream, _certificate == null ? "ICY 200 OK\r\n\r\n" : "HTTP/1.1 200 OK\r\nContent-Type: gnss/data\r\n\r\n");
                    var gga = new Thread(() => ReadGga(reader)) { IsBackground = true };
                    gga.Start();
                    while (GgaLines.Count == 0 && gga.IsAlive)
                        Thread.Sleep(50);
                    // The corrections file is sent once, 64 bytes every 200 ms, and then no more.
                    // A real caster keeps relaying its base station's data for as long as the
                    // client stays connected.
                    for (int i = 0; i < _corrections.Length; i += 64)
                    {
                        stream.Write(_corrections, i, Math.Min(64, _corrections.Length - i));
                        Thread.Sleep(200);
                    }
                    gga.Join();
                }
                catch (IOException)
                {
                }
                catch (AuthenticationException)
                {
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        private void ReadGga(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    if (line.Length > 0)
                        lock (_ggaLines)
                            _ggaLines.Add(line);
            }
            catch (IOException)
            {
            }
        }

        private static void Send(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
