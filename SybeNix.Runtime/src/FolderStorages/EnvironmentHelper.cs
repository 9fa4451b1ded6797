/*
 * Reports whether the app runs as local Kestrel: true when either the app setting or the persisted
 * value named isLocalKestrel converts to true.
 */
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.FolderStorages;

public static class EnvironmentHelper
{
		public static bool IsLocalKestrel {

            get {

                return (FlexibleConfigurationManager.AppSettings["isLocalKestrel"]).ToBoolean() || (PersistanceHelper.RestoreValue("isLocalKestrel")).ToBoolean();

            }

        }

    }
