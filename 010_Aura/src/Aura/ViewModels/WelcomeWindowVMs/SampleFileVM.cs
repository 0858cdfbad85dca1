/*
 * Represents one bundled sample project on the welcome window. It shows the project name or the
 * generic "Sample" label, an 80-pixel thumbnail or a default logo, and a command that opens the
 * sample's path through the shared welcome window commands.
 */
using Aura.CORE;
using Cyrinia.Aura.Util;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Prism.Commands;
using System;
using System.Windows.Media.Imaging;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class SampleFileVM
    {
        public string FileName { get; private set; }

        public BitmapSource Thumbnail80 { get; private set; }

        public DelegateCommand OpenProjectCommand { get; }

        public SampleFileVM(ProjectInfo projectInfo, string filePath, WelcomeWindowCommands wwCommands)
        {
            OpenProjectCommand = new DelegateCommand(() => wwCommands.OpenProjectByPath.Execute(filePath));

            // Both a missing info object and an info without a name give the literal "Sample"
            // label.
            if (projectInfo?.ProjectName == null)
            {
                FileName = "Sample";
            }
            else
            {
                FileName = projectInfo.ProjectName;
            }

            if (projectInfo?.ThumbnailBitmap80 == null)
            {
                // This fallback logo comes from the application's own resources, not from GUILib
                // as in RecentFileVM.
                var uri = new Uri(@"pack://application:,,,/Controls/Resources/Images/Logo-black.png", UriKind.Absolute);
                Thumbnail80 = new BitmapImage(uri);
                // The early return skips the bitmap conversion below, which needs a non-null
                // 80-pixel bitmap.
                return;

            }
            Thumbnail80 = projectInfo.ThumbnailBitmap80.BitmapToBitmapSource(80);
        }
    }
}
