/*
 * Connects to an NTRIP caster over plain TCP or TLS, either to fetch its source table or to stream
 * corrections to the receiver. GetMountpointsAsync requests the root path, reads the whole reply,
 * closes the connection and keeps the "STR" lines as mountpoints. StartNtrip requests one
 * mountpoint and starts an asynchronous read loop. ParseDataFromNetwork handles each chunk: while
 * the status is Starting it checks the caster's header; once the header is accepted it answers
 * each chunk with a GGA line and forwards the bytes to the Bluetooth or USB receiver. A one-second
 * watcher and every error path end in HandleSocketError, which records a notification, closes
 * everything and disables the service through StateService. InitializeSocket must run before
 * Connect, because it creates the socket or TcpClient and records the protocol that later sends
 * and header checks branch on.
 */
using VallaTro.Enums;
using VallaTro.Models.NTrip;
using VallaTro.Services.Nmea;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

using _Timer = System.Timers.Timer;

namespace VallaTro.Services
{
    public class NtripClient : IDisposable
    {
        private readonly DataProvider          _data;
        private readonly Nmea.NmeaParser       _nmeaParser;
        private readonly BluetoothService      _bluetoothService;
        private readonly UsbService            _usbService;
        private readonly StateService          _stateService;
        /// <summary>
        /// Receive buffer shared by every plain-socket read; OnDataReceived copies the bytes out
        /// before it issues the next read, so only one read uses it at a time.
        /// </summary>
        private readonly byte[]                _rtcmDataBuffer = new byte[4096];
        private          Socket                _socket;
        /// <summary>
        /// Fires every second while a stream is running; CheckSocketStatus counts its ticks to
        /// detect a silent connection.
        /// </summary>
        private          _Timer                _socketWatcher;
        /// <summary>
        /// Counts watcher ticks since the last received data. It is reset to zero when a stream
        /// starts and in both receive callbacks.
        /// </summary>
        private          int                   _socketWatcherTicks = 0;
        /// <summary>
        /// Starting until the caster's reply header is accepted, then Receiving;
        /// ParseDataFromNetwork branches on it, and only StartNtrip sets it back to Starting.
        /// </summary>
        private          NtripClientStatus     _currentStatus;
        /// <summary>
        /// Set by InitializeSocket and read by the header checks and SendDataToNetwork to choose
        /// between the socket and the TLS stream.
        /// </summary>
        private          NtripProtocolType     _protocolType;
        private          TcpClient             _tcpClient;
        private          SslStream             _sslStream;

        public string Username { get; private set; }
        public string Password { get; private set; }
        public DnsEndPoint Broadcaster { get; private set; }
        /// <summary>
        /// Send and receive timeout in milliseconds for both transports, that is 20 s.
        /// </summary>
        private const int SocketTimeout = 20000;
        /// <summary>
        /// Milliseconds Connect waits for a plain TCP connection; the TLS path connects
        /// synchronously and does not use it.
        /// </summary>
        private const int ConnectTimeout = 500;
        /// <summary>
        /// Milliseconds to wait after sending a source table request before the reply is read.
        /// </summary>
        private const int ResponseWaitTime = 1000;

        public NtripClient(
            DataProvider data,
            Nmea.NmeaParser nmeaParser, 
            BluetoothService bluetoothService, 
            UsbService usbService,
            StateService stateService)
        {
            _data = data;
            _nmeaParser = nmeaParser;
            _bluetoothService = bluetoothService;
            _usbService = usbService;
            _stateService = stateService;

            // Created once here and started only by StartNtrip; Close stops it.
            _socketWatcher = new _Timer
            {
                Interval = 1000 // 1000 millisec
            };

            _socketWatcher.Elapsed += CheckSocketStatus;
        }


        private void CheckSocketStatus(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Ticks are zeroed on start and on each received chunk, so with a 1 s interval the
            // check on the sixth tick after the last data (ticks = 5) reports ConnectionBroken and
            // closes the connection.
            if (_socketWatcherTicks >= 5)
            {
                HandleSocketError(NTripNotification.ConnectionBroken);
            }

            _socketWatcherTicks++;
        }

        public async Task<List<Mountpoint>> GetMountpointsAsync(NtripProtocolType protocolType, string ip, int port,
           string username, string password)
        {
            try
            {
                var host = string.Empty;
                // Creates a fresh socket or TcpClient on each call and records the protocol that
                // IsSourcetableResponse reads below.
                InitializeSocket(protocolType);

                if (protocolType == NtripProtocolType.HTTP)
                {
                    _socket.Blocking = true;
                }

                try
                {
                    var endPoint = new DnsEndPoint(ip, port);
                    host = endPoint.Host;

                    // For HTTP this waits at most ConnectTimeout (500 ms); a failed connect or TLS
                    // handshake surfaces as ApplicationException, which is mapped to
                    // ConnectionTimeout below.
                    Connect(protocolType, endPoint, ConnectTimeout);
                }

                catch (SocketException)
                {
                    // Each connect failure records its notification, closes the client and returns
                    // null, so callers must treat null as failure, distinct from an empty list.
                    HandleSocketError(NTripNotification.ConnectionError);

                    return null;
                }

                catch (ArgumentException)
                {
                    // Comes from an invalid host or port in the DnsEndPoint, or from the
                    // IPEndPoint built in Connect when the host has no IPv4 address.
                    HandleSocketError(NTripNotification.ConnectionError);

                    return null;
                }

                catch (ApplicationException)
                {
                    HandleSocketError(NTripNotification.ConnectionTimeout);

                    return null;
                }

                string responseData = null;

                if (protocolType == NtripProtocolType.HTTP)
                {
                    // An empty path requests the caster's source table rather than a mountpoint.
                    _socket.Send(CreateRequest(username, password));
                    responseData = await ReceiveResponseAsync();
                }

                if (protocolType == NtripProtocolType.HTTPS)
                {
                    // The typed host goes into the Host header of the TLS request.
                    _sslStream.Write(CreateSslRequest(username, password, ip));
                    // ReceiveSslResponseAsync disposes _sslStream through its reader, so the
                    // stream cannot be used again after this.
                    responseData = await ReceiveSslResponseAsync();
                }

                // The connection is closed before parsing; the whole reply is already in
                // responseData.
                Close();

                // A reply that is not a source table, such as an authorization failure, gives
                // null, while a source table with no STR lines gives an empty list.
                if (!IsSourcetableResponse(responseData))
                    return null;

                return ParseResponse(responseData);
            }

            catch (Exception e) when (e is SocketException || e is IOException)
            {
                // Socket or I/O failures while sending or reading, including the 20 s timeouts,
                // are reported as TimeoutError.
                HandleSocketError(NTripNotification.TimeoutError);
                Close();

                return null;
            }
        }

        private bool IsSourcetableResponse(string response)
        {
            // NTRIP v1 casters answer with "SOURCETABLE 200 OK", while over HTTPS an HTTP/1.1
            // status line is expected; this depends on _protocolType from the latest
            // InitializeSocket.
            return response.StartsWith(_protocolType == NtripProtocolType.HTTPS ? "HTTP/1.1 200 OK" : "SOURCETABLE 200 OK");
        }

        private async Task<string> ReceiveResponseAsync()
        {
            string responseData = string.Empty;

            // Waits 1 s for the reply to arrive, then drains whatever is pending. The loop ends at
            // the first check that finds no bytes waiting, so a pause of more than about 100 ms
            // inside the reply cuts it short.
            await Task.Delay(ResponseWaitTime);

            while (_socket.Available > 0)
            {
                var returnData = new byte[_socket.Available];

                _ = _socket.Receive(returnData);
                responseData += Encoding.ASCII.GetString(returnData, 0, returnData.Length);

                await Task.Delay(100);
            }

            return responseData;
        }

        private async Task<string> ReceiveSslResponseAsync()
        {
            // Reads until the caster ends the stream, as the Connection: close header asks, or
            // until a read fails; disposing the reader also disposes _sslStream.
            await Task.Delay(ResponseWaitTime);

            using (var reader = new StreamReader(_sslStream, Encoding.ASCII))
            {
                var buffer = new char[4096];
                var stringBuilder = new StringBuilder();
                int bytesRead;

                while ((bytesRead = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    stringBuilder.Append(buffer, 0, bytesRead);

                    await Task.Delay(100);
                }

                return stringBuilder.ToString();
            }
        }

        private List<Mountpoint> ParseResponse(string responseData)
        {
            var mountpoints = new List<Mountpoint>();

            // Lines are split on '\n' only, so each one keeps its trailing '\r' when passed to
            // Mountpoint.ParseFromString; records of any type other than STR are dropped.
            foreach (var line in responseData.Split('\n'))
            {
                if (line.StartsWith("STR"))
                    mountpoints.Add(Mountpoint.ParseFromString(line));
            }

            return mountpoints;
        }

        public Task StartNtrip(NtripProtocolType protocolType, string ip, int port, string mountpoint, string username, string password)
        {
            Username = username;
            Password = password;
            // Starting makes the first received chunk go through the header check in
            // ProcessStartingStatus.
            _currentStatus = NtripClientStatus.Starting;

            // Runs on the thread pool and catches socket, I/O, argument and timeout errors itself,
            // so the returned task completes normally even when the start fails; those failures
            // show only through StateService.
            return Task.Run(() =>
            {
                try
                {
                    Broadcaster = new DnsEndPoint(ip, port);
                    InitializeSocket(protocolType);

                    if (protocolType == NtripProtocolType.HTTP)
                    {
                        _socket.Blocking = true;
                        Connect(protocolType, Broadcaster, ConnectTimeout);

                        // Sent while the socket is blocking, so the whole request is written
                        // before the socket turns non-blocking for the asynchronous reads.
                        _socket.Send(CreateRequest(Username, Password, mountpoint));
                        _socket.Blocking = false;

                        // Starts the read loop; the caster's reply header is checked when the
                        // first chunk arrives, not here.
                        WaitForData(_socket);
                    }

                    if (protocolType == NtripProtocolType.HTTPS)
                    {
                        Connect(protocolType, Broadcaster, ConnectTimeout);

                        // If the stream cannot be written, no request or read is issued, and the
                        // watcher started below closes the connection after about six seconds
                        // without data.
                        if (_sslStream.CanWrite)
                        {
                            _sslStream.Write(CreateSslRequest(Username, Password, Broadcaster.Host, mountpoint));
                            WaitForData(_sslStream);
                        }
                    }

                    // Enabled is set once the request is sent, before the caster has accepted the
                    // mountpoint; a later refusal comes through the receive callbacks.
                    _stateService.NTripServiceStatus = NTripServiceStatus.Enabled;

                    // Zeroed before the watcher starts so that ticks left from an earlier stream
                    // do not trip it at once.
                    _socketWatcherTicks = 0;
                    _socketWatcher.Start();
                }

                catch (Exception e) when (e is SocketException || e is IOException)
                {
                    HandleSocketError(NTripNotification.ConnectionError);
                }

                catch (ArgumentException)
                {
                    HandleSocketError(NTripNotification.ConnectionError);
                }

                catch (ApplicationException)
                {
                    HandleSocketError(NTripNotification.ConnectionTimeout);
                }
            });
        }

        public void StopNtrip()
        {
            // Reports NtripDisabled and marks the service Disabled, closing the connection on the
            // way.
            HandleSocketError(NTripNotification.NtripDisabled);
            Close();
        }

        private void InitializeSocket(NtripProtocolType protocolType)
        {
            _protocolType = protocolType;

            if (protocolType == NtripProtocolType.HTTP)
            {
                // IPv4 only, which matches the IPv4 address that Connect resolves.
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    SendTimeout = SocketTimeout,
                    ReceiveTimeout = SocketTimeout
                };
            }

            if (protocolType == NtripProtocolType.HTTPS)
            {
                // Nothing connects yet; Connect opens it and wraps it in the SslStream.
                _tcpClient = new TcpClient
                {
                    SendTimeout = SocketTimeout,
                    ReceiveTimeout = SocketTimeout
                };
            }
        }

        private byte[] CreateRequest(string username, string password, string strRequest = "")
        {
            // An empty strRequest gives "GET / HTTP/1.0", the source table request, while a
            // mountpoint name selects that stream.
            var request = "GET /" + strRequest + " HTTP/1.0\r\n";
            request += "User-Agent: NTRIP VallaTro/1,0\r\n";

            // Basic authentication is added only when a username is given, and the password may be
            // empty; for example, username "u" and password "p" encode "u:p" to "dTpw".
            if (!string.IsNullOrEmpty(username))
            {
                var enc = ToBase64(username + ":" + password);
                request += "Authorization: Basic " + enc + "\r\n";
            }

            request += "Accept: */*\r\n";
            request += "Connection: close\r\n";
            request += "\r\n";

            return Encoding.ASCII.GetBytes(request);
        }

        private byte[] CreateSslRequest(string username, string password, string host, string strRequest = "")
        {
            // HTTP/1.1 needs the Host header, and Ntrip-Version: Ntrip/2.0 asks for version 2
            // replies, which start with "HTTP/1.1 200 OK" as IsIcyResponse and
            // IsSourcetableResponse expect.
            var request = "GET /" + strRequest + " HTTP/1.1\r\n";
            request += "User-Agent: NTRIP VallaTro/1,1\r\n";
            request += "Host: " + host + "\r\n";
            request += "Ntrip-Version: Ntrip/2.0\r\n";

            if (!string.IsNullOrEmpty(username))
            {
                var enc = ToBase64(username + ":" + password);
                request += "Authorization: Basic " + enc + "\r\n";
            }

            request += "Accept: */*\r\n";
            request += "Connection: close\r\n";
            request += "\r\n";

            return Encoding.ASCII.GetBytes(request);
        }

        private void Connect(NtripProtocolType protocolType, DnsEndPoint broadcaster, int timeout)
        {
            if (protocolType == NtripProtocolType.HTTP)
            {
                // A socket that is already connected is reused as is.
                if (!_socket.Connected)
                {
                    // The host is resolved to its IPv4 address first: Mono does not report a
                    // socket connected through a DnsEndPoint as Connected until EndConnect.
                    var address = Array.Find(Dns.GetHostAddresses(broadcaster.Host), a => a.AddressFamily == AddressFamily.InterNetwork);
                    // If the host has no IPv4 address, address is null and the IPEndPoint
                    // constructor throws ArgumentNullException, which callers handle as an
                    // ArgumentException.
                    var result = _socket.BeginConnect(new IPEndPoint(address, broadcaster.Port), null, null);

                    // Blocks for at most timeout milliseconds; Connected then tells whether the
                    // attempt finished in time.
                    result.AsyncWaitHandle.WaitOne(timeout, true);

                    if (_socket.Connected)
                    {
                        _socket.EndConnect(result);
                    }

                    else
                    {
                        // A connect that has not finished in time closes the socket and throws
                        // ApplicationException, reported by callers as ConnectionTimeout;
                        // InitializeSocket must create a new socket before another try.
                        _socket.Close();
                        throw new ApplicationException();
                    }
                }
            }

            if (protocolType != NtripProtocolType.HTTPS)
                return;

            if (_tcpClient.Connected)
                return;

            // Synchronous; the timeout argument is not applied on this path.
            _tcpClient.Connect(broadcaster.Host, broadcaster.Port);

            if (_tcpClient.Connected)
            {
                // The handshake uses broadcaster.Host as the server name, so a name mismatch shows
                // up as a policy error and ValidateServerCertificate rejects it.
                _sslStream = new SslStream(_tcpClient.GetStream(), false, ValidateServerCertificate, null);

                try
                {
                    _sslStream.AuthenticateAsClient(broadcaster.Host);
                }

                catch (AuthenticationException)
                {
                    _sslStream.FlushAsync();
                    _sslStream.Dispose();
                    _tcpClient.Close();

                    // A failed handshake closes the connection and becomes ApplicationException,
                    // which callers report as ConnectionTimeout.
                    throw new ApplicationException();
                }
            }

            else
            {
                _sslStream.FlushAsync();
                _sslStream.Dispose();
                _tcpClient.Close();

                throw new ApplicationException();
            }
        }

        private bool ValidateServerCertificate(
           object sender,
           X509Certificate certificate,
           X509Chain chain,
           SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when it has no chain, name or availability errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void Close()
        {
            // Closes whichever transports exist and stops the watcher, so every error path ends
            // the stream as well as the connection.
            if (_socket != null)
            {
                if (_socket.Connected)
                    _socket.Shutdown(SocketShutdown.Both);

                _socket.Close();
            }

            // The TLS pair is closed only while the TcpClient still reports Connected.
            if (_tcpClient != null && _tcpClient.Connected)
            {
                _sslStream.Close();
                _tcpClient.Close();
            }

            if (_socketWatcher.Enabled)
                _socketWatcher.Stop();
        }

        public void WaitForData(Socket socket)
        {
            // The socket is passed as state so that OnDataReceived can finish the read and queue
            // the next one.
            socket.BeginReceive(_rtcmDataBuffer, 0, _rtcmDataBuffer.Length, SocketFlags.None, OnDataReceived, socket);
        }

        public void WaitForData(SslStream sslStream)
        {
            // Each TLS read gets its own buffer, passed as state so the callback can copy from it.
            var buffer = new byte[4096];

            sslStream.BeginRead(buffer, 0, buffer.Length, AsyncCallbackForSSLRead, buffer);
        }

        private void AsyncCallbackForSSLRead(IAsyncResult ar)
        {
            try
            {
                if (!_sslStream.CanRead)
                    return;

                var bytes = _sslStream.EndRead(ar);

                if (bytes > 0)
                {
                    var fromReceiving = (byte[])ar.AsyncState;
                    var receivedData = new byte[bytes];
                    Array.Copy(fromReceiving, receivedData, bytes);
                    // Any received data counts as life for the watcher, even during the header
                    // check.
                    _socketWatcherTicks = 0;

                    // Parse data from network
                    try
                    {
                        // Errors thrown while checking the header or forwarding data are mapped to
                        // notifications and close the connection; the mapping is the same as in
                        // OnDataReceived.
                        ParseDataFromNetwork(receivedData);
                    }

                    catch (SocketException)
                    {
                        // ProcessReceivingStatus wraps GGA send failures in SocketException, so
                        // they end up as TimeoutError.
                        HandleSocketError(NTripNotification.TimeoutError);
                    }

                    catch (AuthenticationException)
                    {
                        HandleSocketError(NTripNotification.AuthError);
                    }

                    catch (ArgumentNullException)
                    {
                        // Thrown by SendDataToNetwork when the GGA line is empty during the header
                        // step; this catch must stay ahead of ArgumentException, from which it
                        // derives.
                        HandleSocketError(NTripNotification.WrongGGALine);
                    }

                    catch (ArgumentException)
                    {
                        // Thrown by ProcessStartingStatus when the caster sent its source table,
                        // meaning the mountpoint was not accepted.
                        HandleSocketError(NTripNotification.ArgumentError);
                    }

                    catch (DataException)
                    {
                        HandleSocketError(NTripNotification.UnknownError);
                    }
                }

                // The next read is issued even for a 0-byte read, unless an error handled above
                // closed the stream. Reaching the end of the stream then keeps reading until the
                // watcher or an error closes the connection.
                if (_sslStream.CanRead)
                    WaitForData(_sslStream);
            }

            catch (Exception)
            {
                // Any other failure, such as EndRead on a broken connection, is reported as
                // ConnectionBroken.
                HandleSocketError(NTripNotification.ConnectionBroken);
            }
        }

        private void OnDataReceived(IAsyncResult ar)
        {
            var socket = (Socket)ar.AsyncState;

            try
            {
                // Throws ObjectDisposedException once Close has disposed the socket, which is
                // ignored below.
                var bytes = socket.EndReceive(ar);

                if (bytes > 0)
                {
                    var receivedData = new byte[bytes];
                    // Copied out of the shared buffer before WaitForData reuses it.
                    Array.Copy(_rtcmDataBuffer, receivedData, bytes);
                    _socketWatcherTicks = 0;

                    // Parse data from network
                    try
                    {
                        ParseDataFromNetwork(receivedData);
                    }

                    catch (SocketException)
                    {
                        HandleSocketError(NTripNotification.TimeoutError);
                    }

                    catch (AuthenticationException)
                    {
                        HandleSocketError(NTripNotification.AuthError);
                    }

                    catch (ArgumentNullException)
                    {
                        HandleSocketError(NTripNotification.WrongGGALine);
                    }

                    catch (ArgumentException)
                    {
                        HandleSocketError(NTripNotification.ArgumentError);
                    }

                    catch (DataException)
                    {
                        HandleSocketError(NTripNotification.UnknownError);
                    }
                }

                // A zero-byte read also issues another read; if an error handler above closed the
                // socket, this throws ObjectDisposedException, which ends the loop silently.
                WaitForData(socket);
            }

            catch (ObjectDisposedException) { } // when all sockets closed!!
            catch (SocketException)
            {
                // Socket errors on receive end the stream as ConnectionBroken.
                HandleSocketError(NTripNotification.ConnectionBroken);
            }
        }

        private void ParseDataFromNetwork(byte[] buffer)
        {
            // Data arriving under any other status is dropped.
            switch (_currentStatus)
            {
                case NtripClientStatus.Starting:
                    ProcessStartingStatus(buffer);
                    break;

                case NtripClientStatus.Receiving:
                    ProcessReceivingStatus(buffer);
                    break;
            }
        }

        private void ProcessStartingStatus(byte[] buffer)
        {
            // The whole chunk is decoded as ASCII to inspect the header, and none of its bytes are
            // forwarded to the receiver.
            var response = Encoding.ASCII.GetString(buffer);

            if (IsIcyResponse(response))
            {
                // Once the header is accepted, a GGA line is sent, and later chunks go to
                // ProcessReceivingStatus.
                TrySendingRequest();

                _currentStatus = NtripClientStatus.Receiving;
            }

            else if (response.IndexOf("401 Unauthorized") > 1)
            {
                // The text must start after index 1, as it does in "HTTP/1.1 401 Unauthorized"
                // (index 9); callers report it as AuthError.
                throw new AuthenticationException();
            }

            else if (IsSourcetableResponse(response))
            {
                // Reached for a source table reply; for example, over HTTPS a "HTTP/1.1 200 OK"
                // carrying gnss/sourcetable fails IsIcyResponse and matches here, and callers
                // report ArgumentError.
                throw new ArgumentException();
            }

            else if (response.Length > 1024)
            {
                // An unrecognised chunk longer than 1024 characters gives UnknownError; a shorter
                // one is ignored and the status stays Starting, so the next chunk is checked
                // again.
                throw new DataException();
            }
        }

        /// <summary>
        /// Over HTTPS a version 2 caster answers a mountpoint it does not accept with "HTTP/1.1 200 OK"
        /// too, but with its source table as gnss/sourcetable content.
        /// </summary>
        private bool IsIcyResponse(string response)
        {
            // Plain TCP expects the NTRIP v1 "ICY 200 OK"; the gnss/sourcetable test ignores case.
            return response.StartsWith(_protocolType != NtripProtocolType.HTTPS ? "ICY 200 OK" : "HTTP/1.1 200 OK") && response.IndexOf("gnss/sourcetable", StringComparison.OrdinalIgnoreCase) < 0;
        }

        private void ProcessReceivingStatus(byte[] buffer)
        {
            try
            {
                // A GGA line goes back to the caster for every chunk received.
                TrySendingRequest();
            }

            catch (Exception)
            {
                // Every send failure, an empty GGA line included, is rethrown as SocketException,
                // so in this status the callbacks report TimeoutError rather than WrongGGALine.
                throw new SocketException();
            }

            ProcessBufferBasedOnConnectionType(buffer);

            // Blinks Tx even when the connection type is neither Bluetooth nor USB and the data
            // was dropped.
            _stateService.BlinkIndicator(IndicatorType.Tx);
        }

        private void TrySendingRequest()
        {
            SendRequest();
        }

        private void ProcessBufferBasedOnConnectionType(byte[] buffer)
        {
            // Any other connection type drops the corrections.
            switch (_stateService.ConnectionType)
            {
                case ReceiverConnectionType.Bluetooth:
                    _bluetoothService.WriteToStream(buffer);
                    break;
                case ReceiverConnectionType.USB:
                    _usbService.WriteToStream(buffer);
                    break;
            }
        }

        private void SendRequest()
        {
            // Static GPGGA Line
            if (_data.IsNtripStaticGga)
            {
                // GenerateGpggaCode runs with the static coordinates before StaticGgaLine is read
                // and sent.
                _nmeaParser.GenerateGpggaCode(_data.StaticLatitude, _data.StaticLongitude);

                // Because of the CRLF added here, SendDataToNetwork adds none; a null
                // StaticGgaLine still yields "\r\n", which is not empty, so this path never throws
                // ArgumentNullException.
                SendDataToNetwork(_data.StaticGgaLine + "\r\n");
            }
            // Dynamic GPGGA Line
            else
            {
                // GgaLine is sent as stored; SendDataToNetwork adds CRLF when it does not end in
                // '\n' and throws when it is null or empty.
                SendDataToNetwork(_data.GgaLine);
            }
        }

        private void SendDataToNetwork(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException();
            }

            // For example, "$GPGGA,..." gains "\r\n", while a line already ending in "\n" is sent
            // unchanged.
            if (data[data.Length - 1] != '\n')
                data += "\r\n";

            var packet = Encoding.ASCII.GetBytes(data);

            // Uses the transport chosen by the latest InitializeSocket.
            if (_protocolType == NtripProtocolType.HTTP)
                _socket.Send(packet);

            if (_protocolType == NtripProtocolType.HTTPS)
            {
                _sslStream.Write(packet, 0, packet.Length);
            }
        }

        private string ToBase64(string str)
        {
            // Encoding.ASCII turns any non-ASCII character of the username or password into '?'
            // before the Base64 step.
            var bytes = Encoding.ASCII.GetBytes(str);

            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        private void HandleSocketError(NTripNotification notification, NTripServiceStatus status = NTripServiceStatus.Disabled)
        {
            // The notification is set before Close and the status after it; every caller here
            // keeps the default, Disabled.
            _stateService.NTripNotification = notification;
            Close();
            _stateService.NTripServiceStatus = status;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
