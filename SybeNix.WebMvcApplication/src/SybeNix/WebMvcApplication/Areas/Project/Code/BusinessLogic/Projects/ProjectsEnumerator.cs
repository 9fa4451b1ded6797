/*
 * Builds the list of projects shown in the login drop-down by walking each configured search
 * folder recursively. Each configured path is trimmed and macro-expanded, then checked. If the
 * folder exists and is a valid project folder that is not on the ignore list, a project is loaded
 * from it and added. The allowed child folders are then searched the same way, so nested project
 * folders are found as well. The search folders and the process user's identity are logged, since
 * folder access can depend on that user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	public sealed class ProjectsEnumerator
	{
		public Project[] GetAllAvailableProjectsForLoginDropDownList(RuntimeAppBaseHost host)
		{
			string[] projectSearchFolderPaths = ServerProjectInfoCentral.ProjectSearchFolderPaths;

			// Write the directories we will search through:
			LogCentral.Current.Info($"Looking for available projects in {projectSearchFolderPaths.Length} folders:");

			projectSearchFolderPaths.ForEach(psfp =>
			{
				LogCentral.Current.Info("    '" + psfp + "'");
			});
			LogCentral.Current.Info("---");

			// Write the user name of the logged in user (which might or might not have access to certain directories):
			LogCentral.Current.Info("Current process user: '" + Environment.UserName + "'.");
			LogCentral.Current.Info("Current process user domain: '" + Environment.UserDomainName + "'.");
			LogCentral.Current.Info($"Current process user is interactive: '{Environment.UserInteractive}'.");

			// One list is shared by the whole recursion and filled in search order. No
			// de-duplication happens, so overlapping search folders add the same folder once per
			// visit.
			List<Project> projects = new List<Project>();
			foreach (string psfp in projectSearchFolderPaths)
			{
				// The path is trimmed before macro expansion, so stray whitespace in the
				// configured value does not become part of the path.
				string projectSearchFolderPath = LogCentral.ExpandFilePathMacros(psfp.Trim());
				doCheckAddProject(host, new DirectoryInfo(projectSearchFolderPath), projects);
			}

			return projects.ToArray();
		}

		private void doCheckAddProject(RuntimeAppBaseHost host, DirectoryInfo folderPath, ICollection<Project> projects)
		{
			LogCentral.Current.Info($"About to check folder path '{folderPath}' for Project(s).");

			// A folder that does not exist is logged and skipped, and none of its children are
			// searched.
			if (folderPath.SafeExists())
			{
				LogCentral.Current.Info($"YES, folder path '{folderPath}' does exist.");
				if (new ProjectHelper().IsValidFolderPath(folderPath))
				{
					LogCentral.Current.Info($"Folder path '{folderPath}' IS a valid GARRAVIO folder.");
					// the forbidden project names is a configurable setting in the config file:
					if (folderPath.Name.WantIgnoreProject() == true)
					{
						LogCentral.Current.Info(
							$"Folder path '{folderPath}' is NO valid project GARRAVIO folder " +
							"(because of forbidden project names in the configuration file settings 'forbiddenProjectNames')" +
							". Ignoring this and all children folders.");
						// Returning here also skips the child loop, so the ignored folder's whole
						// subtree is left out.
						return;
					}

					LogCentral.Current.Info($"Folder path '{folderPath}' does NOT wanted to be ignored as a GARRAVIO folder.");
					Project p = new Project(new ProjectCreationInformation
					                        {
					                        	Context = ProjectContext.Create(host)
					                        });
					// The handler is attached before Load, so any open check raised while the
					// project loads reports success.
					p.CheckOpen.Add(delegate(object _, ProjectCheckOpenEventArgs e)
					                {
					                	e.Success = true;
					                });
					p.Load(folderPath, ProjectLoadMode.EmptyIfNonExisting);
					LogCentral.Current.Info($"Adding project for folder path '{folderPath}' to resulting list now.");
					projects.Add(p);
				}
				else
				{
					LogCentral.Current.Info($"Folder path '{folderPath}' is NOT a valid GARRAVIO folder.");
				}

				LogCentral.Current.Info($"About to iterate children of folder path '{folderPath}' for projects.");

				// Children are searched whether or not this folder was itself a valid project
				// folder.
				foreach (DirectoryInfo di in folderPath.GetDirectories())
				{
					LogCentral.Current.Info($"Processing child folder path '{di}' of folder path '{folderPath}'.");
					// A child that is not allowed is only logged and is not descended into, so its
					// subtree is never searched.
					if (ServerProjectInfoCentral.IsAllowedProjectFolderPath(di) == true)
					{
						LogCentral.Current.Info(
							$"Child folder path '{di}' of folder path '{folderPath}' IS a valid project GARRAVIO folder. Recursing now.");
						// Recurse child project folders:
						doCheckAddProject(host, di, projects);
					}
					else
					{
						LogCentral.Current.Info(
							$"Child folder path '{di}' of folder path '{folderPath}' is NO valid project GARRAVIO folder " +
							"(because of forbidden project names in the configuration file settings 'forbiddenProjectNames').");
					}
				}

				LogCentral.Current.Info($"Finished iterating children of folder path '{folderPath}' for projects.");
			}
			else
			{
				LogCentral.Current.Info($"NO, folder path '{folderPath}' does NOT exist.");
			}
		}
	}
}
