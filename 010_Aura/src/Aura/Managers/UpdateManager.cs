using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Aura.CORE;
using Cyrinia.SettingsDB;
using GUILib.Localization;
using Newtonsoft.Json;

namespace Aura.Managers
{
    /// <summary>
    /// Finds out whether the update server offers a newer Aura (update_info.txt, JSON <see cref="UpdateInfo"/>),
    /// downloads the installer with <see cref="HttpDownloader"/>, checks its SHA256 and hands it over to the Updater (013),
    /// which waits for Aura to close, runs the installer and starts Aura again.
    /// </summary>
    public class UpdateManager
    {
        private readonly ISettingsManager _settingsManager;
        private readonly Action _exitApplication;
        private HttpDownloader _downloader;

        /// <summary>The update on offer; null when there is none (or the server could not be asked).</summary>
        public UpdateInfo UpdateInfo { get; private set; }

        /// <summary>Where the installer is downloaded to: %TEMP%/Update/AuraUpdate.exe.</summary>
        public string InstallerPath => Path.Combine(Path.GetTempPath(), Global.TempUpdate, Global.TempUpdateName);

        /// <summary>The version running now.</summary>
        public Version CurrentVersion { get; }

        /// <param name="settingsManager">Gives the update server's address.</param>
        /// <param name="exitApplication">Closes Aura once the Updater has started.</param>
        public UpdateManager(ISettingsManager settingsManager, Action exitApplication)
            : this(settingsManager, exitApplication, Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0))
        {
        }

        public UpdateManager(ISettingsManager settingsManager, Action exitApplication, Version currentVersion)
        {
            _settingsManager = settingsManager;
            _exitApplication = exitApplication;
            CurrentVersion = currentVersion;
        }

        /// <summary>
        /// Reads the update information from the server; <see cref="UpdateInfo"/> is set when it offers a newer version.
        /// </summary>
        public async Task CheckForUpdateAsync()
        {
            UpdateInfo = null;
            try
            {
                using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                string json = await httpClient.GetStringAsync(new Uri(new Uri(_settingsManager.ServerUrl), Global.UpdateInfoLink));
                UpdateInfo info = JsonConvert.DeserializeObject<UpdateInfo>(json);
                if (info != null && Version.TryParse(info.Version, out Version offered) && offered > CurrentVersion)
                {
                    UpdateInfo = info;
                }
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException or UriFormatException or ArgumentException)
            {
                // no update server to be reached: nothing on offer
            }
        }

        /// <summary>Size of the installer in MB, or null when the server does not tell.</summary>
        public double? GetUpdateSize()
        {
            if (UpdateInfo?.UpdateLink == null)
            {
                return null;
            }

            try
            {
                using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var request = new HttpRequestMessage(HttpMethod.Head, UpdateInfo.UpdateLink);
                using HttpResponseMessage response = httpClient.Send(request);
                long? length = response.IsSuccessStatusCode ? response.Content.Headers.ContentLength : null;
                return length / (1024.0 * 1024.0);
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidOperationException or UriFormatException)
            {
                return null;
            }
        }

        /// <summary>True when the installer has been downloaded whole: its SHA256 is the one the server gave.</summary>
        public bool CheckDownloadFile()
        {
            if (UpdateInfo?.SHA256 == null || !File.Exists(InstallerPath))
            {
                return false;
            }

            using FileStream stream = File.OpenRead(InstallerPath);
            string hash = Convert.ToHexString(SHA256.HashData(stream));
            return string.Equals(hash, UpdateInfo.SHA256.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Downloads the installer to <see cref="InstallerPath"/>, reporting progress in bytes.</summary>
        public async Task DownloadUpdateAsync(EventHandler<AsyncCompletedEventArgs> completed,
            EventHandler<(long progressBytes, long totalBytes)> progressChanged)
        {
            if (UpdateInfo?.UpdateLink == null)
            {
                throw new InvalidOperationException("No update is on offer.");
            }

            Directory.CreateDirectory(Path.GetDirectoryName(InstallerPath));
            _downloader = new HttpDownloader();
            _downloader.DownloadComplete += completed;
            _downloader.ProgressChanged += progressChanged;
            await _downloader.DownloadFileAsync(UpdateInfo.UpdateLink, InstallerPath);
        }

        public void CancelDownload()
        {
            _downloader?.CancelDownload();
        }

        /// <summary>
        /// Starts the Updater (a copy outside the install folder, which the installer replaces) with the installer's path,
        /// Aura's path and Aura's process name, then closes Aura.
        /// </summary>
        public void InstallUpdate()
        {
            if (!CheckDownloadFile())
            {
                throw new InvalidOperationException(LocalizationProvider.Instance.GetString("Update", "FileError"));
            }

            string updaterSource = Path.Combine(AppContext.BaseDirectory, Global.UpdaterFiles);
            string updaterFolder = Path.Combine(Path.GetTempPath(), Global.TempUpdate, Global.UpdaterFiles);
            CopyFolder(updaterSource, updaterFolder);

            using Process current = Process.GetCurrentProcess();
            var startInfo = new ProcessStartInfo(Path.Combine(updaterFolder, UpdaterExecutable)) { UseShellExecute = false };
            startInfo.ArgumentList.Add(InstallerPath);
            startInfo.ArgumentList.Add(Environment.ProcessPath);
            startInfo.ArgumentList.Add(current.ProcessName);
            Process.Start(startInfo);

            _exitApplication();
        }

        /// <summary>The Updater's program in its folder.</summary>
        public static string UpdaterExecutable => OperatingSystem.IsWindows() ? "Updater.exe" : "Updater";

        private static void CopyFolder(string source, string target)
        {
            if (!Directory.Exists(source))
            {
                throw new DirectoryNotFoundException("The Updater is missing: " + source);
            }

            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
