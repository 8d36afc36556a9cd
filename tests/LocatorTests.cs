/*
 * Runs the app's view models, services and settings as ViewModelLocator's shared Locator.Instance
 * hands them out, so each test uses the same objects the app would and can leave state behind for
 * the next. Commands are executed directly. Where a command finishes on another thread, the test
 * polls with Locator.WaitFor. Tests that need a receiver open a ReceiverStandIn and connect it
 * first. Tests that need an update server start Serve, a local HttpListener whose reply a test
 * changes through a captured variable. Settings and alarm tests write through SettingsProvider and
 * read back through fresh instances.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NmeaParser.Nmea;
using NmeaParser.Nmea.Gps;
using VallaTro.Enums;
using VallaTro.Enums.Nmea;
using VallaTro.Models;
using VallaTro.Models.NmeaMessages;
using VallaTro.Models.Usb;
using VallaTro.Services;
using VallaTro.ViewModels;
using VallaTro.ViewModels.Status;
using Xunit;

namespace VallaTro.Tests
{
    /// <summary>
    /// The app's jobs that need no receiver data, through the locator's own instances.
    /// </summary>
    public class LocatorTests
    {
        /// <summary>
        /// Reads every public property of the locator by reflection, so a view model or service
        /// that is left null fails here, and one whose construction throws fails through the
        /// reflection call.
        /// </summary>
        [Fact]
        public void EveryLocatorPropertyResolves()
        {
            foreach (var property in typeof(ViewModelLocator).GetProperties())
                Assert.NotNull(property.GetValue(Locator.Instance));
        }

        [Fact]
        public void AlarmPresetSetsLimitsInMetresIsSavedOnUnloadAndRestored()
        {
            AlarmViewModel alarm = Locator.Instance.Alarm;
            // Picking the RTK preset fills the individual selections: its HRMS entry holds 0.03
            // and shows as 3 cm, so limits are in metres, and the differential selection becomes
            // RTK_Fixed. The casts compare the enum values as integers.
            alarm.SelectedDefaults = alarm.Defaults.First(d => d.DisplayName == "RTK");
            Assert.Equal(0.03f, alarm.SelectedHRmsLimit.Value);
            Assert.Equal("3 cm", alarm.SelectedHRmsLimit.DisplayName);
            Assert.Equal((int)DifferentialType.RTK_Fixed, (int)alarm.SelectedDifferential.Value);
            // The PDOP mask is chosen after the preset, so the saved state holds a preset plus a
            // hand-set mask of 6.
            alarm.SelectedPdopMask = alarm.PdopMasks.First(p => p.Value == 6);
            // Unload must run before the view model below is built, because that one reads only
            // what was saved.
            alarm.UnloadCommand.Execute(null);

            // Fresh Settings, SettingsProvider and AlarmSettings objects mean the restored values
            // can only come from what was stored, not from the shared instances.
            var restored = new AlarmViewModel(Locator.Instance.Main.StateService, new Settings(), new SettingsProvider(), new AlarmSettings());
            Assert.Equal("RTK", restored.SelectedDefaults.DisplayName);
            Assert.Equal(0.03f, restored.SelectedHRmsLimit.Value);
            Assert.Equal(6, restored.SelectedPdopMask.Value);

            // Switching to All Off afterwards resets the HRMS choice, whose display name is then
            // Off.
            alarm.SelectedDefaults = alarm.Defaults.First(d => d.DisplayName == "All Off");
            Assert.Equal("Off", alarm.SelectedHRmsLimit.DisplayName);
        }

        [Fact]
        public void StatusTabsShowTheirPageAndRestyleTheTabs()
        {
            StatusViewModel status = Locator.Instance.Status;
            // Initialize opens the Position tab. The selected tab's background is #FFFFFF, and a
            // tab left goes back to #F0F0F6, as the second click shows.
            status.InitializeCommand.Execute(null);
            Assert.IsType<PositionViewModel>(status.CurrentStatusView);
            Assert.Equal("#FFFFFF", status.PositionBtnBackground);

            status.SatellitesClickCommand.Execute(null);
            Assert.IsType<SatellitesViewModel>(status.CurrentStatusView);
            Assert.Equal("#FFFFFF", status.SatellitesBtnBackground);
            Assert.Equal("#F0F0F6", status.PositionBtnBackground);

            // Text weight follows the same rule: Medium on the selected tab and Normal on the one
            // left.
            status.MapViewClickCommand.Execute(null);
            Assert.IsType<MapViewViewModel>(status.CurrentStatusView);
            Assert.Equal("Medium", status.MapViewTextWeight);
            Assert.Equal("Normal", status.SatellitesTextWeight);
        }

        [Fact]
        public void MainWindowShowsThePageItNavigatesTo()
        {
            MainWindowViewModel main = Locator.Instance.Main;
            // NavigateCommand takes the page name as a string and shows the locator's own
            // instance, checked by reference.
            main.NavigateCommand.Execute("Differential");
            Assert.Same(Locator.Instance.Differential, main.CurrentPage);
            main.NavigateCommand.Execute("About");
            Assert.Same(Locator.Instance.About, main.CurrentPage);
        }

        [Fact]
        public void MapColumnsFollowMockLocation()
        {
            MapViewViewModel map = Locator.Instance.MapView;
            // ColumnsOpacity follows IsMockLocationEnabled on the shared StateService as soon as
            // it changes: 1 when on, 0.5 when off.
            map.StateService.IsMockLocationEnabled = true;
            Assert.Equal(1, map.ColumnsOpacity);
            map.StateService.IsMockLocationEnabled = false;
            Assert.Equal(0.5, map.ColumnsOpacity);
        }

        [Fact]
        public void WebAddressReachesDataProvider()
        {
            // The Web page and ReceiverStandIn.Data share one DataProvider, so the address set on
            // the page is read back there unchanged.
            Locator.Instance.Web.CurrentWebBrowserUrl = "http://localhost/page";
            Assert.Equal("http://localhost/page", ReceiverStandIn.Data.CurrentWebBrowserUrl);
        }

        [Fact]
        public async Task TerminalWritesCommandsToTheReceiverAndKeepsFiveUniqueOnes()
        {
            // The receiver is connected before any command is sent, so the terminal's writes reach
            // the ReceiverStandIn.
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                TerminalViewModel terminal = Locator.Instance.Terminal;
                // History is cleared because the shared terminal may hold commands from earlier
                // tests.
                terminal.CommandsHistory.Clear();
                // The list holds a repeated command, an empty one and further distinct ones, so
                // sending, skipping and trimming are tested in one pass.
                foreach (string command in new[] { "$JASC,GPGGA,1", "$JASC,GPGGA,1", "", "C3", "C4", "C5", "C6", "C7" })
                {
                    terminal.Message = command;
                    terminal.SendMsgCommand.Execute(null);
                }
                // Sending completes asynchronously, so the test waits for the last command to
                // arrive before comparing.
                Assert.True(Locator.WaitFor(() => receiver.Received.Contains("C7\r\n")));
                // Each command arrives with CRLF appended, and the repeated one is written twice.
                // The empty one is never written: C3 follows the second $JASC line directly.
                Assert.StartsWith("$JASC,GPGGA,1\r\n$JASC,GPGGA,1\r\nC3\r\n", receiver.Received);
                // History keeps only unique commands and at most five. The six distinct non-empty
                // commands are $JASC and C3 to C7, so the oldest, $JASC, is dropped; the list runs
                // oldest first.
                Assert.Equal(new[] { "C3", "C4", "C5", "C6", "C7" }, terminal.CommandsHistory);

                // The pause command toggles. Once stops terminal data on the DataProvider and
                // relabels the button Play; a second time starts it again.
                terminal.TerminalPauseCommand.Execute(null);
                Assert.False(terminal.DataProvider.IsTerminalActive);
                Assert.Equal("Play", terminal.PauseBtnText);
                terminal.TerminalPauseCommand.Execute(null);
                Assert.True(terminal.DataProvider.IsTerminalActive);
            }
        }

        [Fact]
        public async Task RtkStatusPageSendsItsRequestToTheConnectedReceiver()
        {
            RtkStatusViewModel rtk = Locator.Instance.RtkStatus;
            // With no receiver connected, initializing leaves RTK statistics inactive.
            rtk.InitializeCommand.Execute(null);
            Assert.False(rtk.StateService.IsRtkStatsActive);
            using (var receiver = new ReceiverStandIn())
            {
                await receiver.Connect();
                // After connecting, the same command writes the RTKSTAT request once and marks
                // statistics active. The exact comparison also shows that nothing else was
                // written.
                rtk.InitializeCommand.Execute(null);
                Assert.True(Locator.WaitFor(() => receiver.Received == "$JASC,PSAT,RTKSTAT,1\r\n"));
                Assert.True(rtk.StateService.IsRtkStatsActive);
            }
        }

        /// <summary>
        /// A local web server on the addresses the tests' configuration names: each request gets
        /// the answer for its path, or 404 where that is null.
        /// </summary>
        private static HttpListener Serve(Func<string, byte[]> answer)
        {
            var server = new HttpListener();
            // With a fixed port, two servers cannot listen at once, so each test disposes its
            // server through using.
            server.Prefixes.Add("http://127.0.0.1:18080/");
            server.Start();
            // Requests are served on a background thread so the test thread stays free to drive
            // the view models, and the thread never keeps the process alive.
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives. Disposing the listener makes
                        // it throw HttpListenerException, which is swallowed; the loop then ends
                        // because IsListening is false.
                        HttpListenerContext context = server.GetContext();
                        // The answer function sees only the path, not the query or method, so one
                        // function decides every reply.
                        byte[] body = answer(context.Request.Url.AbsolutePath);
                        if (body == null)
                            context.Response.StatusCode = 404;
                        else
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        // Closing the response sends it: status 200 with the body, or 404 with no
                        // body.
                        context.Response.Close();
                    }
                    catch (HttpListenerException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            // Disposing the returned listener stops the server and ends the thread's loop.
            return server;
        }

        [Fact]
        public void AboutPageShowsNewerSameAndNoVersion()
        {
            // The lambda reads served on every request, so assigning it changes the next reply
            // without restarting the server.
            string served = "";
            using (Serve(path => System.Text.Encoding.ASCII.GetBytes(served)))
            {
                AboutViewModel about = Locator.Instance.About;
                // A served version above the app's own makes the download button visible with the
                // new-version text.
                served = "99.0";
                about.InitializeCommand.Execute(null);
                Assert.True(Locator.WaitFor(() => about.DownloadButtonVisibility == "Visible"));
                Assert.Equal("A new version is available.", about.CurrentVersionStatusText);
                Assert.Equal("Download", about.DownloadButtonText);

                served = "not a version";
                // An unparseable reply gives a null last version. The page, initialized again,
                // keeps the button it already showed; this is checked after a fixed one-second
                // wait because no change is expected to arrive.
                Assert.Null(Locator.Get<UpdatingService>().GetLastVersionAsync().Result);
                about.InitializeCommand.Execute(null);
                Thread.Sleep(1000);
                Assert.Equal("Visible", about.DownloadButtonVisibility);

                // Serving the app's own version collapses the button and shows the up-to-date
                // text.
                served = about.StateService.CurrentAppVersion.ToString();
                about.InitializeCommand.Execute(null);
                Assert.True(Locator.WaitFor(() => about.DownloadButtonVisibility == "Collapsed"));
                Assert.Equal("You already have the latest version", about.CurrentVersionStatusText);
            }
        }

        [Fact]
        public void AboutDownloadFetchesTheInstallerOrLeavesNoFile()
        {
            // 200000 bytes, each derived from its index, so a truncated or shifted copy fails the
            // byte-for-byte comparison.
            byte[] installer = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
            // While published is false the installer path answers 404; the version path always
            // answers 98.0.
            bool published = false;
            // The download folder under the user's Personal folder, where the installer is
            // expected as VallaTro-98.0.msi.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VallaTro", "Updates");
            using (Serve(path => path == "/version/" ? System.Text.Encoding.ASCII.GetBytes("98.0")
                : path == "/installer/VallaTro-98.0.msi" && published ? installer : null))
            {
                MainWindowViewModel main = Locator.Instance.Main;
                AboutViewModel about = Locator.Instance.About;
                StateService state = about.StateService;
                try
                {
                    state.Notification = null;
                    // A 404 for the installer must end in the failure notification and leave no
                    // file starting with the installer's name, partial copies included.
                    about.DownloadButtonClickCommand.Execute(null);
                    Assert.True(Locator.WaitFor(() => state.Notification == "The new version could not be downloaded."));
                    Assert.Empty(Directory.GetFiles(folder, "VallaTro-98.0*"));
                    // LaterCommand on the main window leaves no update popup pending.
                    main.LaterCommand.Execute(null);
                    Assert.Null(state.UpdatePopupToShow);

                    // Once the installer is served, the download ends with the ReadyToInstall
                    // popup and a file identical to what was served.
                    published = true;
                    about.DownloadButtonClickCommand.Execute(null);
                    Assert.True(Locator.WaitFor(() => state.UpdatePopupToShow == UpdatingPopupType.ReadyToInstall));
                    Assert.Equal(installer, File.ReadAllBytes(Path.Combine(folder, "VallaTro-98.0.msi")));
                }
                finally
                {
                    // The popup state and the file are shared with the app and other tests, so
                    // both are cleared even when an assertion fails.
                    state.UpdatePopupToShow = null;
                    File.Delete(Path.Combine(folder, "VallaTro-98.0.msi"));
                }
            }
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            // Writing with one SettingsProvider and reading with a new one shows the values come
            // from storage, not from the writing instance.
            var provider = new SettingsProvider();
            Settings saved = provider.Read();
            saved.LastBaudRate = 38400;
            saved.ConnectionType = ReceiverConnectionType.USB;
            // The USB device is a nested object, so reading its port back checks that nested
            // values are stored too.
            saved.LastConnectedUsbDevice = new UsbDevice { DisplayName = "Receiver", OriginalName = "ttyUSB0", Port = "/dev/ttyUSB0" };
            provider.Write(saved);

            Settings read = new SettingsProvider().Read();
            Assert.Equal(38400, read.LastBaudRate);
            Assert.Equal(ReceiverConnectionType.USB, read.ConnectionType);
            Assert.Equal("/dev/ttyUSB0", read.LastConnectedUsbDevice.Port);
        }

        [Fact]
        public void SatelliteServiceMergesUsedSatellitesOnceAndSplitsGpsFromSbas()
        {
            // MergeSats adds each PRN once per system, in order of first appearance. The repeated
            // Gps 5 is kept once, while Glonass 12 stays beside Gps 12 because the systems differ.
            var used = SatelliteService.MergeSats(new System.Collections.Generic.List<UsedSatelliteVehicle>(), new[] { 5, 12, 5 }, BrirariaSatelliteSystem.Gps);
            used = SatelliteService.MergeSats(used, new[] { 12, 7 }, BrirariaSatelliteSystem.Glonass);
            Assert.Equal(new[] { "Gps5", "Gps12", "Glonass12", "Glonass7" }, used.Select(s => s.System.ToString() + s.PrnNumber));

            // UpdateGpsAndSbas reads which satellites are used from the DataProvider's
            // UsedSatellites.
            var data = new DataProvider { UsedSatellites = used };
            // The GSV sentence reports five in view, PRNs 5, 20, 46, 70 and 12, with 20's SNR
            // empty.
            var gsv = (Gsv)NmeaMessage.Parse("$GPGSV,1,1,05,05,40,083,46,20,30,120,,46,10,200,38,70,10,200,30,12,50,100,41");
            SatelliteService.UpdateGpsAndSbas(data, gsv.SVs, gsv.SVsInView);
            // GPS satellites come out in ascending PRN order, 46 goes to the SBAS list, and 70
            // ends up in neither list.
            Assert.Equal(new[] { 5, 12, 20 }, data.GpsSatellites.Select(s => s.PrnNumber));
            // Used PRNs 5 and 12 get opacity 1; unused 20 gets 0.5.
            Assert.Equal(new[] { 1, 1, 0.5 }, data.GpsSatellites.Select(s => s.Opacity));
            Assert.Equal(new[] { 46 }, data.SbasSatellites.Select(s => s.PrnNumber));
            // The in-view count is four of the five reported. The used count includes only the two
            // Gps entries, not Glonass 12.
            Assert.Equal(4, data.GpsSatsInView);
            Assert.Equal(2, data.GpsSatsUsed);
        }

        [Fact]
        public void BeidouTakesTheGnssIdOfItsFirmwareVersion()
        {
            // The GNSS id under which Beidou is listed depends on the firmware string: 4 for the
            // first string, 5 for the second, which then has no id 4 at all.
            Assert.Equal(BrirariaSatelliteSystem.Beidou, SatelliteService.GetBrirariaSatelliteSystems("6.0Aa01D", "N/A")[4]);
            var older = SatelliteService.GetBrirariaSatelliteSystems("6.04S0", "N/A");
            Assert.Equal(BrirariaSatelliteSystem.Beidou, older[5]);
            Assert.False(older.ContainsKey(4));
        }
    }
}
