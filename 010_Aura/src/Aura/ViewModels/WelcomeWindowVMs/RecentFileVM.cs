/*
 * Turns one stored recent-project entry into a list item. The item has a display name, thumbnail,
 * tooltip and a command that opens the entry's path through the shared welcome window commands. It
 * uses the loaded project info when there is one and falls back to the file path and a default
 * logo when there is not.
 */
using Aura.CORE;
using Cyrinia.Aura.Util;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using GUILib.Localization;
using Prism.Commands;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class RecentFileVM
    {
        public string FileName { get; private set; }

        public string FileOpenDate { get; private set; }

        public string FilePath { get; private set; }

        public BitmapSource Thumbnail56 { get; private set; }

        public DelegateCommand OpenProjectCommand { get; }

        public string ToolTip { get; private set; }

        public RecentFileVM(RecentProject recentProject, ProjectInfo projectInfo, WelcomeWindowCommands wwCommands)
        {
            OpenProjectCommand = new DelegateCommand(() => wwCommands.OpenProjectByPath.Execute(recentProject.Path));

            // The invariant culture keeps this text the same whatever the user's regional settings
            // are.
            FileOpenDate = recentProject.Date.ToString(CultureInfo.InvariantCulture);
            FilePath = recentProject.Path;

            // When no project info was loaded, a path ending in "scene.aura" would be shown as
            // "scene".
            var fileName = projectInfo == null ? Path.GetFileNameWithoutExtension(recentProject.Path) : projectInfo.ProjectName;
            FileName = fileName;

            // A missing info object and an info without a 56-pixel bitmap both fall back to the
            // bundled logo from the GUILib assembly.
            if (projectInfo?.ThumbnailBitmap56 == null)
            {
                var uri = new Uri("pack://application:,,,/GUILib;component/Images/Files/Logo/Logo-black.png", UriKind.Absolute);
                Thumbnail56 = new BitmapImage(uri);
            }
            else
            {
                Thumbnail56 = projectInfo.ThumbnailBitmap56.BitmapToBitmapSource(56);
            }
            // The tooltip puts the localized "open project" text and the name on the first line
            // and the full path on the second.
            ToolTip = LocalizationProvider.Instance.GetString("WelcomeWindow", "OpenProject") + " " + fileName + "\n" + recentProject.Path;
        }
    }
}
