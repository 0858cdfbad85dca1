using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Cyrinia.SettingsDB;
using GUILib.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Commands;
using Reporter;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// The support tab: a message to the support desk, sent as a ticket with the log file attached (Reporter, 011).
    /// </summary>
    public class SendReportVM : INotifyPropertyChanged
    {
        private readonly LicenseManager _licenseManager;
        private readonly string _version;
        private string _name = string.Empty;
        private string _email = string.Empty;
        private string _body = string.Empty;
        private string _status = string.Empty;
        private bool _isSending;

        public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); SendCommand.RaiseCanExecuteChanged(); } }

        public string Email { get => _email; set { _email = value; OnPropertyChanged(nameof(Email)); SendCommand.RaiseCanExecuteChanged(); } }

        public string Body { get => _body; set { _body = value; OnPropertyChanged(nameof(Body)); SendCommand.RaiseCanExecuteChanged(); } }

        public string Status { get => _status; private set { _status = value; OnPropertyChanged(nameof(Status)); } }

        public bool IsSending { get => _isSending; private set { _isSending = value; OnPropertyChanged(nameof(IsSending)); SendCommand.RaiseCanExecuteChanged(); } }

        public DelegateCommand SendCommand { get; }

        public SendReportVM(LicenseManager licenseManager, string version)
        {
            _licenseManager = licenseManager;
            _version = version;
            SendCommand = new DelegateCommand(async () => await SendAsync(),
                () => !IsSending && !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Body));
        }

        /// <summary>The tab is shown: a fresh status.</summary>
        public void OnLoad()
        {
            Status = string.Empty;
        }

        private async Task SendAsync()
        {
            IsSending = true;
            try
            {
                string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Global.BelmetoFolder, Global.AuraFolder, Global.LogsFolder, "Aura.log");
                var report = new Report
                {
                    Name = Name,
                    Email = Email,
                    Body = Body,
                    Version = _version,
                    MachineSN = Environment.MachineName,
                    LogFile = File.Exists(logFile) ? logFile : null,
                    LicenseId = _licenseManager.GetLicenseId(),
                    Edition = _licenseManager.EditionToString(),
                    EditionFlag = _licenseManager.EditionFlagToString(),
                    EditionPackage = _licenseManager.EditionPackageToString(),
                    HasPremium = _licenseManager.HasPremium
                };
                string ticket = await ReportSender.SendReport(report, NullLogger.Instance);
                if (ticket == "NONE")
                {
                    // no ticket was filed: the message stays for another try
                    Status = LocalizationProvider.Instance.GetString("Support", "ReportFailed");
                    return;
                }

                Status = LocalizationProvider.Instance.GetString("Support", "ReportSent") + " " + ticket;
                Body = string.Empty;
            }
            catch (Exception e)
            {
                Status = LocalizationProvider.Instance.GetString("Support", "ReportFailed") + " " + e.Message;
            }
            finally
            {
                IsSending = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
