/*
 * Sends NMEA and proprietary sentences through a connected ReceiverStandIn and checks what the
 * locator's shared status view models and DataProvider make of them. The checks cover position
 * figures against AlarmSettings, RTK status columns and row colours, per-system satellite lists,
 * and the connection and receiving states. Sentences are handled asynchronously, so each test
 * waits with Locator.WaitFor on one value before asserting the rest. Where reset behaviour is
 * checked, the test disconnects through the main window. Shared settings and handlers a test
 * changes are reset or removed before it ends.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VallaTro.Enums;
using VallaTro.Enums.Nmea;
using VallaTro.Models;
using VallaTro.Services;
using VallaTro.ViewModels.Status;
using Xunit;

namespace VallaTro.Tests
{
    /// <summary>
    /// The receiver's sentences read into the status pages, the main window connected to the
    /// receiver stand-in.
    /// </summary>
    public class ReceiverTests
    {
        /// <summary>
        /// Fix quality 5 with 8 satellites and a differential age of 2; other tests vary the
        /// quality by string replacement.
        /// </summary>
        private const string Gga = "GPGGA,101500.00,4712.00000,N,01130.00000,E,5,08,0.9,500.0,M,47.0,M,2.0,0001";

        [Fact]
        public async Task PositionFiguresAreCheckedAgainstTheAlarmLimitsAndABrokenLimitAlerts()
        {
            // The shared AlarmSettings are set by hand. The instance outlives this test, which is
            // why FreshAlarmLimitsAreOff resets it.
            var limits = Locator.Get<AlarmSettings>();
            limits.Differential = DifferentialType.RTK_Fixed;
            limits.H_RMS_Limit = 0.05f;
            limits.D_RMS_Limit = 0f;
            limits.PDOP_Mask = 3;
            limits.SatsNumber = 6;
            limits.DifferentialAge = 10;
            PositionViewModel position = Locator.Instance.Position;
            StateService state = ReceiverStandIn.State;
            // Local notifications are turned on and the last notification cleared, so the HRMS
            // alert can be read from Notification.
            state.IsLocalNotification = true;
            state.Notification = null;

            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                // GST's sigma fields are 0.03, 0.04 and 0.06: HRMS 0.050 is √(0.03² + 0.04²), and
                // D3RMS 0.078 is √(0.03² + 0.04² + 0.06²).
                receiver.Send(Gga, "GPGSA,A,3,05,12,,,,,,,,,,,1.8,0.9,1.5", "GPGST,101500.00,0.1,0.05,0.04,30.0,0.03,0.04,0.06");
                // Waits until D3Rms is set, then checks the rest.
                Assert.True(Locator.WaitFor(() => ReceiverStandIn.Data.D3Rms > 0));

                // HRMS 0.050 against the 0.05 limit counts as broken and raises the alert text.
                // D3RMS stays valid under a zero limit.
                Assert.Equal("0.050", position.HRms);
                Assert.False(position.IsHRmsValid);
                Assert.Equal("HRMS is out of its alarm limit", state.Notification);
                Assert.Equal("0.078", position.D3Rms);
                Assert.True(position.IsD3RmsValid);
                // Quality 5 is FloatRtk, which fails an RTK_Fixed requirement. PDOP 1.8 is within
                // 3, 8 satellites meet 6, and an age of 2 is within 10.
                Assert.Equal(DiffStatus.FloatRtk, position.DiffStatus);
                Assert.False(position.IsDifferentialValid);
                Assert.Equal("1.8", position.Pdop);
                Assert.True(position.IsPdopValid);
                Assert.Equal("8", position.SatsUsed);
                Assert.True(position.IsSatsUsedValid);
                Assert.Equal("2", position.DiffAge);
                Assert.True(position.IsDifferentialAgeValid);

                // Disconnecting resets the validity flags to true.
                Locator.Instance.Main.Disconnect();
                Assert.True(position.IsHRmsValid);
                Assert.True(position.IsDifferentialValid);
            }
        }

        [Fact]
        public async Task RtkStatusFiguresAndWarningRowsFollowTheReplyAndResetWhenReportingStops()
        {
            RtkStatusViewModel rtk = Locator.Instance.RtkStatus;
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                rtk.InitializeCommand.Execute(null);
                // The reply lists, per system, its frequencies, each with a satellite count and a
                // level letter. A zero count, as for G2, leaves that channel's level empty.
                receiver.Send("PSAT,RTKSTAT,FIX,RTCM3,1.2,,0.5,(GPS,L1,8,A,L2,6,B,L5,3,D),(GLO,G1,5,C,G2,0,D),(BDS,B1,4,B,B1I,2,C),RSF,BSF,HAG,241,SNT");
                // Waiting on row 1's colour marks the reply as handled; rows 1, 2 and 8 then show
                // #FF3B30, and row 3 shows #757575.
                Assert.True(Locator.WaitFor(() => rtk.Row1Color == "#FF3B30"));

                Assert.Equal("8", rtk.GpsFirstColumnSats);
                Assert.Equal("A", rtk.GpsFirstColumnSnr);
                Assert.Equal("6", rtk.GpsSecondColumnSats);
                Assert.Equal("3", rtk.GpsThirdColumnSats);
                Assert.Equal("5", rtk.GlonassFirstColumnSats);
                Assert.Equal("", rtk.GlonassG2Channel.ChannelLevel);
                Assert.Equal("B1I", rtk.BeidouThirdColumnFreq);
                Assert.Equal("#FF3B30", rtk.Row2Color);
                Assert.Equal("#FF3B30", rtk.Row8Color);
                Assert.Equal("#757575", rtk.Row3Color);

                // A reply with only GPS L1 sets the missing second column to 0, turns row 1 back
                // to #757575 and keeps row 2 at #FF3B30.
                receiver.Send("PSAT,RTKSTAT,FIX,SBAS,1.2,,0.5,(GPS,L1,8,A),RSF,BSF,HAG,201,SNT");
                Assert.True(Locator.WaitFor(() => rtk.Row1Color == "#757575"));
                Assert.Equal("#FF3B30", rtk.Row2Color);
                Assert.Equal("0", rtk.GpsSecondColumnSats);

                // A reply in the other layout, with QZSS only and trailing numeric fields, sets
                // row 4 and returns rows 2 and 3 to #757575.
                receiver.Send("PSAT,RTKSTAT,FIX,RTCM3,1.2,,0.5,(QZS,QL1,1,A,QL2,1,B),0.9,,31.2,4,7");
                Assert.True(Locator.WaitFor(() => rtk.Row4Color == "#FF3B30"));
                Assert.Equal("#757575", rtk.Row2Color);
                Assert.Equal("#757575", rtk.Row3Color);

                // Disconnecting zeroes the figures and resets the row colours.
                Locator.Instance.Main.Disconnect();
                Assert.Equal("0", rtk.GpsFirstColumnSats);
                Assert.Equal("#757575", rtk.Row2Color);
            }
        }

        [Fact]
        public async Task SatelliteListsArePerSystemWithUsedOnesAtFullOpacity()
        {
            // The Satellites page reads the same DataProvider that the receiver's sentences feed.
            DataProvider data = Locator.Instance.Satellites.Data;
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                // GPGSA marks GPS 5 and 12 as used and GNGSA marks 70 as used; the GSV sentences
                // then list each system's satellites in view.
                receiver.Send("GPGSA,A,3,05,12,,,,,,,,,,,1.8,0.9,1.5",
                    "GNGSA,A,3,70,,,,,,,,,,,,1.8,0.9,1.5,2",
                    "GPGSV,1,1,04,05,40,083,46,12,30,120,40,20,10,200,,46,10,200,38",
                    "GLGSV,1,1,02,70,20,100,35,71,25,110,33",
                    "GAGSV,1,1,01,11,50,040,44",
                    "GBGSV,1,1,01,21,60,030,41",
                    "GQGSV,1,1,01,193,70,020,39");
                // QZSS comes last in the batch, so its list filling shows the rest have been
                // handled.
                Assert.True(Locator.WaitFor(() => data.QzssSatellites.Count == 1));

                // GPS PRN 46 is moved to the SBAS list. Used satellites get opacity 1 and the
                // others 0.5, as GLONASS 70 and 71 also show.
                Assert.Equal(new[] { 5, 12, 20 }, data.GpsSatellites.Select(s => s.PrnNumber));
                Assert.Equal(new[] { 1, 1, 0.5 }, data.GpsSatellites.Select(s => s.Opacity));
                Assert.Equal(46, data.SbasSatellites.Single().PrnNumber);
                Assert.Equal(new[] { 1, 0.5 }, data.GlonassSatellites.Select(s => s.Opacity));
                // GLONASS counts one used out of two in view.
                Assert.Equal(1, data.GlonassSatsUsed);
                Assert.Equal(2, data.GlonasSatsInView);
                Assert.Equal(11, data.GalileoSatellites.Single().PrnNumber);
                Assert.Equal(21, data.BeidouSatellites.Single().PrnNumber);
                Assert.Equal(193, data.QzssSatellites.Single().PrnNumber);
                Assert.Equal(1, data.QzssSatsInView);
            }
        }

        [Fact]
        public async Task FreshAlarmLimitsAreOff()
        {
            // Copying a new AlarmSettings' serialized values onto the shared instance restores its
            // defaults in place, so the view models keep the same object.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(new AlarmSettings()), Locator.Get<AlarmSettings>());
            PositionViewModel position = Locator.Instance.Position;
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                // Quality 4 and sigmas 0.012, 0.016 and 0.03 give HRMS √(0.012² + 0.016²) = 0.020
                // and D3RMS √(0.0004 + 0.0009) ≈ 0.036; under the default limits both stay valid.
                receiver.Send(Gga.Replace(",5,08,", ",4,08,"), "GPGST,101500.00,0.1,0.012,0.016,30.0,0.012,0.016,0.03");
                Assert.True(Locator.WaitFor(() => position.HRms == "0.020"));
                Assert.True(position.IsHRmsValid);
                Assert.Equal("0.036", position.D3Rms);
                Assert.True(position.IsD3RmsValid);
            }
        }

        [Fact]
        public async Task LostLinkIsDisconnectedAndAlertedOnceButDisconnectIsNot()
        {
            StateService state = ReceiverStandIn.State;
            state.IsLostConnectionAlert = true;
            state.IsLocalNotification = true;
            int alerts = 0;
            // Counts each lost-link alert and clears Notification, so a repeat of the same text
            // raises another change.
            PropertyChangedEventHandler count = (s, e) =>
            {
                if (e.PropertyName == nameof(StateService.Notification) && state.Notification == "Receiver connection lost")
                {
                    alerts++;
                    state.Notification = null;
                }
            };
            state.PropertyChanged += count;
            try
            {
                using (var receiver = new ReceiverStandIn())
                {
                    // A user disconnect followed by two connects in a row must leave the receiver
                    // Connected and raise no lost-link alert.
                    await receiver.Connect();
                    Locator.Instance.Main.Disconnect();
                    await receiver.Connect();
                    await receiver.Connect();
                    Assert.Equal(ReceiverConnectionStatus.Connected, state.ReceiverConnectionStatus);
                    Assert.Equal(0, alerts);

                    // Stopping the receiver side loses the link. The app goes Disconnected and,
                    // after a pause for any late alert, has alerted exactly once.
                    receiver.Stop();
                    Assert.True(Locator.WaitFor(() => state.ReceiverConnectionStatus == ReceiverConnectionStatus.Disconnected));
                    Thread.Sleep(500);
                    Assert.Equal(1, alerts);
                }
            }
            finally
            {
                // StateService is shared, so the handler and the alert switch are restored even if
                // an assertion fails.
                state.PropertyChanged -= count;
                state.IsLostConnectionAlert = false;
            }
        }

        [Fact]
        public async Task ReceiverGoingSilentIsNotReceiving()
        {
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                Assert.Equal(ReceiverConnectionStatus.Connected, ReceiverStandIn.State.ReceiverConnectionStatus);
                // One sentence switches the status to Receiving; with nothing further sent, it
                // must fall back to NotReceiving within WaitFor's time.
                receiver.Send(Gga);
                Assert.True(Locator.WaitFor(() => ReceiverStandIn.State.NmeaReceiverStatus == NMEAReceiverStatus.Receiving));
                Assert.True(Locator.WaitFor(() => ReceiverStandIn.State.NmeaReceiverStatus == NMEAReceiverStatus.NotReceiving));
            }
        }
    }
}
