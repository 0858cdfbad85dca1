/*
 * Runs a silent install for another application, then relaunches it. The startup handler reads
 * three arguments: the installer path, the path of the application to relaunch, and the process
 * name to watch. After a two-second pause, Update checks for running processes with that name. If
 * any are found, it shows a window offering cancel, retry or force close, and each choice leads
 * back to Update or ends the run. Otherwise it runs the installer and relaunches the application.
 * _currentWindow holds the single window on screen, and CloseCurrentWindow swaps it for the next
 * one.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using GUILib.Localization;
using Updater.ViewModels;
using Updater.Views;

namespace Updater
{
    public partial class App : Application
    {
        /// <summary>
        /// CloseCurrentWindow closes this window before storing its replacement, so only one of
        /// these windows stays open at a time.
        /// </summary>
        private static Window _currentWindow;
        
        private static string _installerPath;

        private static string _auraPath;

        private static string _processName;
        
        /// <summary>
        /// The arguments come from Environment rather than e.Args, so element 0 is this program's
        /// own path.
        /// </summary>
        private void AppStartupMainMAGI(object sender, StartupEventArgs e)
        {
            Start(Environment.GetCommandLineArgs());
        }


        private void Start(string[] args)
        {
            // A valid call has exactly four entries. With three, for example, a localized error
            // window appears and nothing is installed.
            if (args.Length != 4)
            {
                SendMessage(LocalizationProvider.Instance.GetString("Update", "UpdateError"));
                return;
            }

            _installerPath = args[1];
            _auraPath = args[2];
            _processName = args[3];
            Thread.Sleep(2000);
            Update();
        }

        private void CancelUpdate()
        {
            
            CloseCurrentWindow(null);
            // Cancelling skips the install and relaunches the application unchanged.
            Process.Start(_auraPath);
        }

        private void RetryCheckProcess()
        {
            
            Update();
        }

        private void ForceClose()
        {
            
            var instances = Process.GetProcessesByName(_processName).ToList();
            instances.ForEach(p => p.Kill());
            // Waiting for every killed process lets the recheck in Update find none still running.
            instances.ForEach(a => a.WaitForExit());
            Update();
        }

        private void Exit()
        {
            _currentWindow.Close();
            // _auraPath is still null when Start rejected the arguments, so in that case only the
            // window closes.
            if (_auraPath != null)
            {
                Process.Start(_auraPath);
            }
        }
        
        private void CreateCloseAurasWindow()
        {
            var uiForProcessVm = new UpdateWindowVM(
                CancelUpdate,
                RetryCheckProcess,
                ForceClose
            );
            var window = new UpdateWindow();
            window.DataContext = uiForProcessVm;
            window.Show();
            CloseCurrentWindow(window);
        }

        private void Update()
        {
            
            if (CheckAuraProcesses())
            {
                CreateCloseAurasWindow();
                return;
            }

            var mainWindow = new MainWindow();
            mainWindow.Show();
            CloseCurrentWindow(mainWindow);
            // Blocks the calling thread until the installer exits, so the relaunch and closing the
            // progress window happen only after installation.
            var installer = Process.Start(_installerPath, "/VERYSILENT");
            installer.WaitForExit();
            Process.Start(_auraPath);
            mainWindow.Close();
        }

        private void SendMessage(string msg)
        {
            var vm = new UpdateWindowVM(Exit, msg);
            var window = new UpdateWindow();
            window.DataContext = vm;
            window.Show();
            CloseCurrentWindow(window);
        }

        private void CloseCurrentWindow(Window newWindow)
        {
            // This is null on the first call, when no window has been shown yet.
            _currentWindow?.Close();
            _currentWindow = newWindow;
        }

        private bool CheckAuraProcesses()
        {
            // A single matching process is enough to block the install.
            return Process.GetProcessesByName(_processName).ToList().Count > 0;
        }
    }
}
