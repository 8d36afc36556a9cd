using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VallaTro.Services
{
    /// <summary>
    /// Looks up the newest released version and downloads and starts its installer. The app's
    /// configuration names the address whose text is that version (appSettings UpdateVersionUrl),
    /// the address of an installer (UpdateInstallerUrl, {version} standing for the version) and
    /// the folder downloaded installers are kept in (appSettings UpdateFolder, by default
    /// VallaTro\Updates in the user's documents); an installer is named VallaTro-{version}.msi.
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

        private static string InstallerPath(Version version) => Path.Combine(UpdateFolder, "VallaTro-" + version + ".msi");

        public bool CheckIfVersionDownloaded(Version version)
        {
            return File.Exists(InstallerPath(version));
        }

        /// <summary>
        /// Downloads the version's installer into the update folder, reporting the percentage done;
        /// false, with no file left, when it cannot be had.
        /// </summary>
        public async Task<bool> DownloadVersionAsync(Version version, Action<int> progress)
        {
            string url = ConfigurationManager.AppSettings["UpdateInstallerUrl"];
            string part = InstallerPath(version) + ".part";
            if (string.IsNullOrEmpty(url))
                return false;
            Directory.CreateDirectory(UpdateFolder);
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (s, e) => progress(e.ProgressPercentage);
                    await client.DownloadFileTaskAsync(url.Replace("{version}", version.ToString()), part);
                }
                File.Move(part, InstallerPath(version));
                return true;
            }
            catch (WebException)
            {
                File.Delete(part);
                return false;
            }
        }

        /// <summary>
        /// Opens the downloaded installer (an .msi, which Windows hands to its installer).
        /// </summary>
        public void StartInstaller(Version version)
        {
            Process.Start(InstallerPath(version));
        }
    }
}
