/*
 * Base class for Excel report generators. Each subclass builds its workbook in
 * DoGenerateExcelFile, and GenerateExcelFile wraps that step so that callers get a FileInfo only
 * for a file that exists on disk. GetNewTemporaryExcelFilePath gives subclasses a fresh .xlsx path
 * in the temp folder, and NotifyGenerateAndAssignDataSource is a hook that does nothing unless it
 * is overridden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.BuiltInExcelReportsLibrary.ExcelReports.Base
{
    public abstract class ExcelReportBase
    {
        protected abstract FileInfo DoGenerateExcelFile(DBObjectBase item, Project project, User user, Cancelable cancelable);

        public FileInfo GenerateExcelFile(DBObjectBase item, Project project, User user, Cancelable cancelable)
        {
            var result = DoGenerateExcelFile(item, project, user, cancelable);
            // File.Exists checks the disk at this moment, so a subclass that returns a path it
            // never wrote makes the result null.
            if (result != null &&
                File.Exists(result.FullName))
                return result;
            return null;
        }

        public virtual void NotifyGenerateAndAssignDataSource(DBObjectBase item, Project project, User user, IDictionary<string, string> parameters)
        {
        }

        protected FileInfo GetNewTemporaryExcelFilePath()
        {
            // The name combines the current time with a unique suffix, so each call gets its own
            // path; any existing file at that path is deleted before the new one is written.
            var fileInfo = new FileInfo(ZspPathHelper.Combine(Path.GetTempPath(), CurrentDateAsFileName + "_" + Guid.NewGuid().ToString("N") + ".xlsx"));
            ZspSafeFileOperations.SafeDeleteFile(fileInfo.FullName);
            return fileInfo;
        }

        private static string CurrentDateAsFileName
        {
            // Dashes and underscores separate the parts because colons are not allowed in Windows
            // file names.
            get { return string.Format("{0:yyyy}-{0:MM}-{0:dd}_{0:HH}-{0:mm}-{0:ss}", DateTime.Now); }
        }
    }
}
