/*
 * Tests the handoff between the app and the service through sync.dat. With sync enabled, the app
 * writes that file when it parses a GGA, each line base64 of text XORed with Key. The service
 * reads the file on its timer, deletes it, sets the clock and writes sync.dat2. The first test
 * runs the service as a separate mono-service process, with kernel32.dll mapped to a library
 * expected to log the time it is asked to set. The second calls the service's private
 * Timer_Elapsed by reflection in this process to check that the named mutex is freed. Clock
 * results are checked only inside InSyncHours.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VallaTro.Models;
using VallaTro.Services;
using Xunit;

namespace VallaTro.Tests
{
    /// <summary>
    /// UTCTimeSync's sync.dat read by DrataTec's service run under mono-service with the clock stand-in.
    /// </summary>
    public class ClockSyncTests
    {
        private const string Key = "SYNC_KEY_PLACEHOLDER";

        /// <summary>
        /// Each character is XORed with the Key character at the same index modulo the key's
        /// length. XOR undoes itself, so this one function both encodes and decodes.
        /// </summary>
        private static string Xor(string text) => new string(text.Select((c, i) => (char)(c ^ Key[i % Key.Length])).ToArray());

        /// <summary>
        /// Undoes the file's encoding: base64 to bytes, bytes to UTF-8 text, then Xor. The first
        /// test builds a line by the same steps in reverse order.
        /// </summary>
        private static string Decode(string line) => Xor(Encoding.UTF8.GetString(Convert.FromBase64String(line)));

        /// <summary>
        /// A GGA sentence with the time now, or that many minutes ahead.
        /// </summary>
        private static string Gga(int minutesAhead = 0)
        {
            string gga = "GPGGA," + DateTime.UtcNow.AddMinutes(minutesAhead).ToString("HHmmss") + ".00,4712.00000,N,01130.00000,E,4,08,0.9,500.0,M,47.0,M,2.0,0001";
            // The checksum is the XOR of every character between $ and *, written as two uppercase
            // hex digits, as NMEA 0183 requires.
            return "$" + gga + "*" + gga.Aggregate(0, (sum, c) => sum ^ c).ToString("X2");
        }

        private static string SyncFile => Path.Combine(UTCTimeSync.SyncFolder, "sync.dat");

        /// <summary>
        /// Whether the service syncs now: away from midnight UTC.
        /// </summary>
        private static bool InSyncHours
        {
            get
            {
                double minutes = (DateTime.UtcNow - DateTime.UtcNow.Date).TotalMinutes;
                // 11 and 1429 leave out 11 minutes on either side of midnight: 00:05 gives 5 and
                // 23:50 gives 1430, both false.
                return minutes > 11 && minutes < 1429;
            }
        }

        /// <summary>
        /// Waits for the service's next tick to write sync.dat2 and gives its decoded line.
        /// </summary>
        private static string NextSync()
        {
            File.Delete(SyncFile + "2");
            // Requiring a length above zero keeps a file that is still being created from being
            // read as empty.
            Assert.True(Locator.WaitFor(() => File.Exists(SyncFile + "2") && new FileInfo(SyncFile + "2").Length > 0, 45000));
            return Decode(File.ReadAllLines(SyncFile + "2")[0]);
        }

        [Fact]
        public void ServiceSyncsTheClockFromTodaysFileAndLeavesAnotherDaysAlone()
        {
            var settings = Locator.Get<Settings>();
            settings.IstUTCSyncEnabled = true;
            var parser = Locator.Get<Services.Nmea.NmeaParser>();
            parser.ParseLine(Gga());

            string[] written = File.ReadAllLines(SyncFile);
            Assert.Equal(DateTime.UtcNow.ToString("yyyyMMdd"), Decode(written[0]));
            // The first line is rewritten with yesterday's UTC date and lines two and three are
            // kept, so the service meets another day's file.
            File.WriteAllLines(SyncFile, new[] { Convert.ToBase64String(Encoding.UTF8.GetBytes(Xor(DateTime.UtcNow.AddDays(-1).ToString("yyyyMMdd")))), written[1], written[2] });

            string folder = Path.Combine(Path.GetTempPath(), "clock-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string clockLog = Path.Combine(folder, "clock.log");
            string service = Path.Combine(folder, "DrataTec.exe");
            File.Copy(typeof(DrataTec.DrataTec).Assembly.Location, service);
            string clock = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "obj", "libkernel32.so"));
            // Under Mono, this dllmap sends the service's kernel32.dll calls to the library at
            // clock, which the test expects to write the time it sets into clockLog.
            File.WriteAllText(service + ".config", "<configuration><dllmap dll=\"kernel32.dll\" target=\"" + clock + "\" /></configuration>");
            var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(folder, "lock") + " -d:" + folder + " " + service) { UseShellExecute = false };
            start.EnvironmentVariables["CLOCK_STANDIN_LOG"] = clockLog;
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + folder;
            File.Delete(SyncFile + "2");
            using (Process process = Process.Start(start))
            {
                try
                {
                    // The service is expected to delete the other day's file without syncing,
                    // leaving no sync.dat2 and no clock log.
                    Assert.True(Locator.WaitFor(() => !File.Exists(SyncFile), 45000));
                    Assert.False(File.Exists(SyncFile + "2"));
                    Assert.False(File.Exists(clockLog));

                    parser.ParseLine(Gga());
                    string synced = NextSync();
                    if (InSyncHours)
                    {
                        // Only the length is compared, as the seconds may have moved on since the
                        // service wrote the line.
                        Assert.Equal(DateTime.Now.ToString("h:mm:ss tt").Length, synced.Length);
                        DateTime set = DateTime.ParseExact(File.ReadAllText(clockLog).Trim(), "yyyy-MM-dd HH:mm:ss", null);
                        Assert.InRange((DateTime.UtcNow - set).TotalSeconds, 0, 60);
                        parser.ParseLine(Gga());
                        // The next GGA parse is expected to bring the synced line into
                        // settings.LastUTCSync.
                        Assert.Equal(synced, settings.LastUTCSync);
                    }
                }
                finally
                {
                    // Killed in finally so a failed assertion does not leave the service process
                    // running.
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// The service's tick run in this process, where the app's writes of sync.dat share its named
        /// mutex: after a short file, a file that is not base64 and a sync, the app still writes; a
        /// receiver time an hour ahead of the clock is not synced.
        /// </summary>
        [Fact]
        public void ServiceTickFreesTheSyncMutexAndSyncsNoFarTime()
        {
            var settings = Locator.Get<Settings>();
            settings.IstUTCSyncEnabled = true;
            var parser = Locator.Get<Services.Nmea.NmeaParser>();
            var service = new DrataTec.DrataTec();
            MethodInfo tick = typeof(DrataTec.DrataTec).GetMethod("Timer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
            Action runTick = () =>
            {
                // Reflection wraps what the tick throws on a bad file; the exception is dropped so
                // the mutex can still be checked afterwards.
                try { tick.Invoke(service, new object[] { null, null }); }
                catch (TargetInvocationException) { }
            };
            // The write runs on another thread because the thread that owns a mutex can enter it
            // again. False after 5 seconds means the tick left the mutex held.
            Func<bool> appWrites = () => Task.Run(() => parser.ParseLine(Gga())).Wait(5000);

            Directory.CreateDirectory(UTCTimeSync.SyncFolder);
            using (new Mutex(false, "BRIRARIASyncMutex"))
            {
                File.WriteAllLines(SyncFile, new[] { "MDEy", "MDEy" });
                runTick();
                Assert.True(appWrites());
                File.WriteAllLines(SyncFile, new[] { "not base64", "MDEy", "MDEy" });
                runTick();
                Assert.True(appWrites());
            }

            File.Delete(SyncFile + "2");
            // A receiver time an hour ahead of the clock must not lead to a sync.dat2.
            parser.ParseLine(Gga(60));
            runTick();
            Assert.False(File.Exists(SyncFile + "2"));

            parser.ParseLine(Gga());
            runTick();
            Assert.Equal(InSyncHours, File.Exists(SyncFile + "2"));
            Assert.True(appWrites());
        }
    }
}
