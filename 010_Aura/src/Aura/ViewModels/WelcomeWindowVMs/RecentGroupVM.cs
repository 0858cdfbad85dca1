/*
 * Groups recent projects under one localized heading, such as Today. Each recent project and its
 * loaded info become a RecentFileVM that shares the same welcome window commands.
 */
using Aura.CORE;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class RecentGroupVM
    {
        public string Name { get; private set; }
        public ObservableCollection<RecentFileVM> RecentlyProjects { get; private set; }

        public RecentGroupVM(string name, List<(RecentProject, ProjectInfo)> recentlyProjects, WelcomeWindowCommands wwCommands)
        {
            Name = name;
            // The item views are built once in input order, which keeps the newest-first order
            // prepared by RecentFilesVM.
            RecentlyProjects = new ObservableCollection<RecentFileVM>(recentlyProjects.Select(a => new RecentFileVM(a.Item1, a.Item2, wwCommands)));
        }
    }
}
