/*
 * Keeps the system clock in step with time readings that another process drops into a shared file.
 * Every 30 seconds the timer handler reads three encoded lines from that file: a date, a sender
 * time and a listener time. If the date is today in UTC, the sender time is projected forward by
 * the seconds since the listener time. When the result is within five minutes of the clock, the
 * clock is set to it. After a set, the local time of the sync is written to a second file.
 * Otherwise the input file is deleted.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

namespace DrataTec
{
    public class DrataTec : ServiceBase
    {

        /// <summary>
        /// The Win32 call reads every field of the struct as UTC.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool SetSystemTime(ref SYSTEMTIME time);

        /// <summary>
        /// Sequential layout keeps the eight ushort fields in the order the native SYSTEMTIME
        /// struct has them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;

            /// <summary>
            /// Copies each component of the DateTime as it stands, with no time-zone conversion;
            /// DayOfWeek becomes 0 for Sunday through 6 for Saturday.
            /// </summary>
            public SYSTEMTIME(DateTime dt)
            {
                Year = (ushort)dt.Year;
                Month = (ushort)dt.Month;
                DayOfWeek = (ushort)dt.DayOfWeek;
                Day = (ushort)dt.Day;
                Hour = (ushort)dt.Hour;
                Minute = (ushort)dt.Minute;
                Second = (ushort)dt.Second;
                Milliseconds = (ushort)dt.Millisecond;
            }
        }

        private System.ComponentModel.IContainer components;

        private System.Timers.Timer timer = new System.Timers.Timer();

        public DrataTec()
        {
            // Must run first so that ServiceName is set before it becomes the event source name
            // below.
            InitializeComponent();

            ((System.ComponentModel.ISupportInitialize)(this.EventLog)).BeginInit();
            if (!System.Diagnostics.EventLog.SourceExists(this.ServiceName))
            {
                System.Diagnostics.EventLog.CreateEventSource(this.ServiceName, "Application");
            }
            ((System.ComponentModel.ISupportInitialize)(this.EventLog)).EndInit();

            EventLog.Source = this.ServiceName;
            EventLog.Log = "Application";


        }

        protected override void OnStart(string[] args)
        {
            // 30000 ms, so the handler runs every 30 seconds.
            this.timer.Interval = 30000;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            this.timer.Start();
            EventLog.WriteEntry("Start BRIRARIATimeSync Service");
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The file is sync.dat in a BRIRARIATools folder under the machine-wide application
            // data folder.
            string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIRARIATools");
            fullPath = Path.Combine(fullPath, "sync.dat");

            bool write = false;
            string lastDate = "";
            Mutex mutex = null;
            
            try
            {
                try
                {
                    // OpenExisting throws if no process has created the mutex yet. The empty catch
                    // lets the read go ahead unlocked, and mutex stays null so the finally block
                    // releases nothing.
                    mutex = Mutex.OpenExisting("BRIRARIASyncMutex");
                    mutex.WaitOne();
                }
                catch
                {
                }

                // A missing file throws FileNotFoundException here, which is logged by the outer
                // catch.
                using (StreamReader sr = new StreamReader(fullPath, System.Text.Encoding.ASCII))
                {
                    string date = sr.ReadLine();
                    string sender_now = sr.ReadLine();
                    string listener_now = sr.ReadLine();

                    // Returning still runs the finally block but skips the delete-or-write step
                    // and the sleep, so a file with fewer than three lines is left as it is.
                    if (date == null || sender_now == null || listener_now == null) return;

                    // Each line is Base64 whose UTF-8 text is XORed with the key; see
                    // EncryptOrDecrypt.
                    date = EncryptOrDecrypt(date, "SYNC_KEY_PLACEHOLDER");
                    sender_now = EncryptOrDecrypt(sender_now, "SYNC_KEY_PLACEHOLDER");
                    listener_now = EncryptOrDecrypt(listener_now, "SYNC_KEY_PLACEHOLDER");

                    if (sender_now != null && listener_now != null)
                    {
                        try
                        {
                            // DateTime.Parse reads both times in the current culture's format.
                            DateTime senderTime = DateTime.Parse(sender_now);
                            DateTime listener = DateTime.Parse(listener_now);

                            DateTime now = DateTime.UtcNow;
                            string now_date = now.ToString("yyyyMMdd");
                            // The stored date must equal today's UTC date in the same eight-digit
                            // year, month, day form, so readings left from an earlier day are
                            // never applied.
                            if (date.Equals(now_date))
                            {
                                // The number of minutes since UTC midnight.
                                TimeSpan time_start_dif = now - now.Date;

                                double minutes = time_start_dif.TotalMinutes;

                                // Projects the sender's clock to now. If the listener time was 40
                                // seconds ago and the sender said 12:00:00, senderTime becomes
                                // 12:00:40.
                                double seconds_dif = (now - listener).TotalSeconds;
                                senderTime = senderTime.AddSeconds(seconds_dif);

                                // Corrects only drifts under five minutes, and only between minute
                                // 10 and minute 1430 of the UTC day. Near midnight the projected
                                // time could belong to the neighbouring day while the date fields
                                // below come from now.
                                if (Math.Abs((now - senderTime).TotalMinutes) < 5 && minutes < 1430 && minutes > 10)
                                {

                                    EventLog.WriteEntry("Time synced to: " + senderTime.ToString());
                                    // Only the time of day comes from the sender; the date fields
                                    // are overwritten with today's.
                                    SYSTEMTIME st = new SYSTEMTIME(senderTime);
                                    st.Year = (ushort)now.Year;
                                    st.Month = (ushort)now.Month;
                                    st.Day = (ushort)now.Day;
                                    st.DayOfWeek = (ushort)now.DayOfWeek;

                                    write = true;
                                    // Records the local time of now, not the sender time, in a
                                    // form like "3:05:09 PM".
                                    lastDate = now.ToLocalTime().ToString("h:mm:ss tt");
                                    SetSystemTime(ref st);
                                }

                            }

                        }
                        catch (Exception e2)
                        {
                            // Parse failures are logged and leave write false, so the input file
                            // is deleted below.
                            EventLog.WriteEntry(e2.Message);
                        }
                    }
                }
            }
            catch (FileNotFoundException f)
            {
                EventLog.WriteEntry(f.Message);
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
            }

            // Without a successful set the input file is deleted; File.Delete does nothing when
            // the file is already gone.
            if (!write)
            {
                File.Delete(fullPath);
            }
            else
            {
                 // The result goes to sync.dat2 and replaces whatever that file held before.
                 using (StreamWriter sw = new StreamWriter(fullPath+"2", false, System.Text.Encoding.ASCII))
                {
                    // The Mutex constructor creates the mutex if it doesn't exist, so this write
                    // is always locked, unlike the read above.
                    mutex = new Mutex(false, "BRIRARIASyncMutex");
                    mutex.WaitOne();
                    // EncryptOrDecrypt first undoes this Base64, so the XOR is applied to the time
                    // text itself. The outer Base64 below makes the line Base64(UTF-8(text XOR
                    // key)), the same form the reader decodes.
                    var encoded = Convert.ToBase64String(ConvertStringToByteArray(lastDate));
                    encoded = EncryptOrDecrypt(encoded, "SYNC_KEY_PLACEHOLDER");

                    encoded = Convert.ToBase64String(ConvertStringToByteArray(encoded));

                    sw.WriteLine(encoded);
                    sw.Flush();
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                 }
            }

            // Holds the handler's thread for five more seconds before it returns.
            Thread.Sleep(5000);

        }

        protected override void OnStop()
        {
            // Stops further ticks; a handler that is already running goes on to its end.
            this.timer.Enabled = false;
            this.timer.Stop();
        }

        private static long TexttoLong(string szNumber) {
            long number = 0;
            if (long.TryParse(szNumber, out _)) {
                number = Convert.ToInt16(szNumber);
            }
            return number;
        }

        /// <summary>
        /// Works in both directions because XOR undoes itself. The input must be Base64; it is
        /// decoded to UTF-8 text, and each character is XORed with the key character at the same
        /// index modulo the key length. With a four-character key, index 9 uses key[1]. Input that
        /// isn't Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        private static string EncryptOrDecrypt(string text, string key)
        {
            byte[] textBytes = Convert.FromBase64String(text);

            text = System.Text.Encoding.UTF8.GetString(textBytes);

            var result = new System.Text.StringBuilder();
            for (var c = 0; c < text.Length; c++)
                result.Append((char)(text[c] ^ key[c % key.Length]));

            return result.ToString();
        }

        private static byte[] ConvertStringToByteArray(string s)
        {
            return System.Text.Encoding.UTF8.GetBytes(s);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The service name also serves as the event log source name.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "DrataTec";
        }
    }
}
