/*
 * Builds the list of sample project files shown in the welcome window for the chosen printer type
 * and the current license. The path starts in the common application data folder, is narrowed by
 * printer type, and then points to edition subfolders. Each edition subfolder has a premium
 * subfolder that is also read when the license has premium. Each file found is read through the
 * store manager into a SampleFileVM that carries the shared welcome-window commands. The list is
 * rebuilt on construction and every time PrinterType is set.
 */
using Aura.CORE;
using Aura.CORE.Enums;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.StoreManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class SamplesVM : INotifyPropertyChanged
    {
        StoreManager _storeManager;

        LicenseManager _licenseManager;

        WelcomeWindowCommands _wwCommands;

        PrinterType _printerType;
        /// <summary>
        /// The setter reloads the samples before raising the notification, and setting the same
        /// value still scans the disk again.
        /// </summary>
        public PrinterType PrinterType
        {
            get => _printerType;
            set
            {
                _printerType = value;
                LoadSamples(_wwCommands);

                OnPropertyChanged();
            }
        }

        public ObservableCollection<SampleFileVM> SampleFiles { get; private set; }

        /// <summary>
        /// Loads the samples at once with PrinterType at its default value, so SampleFiles is
        /// filled before the first binding.
        /// </summary>
        public SamplesVM(StoreManager storeManager, LicenseManager licenseManager, WelcomeWindowCommands wwCommands)
        {
            _storeManager = storeManager;
            _licenseManager = licenseManager;
            _wwCommands = wwCommands;
            SampleFiles = new ObservableCollection<SampleFileVM>();
                
            LoadSamples(wwCommands);
        }

        /// <summary>
        /// Only the SEEKER_3 branch also adds files from the printer folder itself. The Composer
        /// branches only change the base path, and any other printer type reads the edition folders
        /// directly under the samples root. The edition flags are tested independently, so an
        /// edition with several flags collects from each matching folder. For example, JUNIOR with
        /// premium reads ExtSamplesDirectory under the printer folder and then its
        /// PremiumSamplesDirectory subfolder.
        /// </summary>
        void LoadSamples(WelcomeWindowCommands wwCommands)
        {
            string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Global.BelmetoFolder,
                Global.AuraFolder,
                Global.SamplesDirectory);

            // Cleared first so that repeated loads after PrinterType changes do not pile up
            // entries.
            SampleFiles.Clear();

            if(PrinterType == PrinterType.SEEKER_3)
            {
                path = Path.Combine(path, Global.Seeker3SamplesDirectory);
                SampleFiles.AddRange(GetSamplesFromPath(path, wwCommands));
            }
            else if(PrinterType == PrinterType.COMPOSER_A3)
            {
                path = Path.Combine(path, Global.ComposerA3SamplesDirectory);
            }
            else if(PrinterType == PrinterType.COMPOSER_A4)
            {
                path = Path.Combine(path, Global.ComposerA4SamplesDirectory);
            }
            #region Free samples
            if (_licenseManager.Edition.HasFlag(Edition.FREE))
            {
                string pathToNeatFolder = Path.Combine(path, Global.NeatSamplesDirectory);

                SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));

                if (_licenseManager.HasPremium)
                {
                    pathToNeatFolder = Path.Combine(pathToNeatFolder, Global.PremiumSamplesDirectory);
                    SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));
                }
            }
            #endregion
            #region Junior samples
            if (_licenseManager.Edition.HasFlag(Edition.JUNIOR))
            {
                string pathToNeatFolder = Path.Combine(path, Global.ExtSamplesDirectory);

                SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));

                if (_licenseManager.HasPremium)
                {
                    pathToNeatFolder = Path.Combine(pathToNeatFolder, Global.PremiumSamplesDirectory);
                    SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));
                }
            }
            #endregion
            #region Pro samples
            if (_licenseManager.Edition.HasFlag(Edition.PRO))
            {
                string pathToNeatFolder = Path.Combine(path, Global.OpenSamplesDirectory);

                SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));

                if (_licenseManager.HasPremium)
                {
                    pathToNeatFolder = Path.Combine(pathToNeatFolder, Global.PremiumSamplesDirectory);
                    SampleFiles.AddRange(GetSamplesFromPath(pathToNeatFolder, wwCommands));
                }
            }
            #endregion
        }

        /// <summary>
        /// A missing folder gives an empty list. Only files at the top level are read, not
        /// subfolders, which is why each premium subfolder is scanned by its own call. Every file
        /// is passed to GetProjectInfo, whatever its extension.
        /// </summary>
        List<SampleFileVM> GetSamplesFromPath(string path, WelcomeWindowCommands wwCommands)
        {
            List<SampleFileVM> sampleFiles = new List<SampleFileVM>();
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path);
                foreach (var mapPath in files)
                {
                    // Directory.GetFiles already returns paths under the rooted folder, so
                    // combining them with a rooted name gives back that same path.
                    var combinedPath = Path.Combine(path, mapPath);
                    // Skips a file that is deleted between the listing and the read.
                    if (File.Exists(combinedPath))
                    {
                        ProjectInfo projectInfo = _storeManager.GetProjectInfo(combinedPath);

                        sampleFiles.Add(new SampleFileVM(projectInfo, combinedPath, wwCommands));
                    }
                }
            }

            return sampleFiles;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
