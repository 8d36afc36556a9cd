using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NmeaParser.Nmea.Gps;
using VallaTro.Models;

namespace VallaTro.Services
{
    /// <summary>
    /// Hands the receiver's UTC time to the clock sync service: on each GGA sentence with a time
    /// it writes sync.dat (today's date, the receiver's time and the time it arrived, all in UTC), each
    /// line base64 of the text XOR-ed with the key the service uses, and reads back the time the
    /// service last synced from sync.dat2.
    /// </summary>
    public class UTCTimeSync
    {
        private const string Key = "SYNC_KEY_PLACEHOLDER";
        private const string MutexName = "BRIRARIASyncMutex";
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly Settings _settings;

        public UTCTimeSync(Settings settings)
        {
            _settings = settings;
        }

        public static string SyncFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIRARIATools");

        /// <summary>
        /// Does nothing while the sync is off or the sentence has no time.
        /// </summary>
        public void OnGga(Gga gga)
        {
            if (!_settings.IstUTCSyncEnabled || gga.FixTime == null)
                return;

            DateTime arrived = DateTime.UtcNow;
            DateTime receiverTime = DateTime.UtcNow.Date.Add(gga.FixTime.Value);
            string path = Path.Combine(SyncFolder, "sync.dat");
            Directory.CreateDirectory(SyncFolder);

            using (var mutex = new Mutex(false, MutexName))
            {
                mutex.WaitOne();
                try
                {
                    File.WriteAllLines(path, new[]
                    {
                        Encode(arrived.ToString("yyyyMMdd")),
                        Encode(receiverTime.ToString(TimeFormat, CultureInfo.InvariantCulture)),
                        Encode(arrived.ToString(TimeFormat, CultureInfo.InvariantCulture))
                    }, Encoding.ASCII);

                    if (File.Exists(path + "2"))
                    {
                        string line = File.ReadLines(path + "2", Encoding.ASCII).FirstOrDefault();
                        if (!string.IsNullOrEmpty(line))
                            _settings.LastUTCSync = Xor(Encoding.UTF8.GetString(Convert.FromBase64String(line)));
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        private static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(Xor(text)));
        }

        private static string Xor(string text)
        {
            var result = new StringBuilder();
            for (int c = 0; c < text.Length; c++)
                result.Append((char)(text[c] ^ Key[c % Key.Length]));
            return result.ToString();
        }
    }
}
