using System;
using System.Collections.Generic;
using System.Windows;
using Cyrinia.SettingsDB.Enums;
using GUILib.Localization;
using Prism.Commands;

namespace Aura.ViewModels.LicenseVMs
{
    /// <summary>
    /// Tells why a project could not be opened (or opened only in part) under the current licence.
    /// </summary>
    public class OpenProjectErrorVM
    {
        public LicenseErrorCode ErrorCode { get; }

        public string Message { get; }

        public DelegateCommand<Window> CloseCommand { get; }

        public OpenProjectErrorVM(Action<Window> close, LicenseErrorCode result, string errorMessage)
        {
            ErrorCode = result;
            CloseCommand = new DelegateCommand<Window>(close, a => true);

            var lines = new List<string>();
            foreach (LicenseErrorCode code in Enum.GetValues<LicenseErrorCode>())
            {
                if (code != LicenseErrorCode.OK && result.HasFlag(code))
                {
                    lines.Add(LocalizationProvider.Instance.GetString("License", "ProjectError" + code));
                }
            }

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                lines.Add(errorMessage.Trim('\n'));
            }

            Message = string.Join("\n", lines);
        }
    }
}
