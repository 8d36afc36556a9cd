using System;
using System.IO;
using System.Text;
using VallaTro.Models;
using Newtonsoft.Json;

namespace VallaTro.Services
{
    /// <summary>
    /// Settings Provider Provides persistent cache data using Newtonsoft serialization and locks
    /// </summary>
    public class SettingsProvider
    {
        private readonly string _settingsFile;
        /// <summary>
        /// The lock is static, so reads and writes are serialized across all instances in this
        /// process, but not across processes.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Creates an settings provider instance and creates nessesary directories.
        /// </summary>
        public SettingsProvider()
        {
            _settingsFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\VallaTro\Settings\settings.json";
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\VallaTro\Settings\");
        }
        
        /// <summary>
        /// Writes the current settings to file.
        /// </summary>
        /// <param name="settings">Your settings</param>
        public void Write(Settings settings)
        {
            lock (locker)
            {
                // OpenOrCreate does not truncate the file.
                using (FileStream fs = new FileStream(_settingsFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // Without truncation, shorter JSON would leave old trailing bytes and make the
                    // file unparseable.
                    fs.SetLength(0); //Clear file first
                    string json = JsonConvert.SerializeObject(settings);

                    // Read decodes with the same Encoding.Default, and the two must stay matched.
                    byte[] bytes = Encoding.Default.GetBytes(json);
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
        }

        
        /// <summary>
        /// Reads settings from file
        /// </summary>
        /// <returns>Settings object deserialized from file</returns>
        public Settings Read()
        {
            lock (locker)
            {
                // Opening with OpenOrCreate creates an empty file when it is missing, which falls
                // into the default branch below.
                using (FileStream fs = new FileStream(_settingsFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    if (fs.Length == 0)
                    {
                        // A missing or empty file yields defaults instead of a deserialization
                        // result.
                        return new Settings { LastConnectedDeviceAddress = null, AutoStartEnabled = false};
                    }
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    string json = Encoding.Default.GetString(bytes);
                    return JsonConvert.DeserializeObject<Settings>(json);
                }
            }
        }
    }
}
