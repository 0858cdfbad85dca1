/*
 * Wraps dialog and action delegates supplied by the caller into Prism commands for the welcome
 * window. Each open command first runs its dialog or check. Only when that succeeds does it close
 * the welcome window through the injected close command, and then it runs the open action. The
 * update command closes the window without any check. Trial activation runs the activation, then
 * closes the window and opens the license window.
 */
using System;
using Prism.Commands;

namespace Aura.CORE
{
    public class WelcomeWindowCommands
    {
        public DelegateCommand OpenNewProjectCommand { get; }
        public DelegateCommand OpenModelCommand { get; }
        public DelegateCommand OpenProjectCommand { get; }
        public DelegateCommand<string> OpenProjectByPath { get; }
        public DelegateCommand CloseWelcomeWindow { get; }
        public DelegateCommand OpenUpdateWindow { get; }
        public DelegateCommand ActivateTrialCommand { get; }

        /// <summary>
        /// The delegates are captured in closures and invoked only when a command executes.
        /// closeWelcomeWindow is passed as a ready command and exposed unchanged, so every other
        /// command closes through it.
        /// </summary>
        public WelcomeWindowCommands(Func<bool> openNewProjectDialog, Action openNewProject,
            Func<(bool, string[])> openModelsDialog, Action<string[]> openModels, Func<string> openProjectDialog,
            Action<string> openProject, Func<bool> saveProjectIfChangedDialog, DelegateCommand closeWelcomeWindow,
            Action openUpdateWindow, Action activateTrial, Action openLicenseWindow)
        {
            OpenNewProjectCommand = new DelegateCommand(() => OpenNewProjectExecute(openNewProjectDialog, openNewProject));
            OpenModelCommand = new DelegateCommand(() => OpenModelsExecute(openModelsDialog, openModels));
            OpenProjectCommand = new DelegateCommand(() => OpenProjectExecute(openProjectDialog, openProject));
            OpenProjectByPath = new DelegateCommand<string>((string path) => OpenProjectByPathExecute(saveProjectIfChangedDialog, openProject, path));
            // Assigned after the lambdas above are built, which works because those lambdas read
            // CloseWelcomeWindow only when they execute.
            CloseWelcomeWindow = closeWelcomeWindow;
            OpenUpdateWindow = new DelegateCommand(() => OpenUpdateWindowExecute(openUpdateWindow));
            ActivateTrialCommand = new DelegateCommand(() => ActivateTrialExecute(activateTrial, openLicenseWindow));
        }

        private void OpenNewProjectExecute(Func<bool> openNewProjectDialog, Action openNewProject)
        {
            if (openNewProjectDialog.Invoke())
            {
                CloseWelcomeWindow.Execute();
                openNewProject.Invoke();
            }
        }

        private void OpenModelsExecute(Func<(bool, string[])> openModelDialog, Action<string[]> openModels)
        {
            var filesResult = openModelDialog.Invoke();
            // Item1 is the dialog's success flag and Item2 holds the chosen file paths. The paths
            // are handed on only when Item1 is true.
            if (filesResult.Item1)
            {
                CloseWelcomeWindow.Execute();
                openModels.Invoke(filesResult.Item2);
            }
        }

        private void OpenProjectExecute(Func<string> openProjectDialog, Action<string> openProject)
        {
            string path = openProjectDialog.Invoke();
            // A null path means nothing was chosen, so the welcome window stays open and nothing
            // loads.
            if (path != null)
            {
                CloseWelcomeWindow.Execute();
                openProject.Invoke(path);
            }
        }

        private void OpenProjectByPathExecute(Func<bool> saveProjectIfChangedDialog, Action<string> openProject, string path)
        {
            // The path comes from the command parameter rather than from a dialog. A false result
            // from the save check aborts both the close and the open.
            if (saveProjectIfChangedDialog.Invoke())
            {
                CloseWelcomeWindow.Execute();
                openProject.Invoke(path);
            }
        }

        private void OpenUpdateWindowExecute(Action openUpdateWindow)
        {
            CloseWelcomeWindow.Execute();
            openUpdateWindow.Invoke();
        }

        private void ActivateTrialExecute(Action activateTrial, Action openLicenseWindow)
        {
           // Activation runs first, then the window closes, and then the license window opens.
           activateTrial.Invoke();
           CloseWelcomeWindow.Execute();
           openLicenseWindow.Invoke();
        }
    }
}
