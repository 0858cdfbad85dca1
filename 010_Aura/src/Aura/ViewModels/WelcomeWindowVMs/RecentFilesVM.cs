/*
 * Builds the welcome window's recent-projects list. It reads the stored recent entries, sorts them
 * newest first and sorts them into Today, Yesterday, This week, This month and Older by their
 * date. For each group it then drops entries whose file is gone, loads the project info for the
 * rest and wraps them in a RecentGroupVM. While the list is built, entries whose files no longer
 * exist are also deleted from the store.
 */
using Aura.CORE;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.StoreManager;
using GUILib.Localization;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class RecentFilesVM
    {
        /// <summary>
        /// Kept after construction so that GetProjectInfo can load project info and remove stale
        /// entries.
        /// </summary>
        StoreManager _storeManager;
        public RecentGroupVM Today { get; private set; }
        public RecentGroupVM Yesterday { get; private set; }
        public RecentGroupVM ThisWeek { get; private set; }
        public RecentGroupVM ThisMonth { get; private set; }
        public RecentGroupVM Older { get; private set; }

        public RecentFilesVM(StoreManager storeManager, WelcomeWindowCommands wwCommands)
        {
            _storeManager = storeManager;

            // Sorting here keeps each group in newest-first order, because the bucketing loop
            // preserves the order of its input.
            List<RecentProject> recentProjects = storeManager.GetRecentlyProjects()
                                                             ?.OrderByDescending(a => a.Date)
                                                             .ToList();

            ConvertProjectsToVM(recentProjects, wwCommands);
        }

        /// <summary>
        /// Has a side effect: every entry whose path no longer exists is removed from the store as
        /// well as from the result.
        /// </summary>
        List<(RecentProject, ProjectInfo)> GetProjectInfo(List<RecentProject> projects)
        {
            var projectsInfo = new List<(RecentProject, ProjectInfo)>();

            foreach (var project in projects)
            {
                if (!File.Exists(project.Path))
                {
                    _storeManager.RemoveRecentlyProject(project);
                    continue;
                }

                var projectInfo = _storeManager.GetProjectInfo(project.Path);

                projectsInfo.Add((project, projectInfo));
            }

            return projectsInfo;
        }

        /// <summary>
        /// Each project lands in the first bucket whose lower bound it passes, so the checks must
        /// stay in this order from newest to oldest.
        /// </summary>
        void ConvertProjectsToVM(List<RecentProject> projects, WelcomeWindowCommands wwCommands)
        {
            List<RecentProject> todayProjects = new List<RecentProject>();
            List<RecentProject> yesterdayProjects = new List<RecentProject>();
            List<RecentProject> thisWeekProjects = new List<RecentProject>();
            List<RecentProject> thisMonthProjects = new List<RecentProject>();
            List<RecentProject> olderProjects = new List<RecentProject>();



            foreach (var project in projects)
            {
                // The comparison is strict, so an entry stamped exactly at today's midnight falls
                // into Yesterday.
                if (project.Date > DateTime.Today)
                {
                    todayProjects.Add(project);
                }
                else if (project.Date > DateTime.Today.AddDays(-1))
                {
                    yesterdayProjects.Add(project);
                }
                else if (project.Date > DateTime.Today.AddDays(-(int)DateTime.Now.DayOfWeek))
                {
                    thisWeekProjects.Add(project);
                }
                else if (project.Date > DateTime.Today.AddDays(-(DateTime.Now.Day - 1)))
                {
                    thisMonthProjects.Add(project);
                }
                else
                {
                    olderProjects.Add(project);
                }
            }
            // A group property is assigned only when at least one of its projects still exists on
            // disk, so empty groups stay null.
            List<(RecentProject, ProjectInfo)> projectInfo;
            projectInfo = GetProjectInfo(todayProjects);
            if (projectInfo.Count > 0)
            {
                Today = new RecentGroupVM(LocalizationProvider.Instance.GetString("WelcomeWindow", nameof(Today)),
                                                          projectInfo,
                                                          wwCommands);
            }

            projectInfo = GetProjectInfo(yesterdayProjects);
            if (projectInfo.Count > 0)
            {
                Yesterday = new RecentGroupVM(LocalizationProvider.Instance.GetString("WelcomeWindow", nameof(Yesterday)),
                                                               projectInfo,
                                                               wwCommands);
            }

            projectInfo = GetProjectInfo(thisWeekProjects);
            if (projectInfo.Count > 0)
            {
                ThisWeek = new RecentGroupVM(LocalizationProvider.Instance.GetString("WelcomeWindow", nameof(ThisWeek)),
                                                              projectInfo,
                                                              wwCommands);
            }

            projectInfo = GetProjectInfo(thisMonthProjects);
            if (projectInfo.Count > 0)
            {
                ThisMonth = new RecentGroupVM(LocalizationProvider.Instance.GetString("WelcomeWindow", nameof(ThisMonth)),
                                                               projectInfo,
                                                               wwCommands);
            }

            projectInfo = GetProjectInfo(olderProjects);
            if (projectInfo.Count > 0)
            {
                Older = new RecentGroupVM(LocalizationProvider.Instance.GetString("WelcomeWindow", nameof(Older)),
                                                           projectInfo,
                                                           wwCommands);
            }
        }
    }
}
