/*
 * Discovers plug-ins by loading each DLL in the host's plug-in folder and creating an instance of
 * every concrete type that implements the plug-in assembly interface. Each instance gets the host
 * and is initialized, and active ones also have their module types created and initialized. When
 * plug-ins are enabled, the results are cached as arrays after a single scan. The two public
 * properties start loading lazily under the shared lock. The constructor calls Initialize, which
 * hooks AssemblyResolve once; that handler first matches already loaded assemblies by full name,
 * then probes this assembly's folder and its PlugIns subfolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.AppHost;
using Lock = System.Threading.Lock;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.PlugIns
{
	public class PlugInManager
	{
		private readonly RuntimeAppBaseHost _host;

		private IPlugInAssembly[] _allPlugInAssemblies;
		private IPlugInModule[] _allPlugInModules;
		/// <summary>
		/// Read once from the static flag on first use and cached, so later changes to
		/// WantDisablePlugIns are not seen by this instance.
		/// </summary>
		private bool? _arePlugInsEnabled;
		private bool _isInitialized;
		/// <summary>
		/// The lock can be re-entered by the same thread, so a load inside resolution that raises
		/// AssemblyResolve again would recurse; this flag makes the nested call return null
		/// instead.
		/// </summary>
		private bool _isInsideAssemblyResolve;
		/// <summary>
		/// Stays null until a scan completes; it is the "already loaded" marker checked before and
		/// after taking the lock.
		/// </summary>
		private volatile List<Assembly> _loadedPlugIns;

		private readonly Lock _thisLock = new Lock();

		public PlugInManager(RuntimeAppBaseHost host)
		{
			_host = host;
			Initialize();
		}

		public IEnumerable<IPlugInAssembly> AllPlugInAssemblies
		{
			get
			{
				using (_thisLock.EnterScope())
				{
					if (_allPlugInAssemblies == null)
					{
						CheckLoadPlugIns();
					}

					return _allPlugInAssemblies;
				}
			}
		}

		public IEnumerable<IPlugInModule> AllPlugInModules
		{
			get
			{
				using (_thisLock.EnterScope())
				{
					if (_allPlugInModules == null)
					{
						CheckLoadPlugIns();
					}

					return _allPlugInModules;
				}
			}
		}

		private bool ArePlugInsEnabled
		{
			get
			{
				if (!_arePlugInsEnabled.HasValue)
				{
					_arePlugInsEnabled = !RuntimeAppBaseHost.WantDisablePlugIns;
				}
				return _arePlugInsEnabled.Value;
			}
		}

		public void Initialize()
		{
			using (_thisLock.EnterScope())
			{
				if (!_isInitialized)
				{
					_isInitialized = true;
					AppDomain.CurrentDomain.AssemblyResolve += currentDomainAssemblyResolve;

					CheckLoadPlugIns();
				}
			}
		}

		/// <summary>
		/// Creates each non-abstract type implementing T through its parameterless constructor and
		/// keeps at most one instance per runtime type. A duplicate is still constructed before it
		/// is discarded. If GetTypes fails with a type load error, nothing from that assembly is
		/// added, and the failure is only logged.
		/// </summary>
		private static void doGetAllTypes<T>(ICollection<T> list, Assembly a)
		{
			if (a == null)
			{
				return;
			}
			
			try
			{
				Type[] allAssemblyTypes = a.GetTypes();
				foreach (Type t in allAssemblyTypes)
				{
					// Check if they implement the requested interface
					bool typeIsValid = t.GetInterfaces().Any(interfaceType => interfaceType == typeof(T)) && !t.IsAbstract;

					if (typeIsValid)
					{
						var tmp = (T)Activator.CreateInstance(t);
						if (!list.Any(c => c.GetType() == tmp.GetType()))
							list.Add(tmp);
					}
				}
			}
			catch (ReflectionTypeLoadException ex)
			{
				Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo("Ignoring type load exception for assembly '" + a.GetName().Name + "'. This usually occurs inside a web application for plug-ins that are only intended for the main Windows application.", ex);
			}
		}

		private void CheckLoadPlugIns()
		{
			if (ArePlugInsEnabled)
			{
				if (_loadedPlugIns == null)
				{
					using (_thisLock.EnterScope())
					{
						if (_loadedPlugIns == null)
						{
							List<IPlugInAssembly> allPlugInAssemblies = new List<IPlugInAssembly>();
							List<IPlugInModule> allPlugInModules = new List<IPlugInModule>();
							List<Assembly> loadedPlugIns = new List<Assembly>();

							// Try to load all assembly files in the plug-ins folder:
							DirectoryInfo appPlugInDir = _host.ApplicationPlugInsFolder;

							// A missing or absent folder is not an error: the scan still completes
							// and publishes empty arrays.
							if ((appPlugInDir != null) && appPlugInDir.Exists)
							{
								// NOTE: For the consideration of deployment (especially on websites)
								// we actually want to force .DLL extension only:
								foreach (FileInfo filePath in appPlugInDir.GetFiles("*.dll"))
								{
									try
									{
										Assembly plugInAssembly = tryLoadPlugInFile(filePath, allPlugInAssemblies, allPlugInModules);
										if (plugInAssembly != null)
										{
											loadedPlugIns.Add(plugInAssembly);
										}
									}
									catch (NotSupportedException ex)
									{
										// Log exception
										LogCentral.Current.LogWarn($"Ignoring plug-in assembly loading failure for assembly '{filePath}'.", ex);
									}
									catch (BadImageFormatException ex)
									{
										// Log exception (mostly ignore it)
										if (ex.Message.IndexOf("0x80131018)", StringComparison.InvariantCultureIgnoreCase) >= 0)
										{
											// Only bad-image failures whose message contains this
											// code are skipped. Any other failure rethrows and
											// aborts the whole scan before the fields are
											// assigned, so the next access scans again from the
											// start.
											LogCentral.Current.LogWarn($"Ignoring plug-in assembly loading failure for assembly '{filePath}'.", ex);
										}
										else
										{
											throw;
										}
									}
								}
							}

							// The results are published only after every file was tried, so
							// readers never see a partial list.
							_loadedPlugIns = loadedPlugIns;
							_allPlugInAssemblies = allPlugInAssemblies.ToArray();
							_allPlugInModules = allPlugInModules.ToArray();
						}
					} // lock
				} // do once
			}
			else // Plug-Ins are disabled, nothing to do
			{
				using (_thisLock.EnterScope())
				{
					// With plug-ins disabled, each call resets both arrays to empty, and
					// _loadedPlugIns stays null.
					_allPlugInAssemblies = [];
					_allPlugInModules = [];
				}
			}
		}

		private Assembly tryLoadPlugInFile(FileInfo filePath, ICollection<IPlugInAssembly> plugInAssemblies, ICollection<IPlugInModule> plugInModules)
		{
			if (ArePlugInsEnabled)
			{
				if (wantIgnoreLoading(filePath))
				{
					return null;
				}

				// Try to load assembly:
				Assembly a = Assembly.LoadFile(filePath.FullName);

				// Check which plug-ins are in this assembly:
				List<IPlugInAssembly> allPlugInAssemblies = new List<IPlugInAssembly>();

				doGetAllTypes(allPlugInAssemblies, a);

				// The assembly counts as loaded whenever it defines at least one plug-in assembly
				// type, even if every one of them turns out inactive.
				if (allPlugInAssemblies.Count > 0)
				{
					foreach (IPlugInAssembly plugInAssembly in allPlugInAssemblies)
					{
						// If the host does not implement IPlugInHost, the cast gives null.
						plugInAssembly.Host = _host as IPlugInHost;
						plugInAssembly.Initialize();

						if (plugInAssembly.IsActive)
						{
							Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo("PlugIn assembly '" + plugInAssembly.Name + "' successfully initialized.");

							// Modules are looked for only in assemblies that report active after
							// Initialize, and they are added before the assembly itself is
							// recorded.
							initializePlugInAssemblyModules(plugInAssembly, plugInModules);

							plugInAssemblies.Add(plugInAssembly);
						}
						else
						{
							Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo("NOT loading plug-in assembly '" + plugInAssembly.Name + "', because it is inactive.");
						}
					}

					return a;
				}
			}

			return null;
		}

		private bool wantIgnoreLoading(FileSystemInfo filePath)
		{
			if (filePath == null)
				return true;

			IEnumerable<string> ignoredFiles = [
					"Microsoft.WITDataStore.dll",
				];

			// Matching uses only the file name, not the path.
			var res = ignoredFiles.Any(i => i.EqualsNoCase(filePath.Name));

			return res;
		}

		private void initializePlugInAssemblyModules(IPlugInAssembly plugInAssembly, ICollection<IPlugInModule> plugInModules)
		{
			List<IPlugInModule> allCurrentPlugInModules = new List<IPlugInModule>();

			doGetAllTypes(allCurrentPlugInModules, plugInAssembly.Assembly);

			foreach (IPlugInModule plugInModule in allCurrentPlugInModules)
			{
				plugInModule.Host = _host as IPlugInHost;
				plugInModule.Initialize();

				if (plugInAssembly.IsActive)
				{
					Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo("PlugIn module '" + plugInModule.Name + "' successfully initialized.");

					plugInModules.Add(plugInModule);
				}
				else
				{
					Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogInfo("NOT loading plug-in module '" + plugInAssembly.Name + "', because it is inactive.");
				}
			}
		}

		private Assembly currentDomainAssemblyResolve(object sender, ResolveEventArgs args)
		{
			using (_thisLock.EnterScope())
			{
				if (_isInsideAssemblyResolve)
					return null;

				_isInsideAssemblyResolve = true;
				try
				{
					// Requires an exact full-name match, so a request for a different version or
					// public key token falls through to probing by file name.
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (a.GetName().FullName == args.Name)
						{
							return a;
						}
					}

					Assembly a2 = tryResolveAssembly(args.Name);

					return a2;
				}
				finally
				{
					_isInsideAssemblyResolve = false;
				}
			} // lock
		}

		private Assembly tryResolveAssembly(string fullName)
		{
			string assemblyName = fullName.Split(',')[0].Trim() + ".dll";

			// Resolving not yet found assemblies (only works, if the assembly is really in the right place):
			var entryAssembly = new FileInfo(GetType().Assembly.Location);
			// The base directory is where this manager's own assembly is located, which may differ
			// from the process's entry assembly.
			var baseDir = entryAssembly.Directory;
			if (baseDir == null)
				return null;

			var f1 = new FileInfo(ZspPathHelper.Combine(baseDir.FullName, assemblyName));
			var f2 = new FileInfo(ZspPathHelper.Combine(baseDir.FullName, "PlugIns", assemblyName));
			
			// A copy in the base directory is preferred over one in the PlugIns subfolder.
			if (f1.Exists)
			{
				return Assembly.LoadFrom(f1.FullName);
			}

			if (f2.Exists)
			{
				return Assembly.LoadFrom(f2.FullName);
			}

			return null;
		}
	}
}
