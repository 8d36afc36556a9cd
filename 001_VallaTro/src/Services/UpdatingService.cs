using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VallaTro.Services
{
    /// <summary>
    /// Looks up the newest released version. The app's configuration names the address whose text
    /// is that version (appSettings UpdateVersionUrl) and the folder downloaded installers are
    /// kept in (appSettings UpdateFolder, by default VallaTro\Updates in the user's documents);
    /// an installer is named VallaTro-{version}.msi.
    /// </summary>
    public class UpdatingService
    {
        private static string UpdateFolder =>
            ConfigurationManager.AppSettings["UpdateFolder"]
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VallaTro", "Updates");

        /// <summary>
        /// Null when the address is unset, cannot be reached or does not hold a version.
        /// </summary>
        public async Task<Version> GetLastVersionAsync()
        {
            string url = ConfigurationManager.AppSettings["UpdateVersionUrl"];
            if (string.IsNullOrEmpty(url))
                return null;
            try
            {
                using (var client = new WebClient())
                {
                    string text = await client.DownloadStringTaskAsync(url);
                    return Version.TryParse(text.Trim(), out Version version) ? version : null;
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        public bool CheckIfVersionDownloaded(Version version)
        {
            return File.Exists(Path.Combine(UpdateFolder, "VallaTro-" + version + ".msi"));
        }
    }
}
