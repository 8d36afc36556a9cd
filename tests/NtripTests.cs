/*
 * Drives the locator's shared DifferentialViewModel against a Caster, over plain HTTP or TLS, with
 * a ReceiverStandIn connected where corrections or GGA lines must flow. Page and HttpsPage set
 * every connection field and clear the last notification before each use, because the page and its
 * StateService outlive each test. The tests check what the caster lists, that correction bytes
 * reach the receiver unchanged, which GGA line goes back, and which NTripNotification each failure
 * raises. Each test stops the page so no stream runs on into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using NtripCaster;
using VallaTro.Enums;
using VallaTro.ViewModels;
using Xunit;

namespace VallaTro.Tests
{
    /// <summary>
    /// The differential page against the caster stand-in, the receiver stand-in connected.
    /// </summary>
    public class NtripTests
    {
        /// <summary>
        /// 200 correction bytes, each derived from its index, so any loss, reordering or rewrite on
        /// the way to the receiver fails the exact comparison.
        /// </summary>
        private static readonly byte[] Corrections = Enumerable.Range(0, 200).Select(i => (byte)(0xD3 ^ i)).ToArray();

        /// <summary>
        /// Passing no caster points the page at FreePort, a port nothing listens on.
        /// </summary>
        private static DifferentialViewModel Page(Caster caster, string password = "secret", string mountpoint = "MOUNT1")
        {
            DifferentialViewModel page = Locator.Instance.Differential;
            page.ProtocolType = NtripProtocolType.HTTP;
            page.Host = "127.0.0.1";
            // A Caster created on port 0 reports the port it actually got.
            page.Port = caster?.Port ?? FreePort();
            page.Username = "user";
            page.Password = password;
            page.SelectedMountpoint = new Models.NTrip.Mountpoint { MountPointName = mountpoint };
            page.IsStaticGga = false;
            // Clearing the notification lets later waits tell a fresh report from one left by an
            // earlier test.
            page.StateService.NTripNotification = null;
            return page;
        }

        /// <summary>
        /// The caster stand-in over TLS, with the certificate the test build makes and trusts.
        /// </summary>
        private static Caster TlsCaster() => new Caster(0, "MOUNT1", "user", "secret", Corrections,
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "obj", "caster.pfx"), "caster"));

        /// <summary>
        /// Starts from Page so every field is reset, then switches to HTTPS on localhost and the
        /// given port.
        /// </summary>
        private static DifferentialViewModel HttpsPage(int port, string password = "secret", string mountpoint = "MOUNT1")
        {
            DifferentialViewModel page = Page(null, password, mountpoint);
            page.ProtocolType = NtripProtocolType.HTTPS;
            page.Host = "localhost";
            page.Port = port;
            return page;
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free port. Stopping the listener straight away
        /// leaves the port free with nothing listening, so a connection to it is refused.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task MountpointListIsReadFromTheCaster()
        {
            using (var caster = new Caster(0, "MOUNT1", "user", "secret", Corrections))
            {
                DifferentialViewModel page = Page(caster);
                // LoadMountpoints reads the caster's table into Mountpoints; the single entry's
                // latitude of 57.70 comes from that table.
                await page.LoadMountpoints();
                Assert.Equal("MOUNT1", page.Mountpoints.Single().MountPointName);
                Assert.Equal(57.70, page.Mountpoints.Single().Latitude);
            }
        }

        /// <summary>
        /// Runs once forwarding the receiver's own GGA, and once sending a static position built
        /// from the page's fields.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task CorrectionsReachTheReceiverUnchangedWhileGgaGoesBack(bool staticGga)
        {
            using (var receiver = new ReceiverStandIn())
            using (var caster = new Caster(0, "MOUNT1", "user", "secret", Corrections))
            {
                await receiver.Connect();
                // The receiver's GGA must reach Data.GgaLine before the stream starts, because in
                // non-static mode that line is what goes to the caster.
                receiver.Send("GPGGA,101500.00,4712.00000,N,01130.00000,E,4,08,0.9,500.0,M,47.0,M,2.0,0001");
                Assert.True(Locator.WaitFor(() => ReceiverStandIn.Data.GgaLine != null && ReceiverStandIn.Data.GgaLine.Contains("101500")));
                DifferentialViewModel page = Page(caster);
                page.IsStaticGga = staticGga;
                // 59.5 and -17.25 degrees become 5930.00000,N and 01715.00000,W: 0.5 degrees is 30
                // minutes, 0.25 is 15, and the sign picks the hemisphere.
                page.StaticLatitude = 59.5;
                page.StaticLongitude = -17.25;

                // Start returns with the service enabled. The bytes then arrive asynchronously, so
                // the test waits for at least as many as were served.
                await page.Start();
                Assert.Equal(NTripServiceStatus.Enabled, page.StateService.NTripServiceStatus);
                Assert.True(Locator.WaitFor(() => receiver.ReceivedBytes.Length >= Corrections.Length));
                // Testing equality rather than containment also shows nothing extra was written to
                // the receiver.
                Assert.Equal(Corrections, receiver.ReceivedBytes);
                // The first GGA line the caster received is checked. In static mode it is built
                // with fix quality 1, 12 satellites, HDOP 1.0, zero heights, empty age fields, a
                // checksum and a varying time; otherwise it is the receiver's line exactly as
                // stored.
                string gga = caster.GgaLines.First();
                if (staticGga)
                    Assert.Matches(@"^\$GPGGA,\d{6}\.00,5930\.00000,N,01715\.00000,W,1,12,1\.0,0\.0,M,0\.0,M,,\*[0-9A-F]{2}$", gga);
                else
                    Assert.Equal(ReceiverStandIn.Data.GgaLine, gga);

                // Waits until no new GGA line arrives across a 500 ms pause before stopping the
                // stream.
                int sent;
                do
                {
                    sent = caster.GgaLines.Count;
                    Thread.Sleep(500);
                }
                while (caster.GgaLines.Count != sent);
                // Closing can race with the receive loop's next read, which may report the closed
                // link once more afterwards: Stop's own report is the first one.
                var reported = new System.Collections.Generic.List<NTripNotification?>();
                // Records every change of NTripNotification, so the first report after Stop can be
                // checked even if a later one overwrites it.
                page.StateService.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(page.StateService.NTripNotification))
                        reported.Add(page.StateService.NTripNotification);
                };
                page.StopCommand.Execute(null);
                Assert.Equal(NTripNotification.NtripDisabled, reported.First());
                // Stop leaves the service Disabled.
                Assert.Equal(NTripServiceStatus.Disabled, page.StateService.NTripServiceStatus);
            }
        }

        [Fact]
        public async Task WrongPasswordUnknownMountpointAndNoCasterAreReported()
        {
            using (var receiver = new ReceiverStandIn())
            using (var caster = new Caster(0, "MOUNT1", "user", "secret", Corrections))
            {
                await receiver.Connect();
                receiver.Send("GPGGA,101500.00,4712.00000,N,01130.00000,E,4,08,0.9,500.0,M,47.0,M,2.0,0001");
                // A wrong password is refused by the caster and must surface as AuthError.
                DifferentialViewModel page = Page(caster, password: "wrong");
                await page.Start();
                Assert.True(Locator.WaitFor(() => page.StateService.NTripNotification == NTripNotification.AuthError));
                // A refusal that arrives before StartNtrip starts its watcher leaves the watcher
                // running, and it would break a later test's stream: Stop ends it.
                page.StopCommand.Execute(null);

                // A fresh Page resets every field, so only the mountpoint differs here; an unknown
                // mountpoint gives ArgumentError.
                page = Page(caster, mountpoint: "NOWHERE");
                await page.Start();
                Assert.True(Locator.WaitFor(() => page.StateService.NTripNotification == NTripNotification.ArgumentError));
                page.StopCommand.Execute(null);
            }

            // Outside the using block the caster is disposed and FreePort gives a closed port.
            // Either a refused connection or a timeout is accepted, and it must be set by the time
            // Start returns.
            DifferentialViewModel none = Page(null);
            await none.Start();
            Assert.Contains(none.StateService.NTripNotification, new NTripNotification?[] { NTripNotification.ConnectionError, NTripNotification.ConnectionTimeout });
        }

        [Fact]
        public async Task HttpsCasterListsMountpointsAndItsRefusalsAndHangUpsAreReported()
        {
            using (var receiver = new ReceiverStandIn())
            using (Caster caster = TlsCaster())
            {
                // Over TLS the mountpoint table is read just as over HTTP.
                DifferentialViewModel page = HttpsPage(caster.Port);
                await page.LoadMountpoints();
                Assert.Equal("MOUNT1", page.Mountpoints.Single().MountPointName);

                await receiver.Connect();
                receiver.Send("GPGGA,101500.00,4712.00000,N,01130.00000,E,4,08,0.9,500.0,M,47.0,M,2.0,0001");
                // Each refusal pairs a password and a mountpoint with the notification it must
                // raise: a wrong password gives AuthError, an unknown mountpoint ArgumentError.
                foreach (var refusal in new[] { Tuple.Create("wrong", "MOUNT1", NTripNotification.AuthError), Tuple.Create("secret", "NOWHERE", NTripNotification.ArgumentError) })
                {
                    page = HttpsPage(caster.Port, refusal.Item1, refusal.Item2);
                    var reported = new List<NTripNotification?>();
                    // The handler is held in a variable so it can be removed; otherwise it would
                    // keep recording later refusals on the shared StateService.
                    System.ComponentModel.PropertyChangedEventHandler record = (s, e) =>
                    {
                        if (e.PropertyName == nameof(page.StateService.NTripNotification))
                            reported.Add(page.StateService.NTripNotification);
                    };
                    page.StateService.PropertyChanged += record;
                    await page.Start();
                    Assert.True(Locator.WaitFor(() => reported.Contains(refusal.Item3)));
                    // The pause gives any later notification time to arrive. The refusal must
                    // still be the last report, and no correction byte may have reached the
                    // receiver.
                    Thread.Sleep(500);
                    page.StateService.PropertyChanged -= record;
                    Assert.Equal(refusal.Item3, reported.Last());
                    Assert.Empty(receiver.ReceivedBytes);
                    // Stopping ends the stream so the next refusal starts clean.
                    page.StopCommand.Execute(null);
                }
            }

            // A listener that accepts each connection and closes it at once, so the TLS handshake
            // never completes.
            var hangUp = new TcpListener(IPAddress.Loopback, 0);
            hangUp.Start();
            // The loop runs until hangUp.Stop makes AcceptTcpClient throw, which ends the task;
            // the task is not awaited.
            _ = Task.Run(() =>
            {
                while (true)
                    hangUp.AcceptTcpClient().Close();
            });
            try
            {
                DifferentialViewModel page = HttpsPage(((IPEndPoint)hangUp.LocalEndpoint).Port);
                // A hang-up while listing leaves the list empty and reports TimeoutError.
                await page.LoadMountpoints();
                Assert.Empty(page.Mountpoints);
                Assert.Equal(NTripNotification.TimeoutError, page.StateService.NTripNotification);

                // Cleared so the next assertion sees the report from Start, not the one left by
                // LoadMountpoints.
                page.StateService.NTripNotification = null;
                await page.Start();
                // Starting against the same hang-up reports ConnectionError by the time Start
                // returns and leaves the service Disabled.
                Assert.Equal(NTripNotification.ConnectionError, page.StateService.NTripNotification);
                Assert.Equal(NTripServiceStatus.Disabled, page.StateService.NTripServiceStatus);
            }
            finally
            {
                // Stopping in finally frees the port and ends the accept loop even when an
                // assertion fails.
                hangUp.Stop();
            }
        }
    }
}
