/*
 * Stores web report designer layouts as .repx files in two roots: the project's local resources
 * folder, which the designer can write, and the host's shared resources folder, which it can only
 * read. Each report is addressed by a token made of a root prefix and the Base64Url form of its
 * relative path, and ResolvePath turns a token back into a file confined to that root. Every
 * overwrite of a project report first copies the current file into a per-token history folder
 * through CreateVersion, then replaces it through WriteBytesAtomically. Static members list and
 * build runnable reports for a single object or for root categories: they check the permissions
 * stored in each file's metadata, fill parameters, optionally precalculate results, and bind a
 * data set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.ClientControls;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports
{
    /// <summary>
    /// Designer storage bound to one context. Instance members fetch the session's project on each
    /// call, and nothing is cached, so every listing rescans the disk.
    /// </summary>
    public sealed class ProjectReportDesignerStorage : ReportStorageWebExtension
    {
        /// <summary>
        /// Source of the current session; instance methods call GetRequiredSession before touching
        /// files, so they fail when no session is available.
        /// </summary>
        private ProjectReportDesignerContext context;
        /// <summary>
        /// A token with this prefix resolves under the project's local resources folder and is the
        /// only kind the designer may open or save.
        /// </summary>
        private const string ProjectPrefix = "project-";
        /// <summary>
        /// A token with this prefix resolves under the host's shared resources folder; such reports
        /// can be listed, read, run or copied into the project, but not saved.
        /// </summary>
        private const string GlobalPrefix = "global-";
        private const string Extension = ".repx";
        /// <summary>
        /// Upper bound for ImportReport: 10 * 1024 * 1024 = 10485760 bytes.
        /// </summary>
        private const int MaximumImportBytes = 10 * 1024 * 1024;
        /// <summary>
        /// Always offered by GetCategories, even when no report folder for them exists yet.
        /// </summary>
        private static readonly string[] StandardCategories = ["Project", "TestUnitRoot", "TestUnit", "TestCase", "TestCaseVariant", "TestPlanRoot", "TestPlan", "TestContainer", "TestRun", "TestTemplate", "TestEnvironment", "PlannedTestUnit", "PlannedTestCase", "PlannedTestCaseVariant", "ReqRoot", "ReqFolder", "ReqDocument", "ReqChapter", "Workbook"];
        /// <summary>
        /// Categories that run against one scope object; IsMatchingObjectRuntimeContext also
        /// requires the object's type to fit the category.
        /// </summary>
        private static readonly HashSet<string> ObjectRuntimeCategories = new(StringComparer.OrdinalIgnoreCase)
        {
            "TestContainer", "TestPlan", "TestTemplate", "TestEnvironment", "TestRun",
            "PlannedTestUnit", "PlannedTestCase", "PlannedTestCaseVariant", "TestUnit", "TestCase",
            "TestCaseVariant", "ReqFolder", "ReqDocument", "ReqChapter"
        };
        /// <summary>
        /// Categories that run without a scope object, through GetRunnableRootItems and
        /// CreateRunnableRootReport.
        /// </summary>
        private static readonly HashSet<string> RootRuntimeCategories = new(StringComparer.OrdinalIgnoreCase)
        {
            "Project", "TestUnitRoot", "TestPlanRoot", "ReqRoot", "Workbook"
        };
        /// <summary>
        /// After a new version is stored, files beyond the newest 40 in that report's history
        /// folder are deleted.
        /// </summary>
        private const int MaximumVersionsPerReport = 40;
        /// <summary>
        /// Static, so it is shared by all instances in the process and serializes CreateVersion's
        /// compare, copy and prune steps across requests.
        /// </summary>
        private static readonly Lock VersionLock = new();

        /// <summary>
        /// Reason tags that become the third dash-separated part of a version id and are read back
        /// by CreateVersionModel; they must contain no '-', or the split there would cut them
        /// short.
        /// </summary>
        private static class ProjectReportDesignerVersionReason
        {
            public const string Layout = "layout";
            public const string Definition = "definition";
            public const string Restore = "restore";
        }

        public ProjectReportDesignerStorage(ProjectReportDesignerContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Lists project reports first and then shared ones, sorted by category and then display
        /// name, ignoring case in the current culture. The same relative path in both roots yields
        /// two items, because the tokens differ by prefix.
        /// </summary>
        public IReadOnlyList<ProjectReportDesignerItem> GetItems()
        {
            var session = this.context.GetRequiredSession();
            IEnumerable<ProjectReportDesignerItem> projectReports = Enumerate(session.Project.LocalResourcesFolderPath, true);
            IEnumerable<ProjectReportDesignerItem> globalReports = Enumerate(session.Project.Context.Host.ResourcesFolder, false);
            return projectReports.Concat(globalReports).OrderBy(x => x.Category, StringComparer.CurrentCultureIgnoreCase).ThenBy(x => x.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToArray();
        }

        /// <summary>
        /// Standard names come first, so Distinct keeps their spelling: a folder named "testplan"
        /// shows up once, as "TestPlan". Blank categories, such as the empty one of files lying
        /// directly in a root, are dropped by IsSafeCategory.
        /// </summary>
        public IReadOnlyList<string> GetCategories()
        {
            return StandardCategories.Concat(this.GetItems().Select(x => x.Category)).Where(IsSafeCategory).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase).ToArray();
        }

        /// <summary>
        /// Matches the token exactly against the current listing, so it also confirms the token
        /// names an existing report under either root.
        /// </summary>
        public ProjectReportDesignerItem GetRequiredItem(string token)
        {
            return this.GetItems().FirstOrDefault(x => string.Equals(x.Token, token, StringComparison.Ordinal))
                ?? throw new FaultException("Der Bericht wurde nicht gefunden.");
        }

        /// <summary>
        /// Returns the whole file, layout plus metadata comment, for project and shared tokens
        /// alike; ResolvePath throws UnauthorizedAccessException for a path that escapes its root.
        /// </summary>
        public byte[] GetRawData(string token)
        {
            var session = this.context.GetRequiredSession();
            FileInfo path = ResolvePath(session.Project, token, out _);
            if (path == null || !path.Exists)
                throw new FaultException("Der Bericht wurde nicht gefunden.");
            return System.IO.File.ReadAllBytes(path.FullName);
        }

        /// <summary>
        /// Creates an empty report in the project root and returns its token. Example: category
        /// "TestPlan" and name "Summary" give "testplan/report-Summary.repx" and the token
        /// "project-" plus the Base64Url of that path. An existing file with that name is an error
        /// here, whereas ImportReport picks a free name instead.
        /// </summary>
        public string CreateReport(string category, string requestedName)
        {
            var session = this.context.GetRequiredSession();
            string safeCategory = NormalizeCategory(category);
            string safeName = NormalizeFileName(requestedName);
            var folder = new DirectoryInfo(Path.Combine(session.Project.LocalResourcesFolderPath.FullName, safeCategory));
            folder.Create();
            var file = new FileInfo(Path.Combine(folder.FullName, safeName));
            if (file.Exists)
                throw new InvalidOperationException("Ein Bericht mit diesem Namen ist bereits vorhanden.");

            // The display name is the file stem including the "report-" prefix; the listing strips
            // that prefix again in Enumerate.
            using var report = new DevExpress.XtraReports.UI.XtraReport { DisplayName = Path.GetFileNameWithoutExtension(safeName) };
            WriteReport(file, report, ProjectReportDesignerDefinition.CreateDefaultMetadataComment(session.Project));
            return CreateToken(true, Path.GetRelativePath(session.Project.LocalResourcesFolderPath.FullName, file.FullName));
        }

        /// <summary>
        /// Loads the uploaded bytes as a runtime report and stores them under a free name in the
        /// project root. When GetRuntimeScriptMigrationName returns a name, the layout is written
        /// from the loaded report; otherwise the original layout bytes are kept unchanged. In both
        /// cases the metadata comment is rebuilt, and a migration name already present in the
        /// metadata is kept over the one just found.
        /// </summary>
        public string ImportReport(string category, string requestedName, byte[] content)
        {
            var session = this.context.GetRequiredSession();
            if (content.Length is <= 0 or > MaximumImportBytes)
                throw new InvalidDataException("Die Reportdatei ist leer oder zu groß.");

            using DevExpress.XtraReports.UI.XtraReport report = ProjectReportDesignerDefinition.CreateRuntimeReport(content);
            // Read from the raw upload, before any rewriting, so the decision below reflects the
            // file as it was uploaded.
            string runtimeScriptMigration = ProjectReportDesignerDefinition.GetRuntimeScriptMigrationName(content);
            ProjectReportDesignerMetadata metadata = ProjectReportDesignerDefinition.GetMetadata(content, session.Project);
            metadata.RuntimeScriptMigration ??= runtimeScriptMigration;
            var metadataComment = ProjectReportDesignerDefinition.UpdateMetadataComment(content, session.Project, metadata);
            var migratedContent = ProjectReportDesignerDefinition.Combine(
                runtimeScriptMigration is null
                    ? ProjectReportDesignerDefinition.GetLayoutBytes(content)
                    : SerializeReportLayout(report),
                metadataComment);

            var safeCategory = NormalizeCategory(category);
            var safeName = NormalizeFileName(requestedName);
            var folder = new DirectoryInfo(Path.Combine(session.Project.LocalResourcesFolderPath.FullName, safeCategory));
            folder.Create();
            // Loops until a write succeeds. A move that fails because another writer took the name
            // meanwhile leads to a retry with the next free name; any other IOException leaves the
            // filter false and propagates.
            FileInfo file;
            while (true)
            {
                file = CreateAvailableFile(folder, safeName);
                try
                {
                    WriteBytesAtomically(file, migratedContent, overwrite: false);
                    break;
                }
                catch (IOException) when (System.IO.File.Exists(file.FullName))
                {
                }
            }
            return CreateToken(true, Path.GetRelativePath(session.Project.LocalResourcesFolderPath.FullName, file.FullName));
        }

        /// <summary>
        /// Reports true only for a decodable project token while a session exists; every failure
        /// becomes false instead of an exception.
        /// </summary>
        public override bool CanSetData(string url)
        {
            try
            {
                this.context.GetRequiredSession();
                _ = DecodeToken(url, out var isProjectReport);
                return isProjectReport;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Valid only for project tokens whose decoded path passes IsSafeRelativePath; a malformed
        /// token yields false.
        /// </summary>
        public override bool IsValidUrl(string url)
        {
            try
            {
                var relative = DecodeToken(url, out var isProjectReport);
                return isProjectReport && IsSafeRelativePath(relative);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the designer only the layout part; the metadata comment stays on disk and is
        /// merged back in SetData and SaveMetadata.
        /// </summary>
        public override byte[] GetData(string url)
        {
            _ = DecodeToken(url, out var isProjectReport);
            if (!isProjectReport)
                throw new UnauthorizedAccessException();
            return ProjectReportDesignerDefinition.GetLayoutBytes(this.GetRawData(url));
        }

        /// <summary>
        /// Only project reports, labelled "Category / DisplayName", for example "testplan /
        /// Summary"; tokens come from distinct paths in one root, so the keys cannot collide.
        /// </summary>
        public override Dictionary<string, string> GetUrls()
        {
            return this.GetItems().Where(x => x.IsProjectReport).ToDictionary(x => x.Token, x => x.Category + " / " + x.DisplayName, StringComparer.Ordinal);
        }

        /// <summary>
        /// Saves a designer layout while keeping the file's existing metadata, or default metadata
        /// for a new file. The version copy must be taken before WriteReport, because CreateVersion
        /// copies whatever is on disk at that moment.
        /// </summary>
        public override void SetData(DevExpress.XtraReports.UI.XtraReport report, string url)
        {
            var session = this.context.GetRequiredSession();
            FileInfo path = ResolvePath(session.Project, url, out var isProjectReport);
            if (!isProjectReport)
                throw new UnauthorizedAccessException();
            // A missing file is allowed here; WriteReport creates its directory and the file.
            byte[] existingData = path.Exists ? System.IO.File.ReadAllBytes(path.FullName) : null;
            var metadata = existingData is not null
                ? CreatePersistedMetadataComment(existingData, session.Project)
                : ProjectReportDesignerDefinition.CreateDefaultMetadataComment(session.Project);
            // Removed before serialization, so the stored layout does not include this transient
            // data source.
            ProjectReportDesignerDataSetSerializer.RemoveTransientDataSource(report);
            this.CreateVersion(session.Project, url, path, ProjectReportDesignerVersionReason.Layout);
            WriteReport(path, report, metadata);
        }

        /// <summary>
        /// Uses the designer's default URL as the requested name in the "ReportDesigner" category,
        /// which NormalizeCategory turns into the folder "reportdesigner". Because CreateReport has
        /// already written an empty report, SetData also stores that empty report as the first
        /// version.
        /// </summary>
        public override string SetNewData(DevExpress.XtraReports.UI.XtraReport report, string defaultUrl)
        {
            var token = this.CreateReport("ReportDesigner", defaultUrl);
            this.SetData(report, token);
            return token;
        }

        /// <summary>
        /// Lazy, recursive scan that skips reparse points and inaccessible entries; a missing root
        /// yields nothing. Example: "testplan/sub/report-A.repx" gives category "testplan/sub" and
        /// display name "A". A file directly in the root gets the empty category, because
        /// GetDirectoryName returns an empty string there, not null.
        /// </summary>
        private static IEnumerable<ProjectReportDesignerItem> Enumerate(DirectoryInfo root, bool isProjectReport)
        {
            if (!root.Exists)
                yield break;
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
            foreach (FileInfo file in root.EnumerateFiles("*" + Extension, options))
            {
                var relative = Path.GetRelativePath(root.FullName, file.FullName);
                var category = Path.GetDirectoryName(relative)?.Replace(Path.DirectorySeparatorChar, '/') ?? "ReportDesigner";
                var stem = Path.GetFileNameWithoutExtension(file.Name);
                yield return new ProjectReportDesignerItem(
                    CreateToken(isProjectReport, relative),
                    stem.StartsWith("report-", StringComparison.OrdinalIgnoreCase) ? stem["report-".Length..] : stem,
                    category,
                    isProjectReport);
            }
        }

        /// <summary>
        /// Decodes the token, rejects paths that are not .repx, are rooted or contain a ".."
        /// segment, then rejects any normalized full path that does not start with the chosen root
        /// plus a separator. It does not check that the file exists; callers do.
        /// </summary>
        private static FileInfo ResolvePath(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string token, out bool isProjectReport)
        {
            string relative = DecodeToken(token, out isProjectReport);
            if (!IsSafeRelativePath(relative))
                throw new UnauthorizedAccessException();
            var root = isProjectReport ? project.LocalResourcesFolderPath : project.Context.Host.ResourcesFolder;
            var full = Path.GetFullPath(Path.Combine(root.FullName, relative));
            var rootFull = Path.GetFullPath(root.FullName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException();
            return new FileInfo(full);
        }

        /// <summary>
        /// Separators are stored as '/', so a token is the same on any platform; Base64Url needs no
        /// escaping in URLs.
        /// </summary>
        private static string CreateToken(bool isProjectReport, string relative)
        {
            string prefix = isProjectReport ? ProjectPrefix : GlobalPrefix;
            return prefix + Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(relative.Replace(Path.DirectorySeparatorChar, '/')));
        }

        /// <summary>
        /// A token starting with neither prefix throws FormatException, and malformed Base64Url
        /// also throws during decoding; '/' is mapped back to the platform separator.
        /// </summary>
        private static string DecodeToken(string token, out bool isProjectReport)
        {
            isProjectReport = token.StartsWith(ProjectPrefix, StringComparison.Ordinal);
            string prefix = isProjectReport ? ProjectPrefix : GlobalPrefix;
            if (!token.StartsWith(prefix, StringComparison.Ordinal))
                throw new FormatException();
            var relative = token[prefix.Length..];
            return Encoding.UTF8.GetString(Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlDecode(relative)).Replace('/', Path.DirectorySeparatorChar);
        }

        private static string NormalizeCategory(string category)
        {
            // The category's folder is named in lower case, as the clients' report menus read the template folders
            // (testplan, testrun …); the lists here compare categories ignoring case.
            var normalized = (category ?? string.Empty).Trim().ToLowerInvariant().Replace('/', Path.DirectorySeparatorChar);
            // Rejects blank names, invalid path characters, any ".." and rooted paths. For example
            // "../x" fails, while "TestPlan/Sub" becomes "testplan" plus the platform separator
            // plus "sub".
            if (!IsSafeCategory(normalized))
                throw new ArgumentException("Ungültiger Berichtsbereich.", nameof(category));
            return normalized;
        }

        /// <summary>
        /// The ".." test is a plain substring check, so a name such as "a..b" is also refused.
        /// </summary>
        private static bool IsSafeCategory(string category)
        {
            return !string.IsNullOrWhiteSpace(category) && category.IndexOfAny(Path.GetInvalidPathChars()) < 0 && !category.Contains("..", StringComparison.Ordinal) && !Path.IsPathRooted(category);
        }

        /// <summary>
        /// Builds "report-&lt;name&gt;.repx" from user input. GetFileName drops any directory part,
        /// an existing extension and one "report-" prefix are removed, invalid file name characters
        /// are filtered out, and the prefix is added back. Example: "../Q3 Summary.repx" gives
        /// "report-Q3 Summary.repx". Empty input gives "report-Neuer Bericht.repx".
        /// </summary>
        private static string NormalizeFileName(string requestedName)
        {
            var name = Path.GetFileName((requestedName ?? string.Empty).Trim());
            if (name.EndsWith(Extension, StringComparison.OrdinalIgnoreCase))
                name = name[..^Extension.Length];
            if (name.StartsWith("report-", StringComparison.OrdinalIgnoreCase))
                name = name["report-".Length..];
            name = new string(name.Where(x => !Path.GetInvalidFileNameChars().Contains(x)).ToArray()).Trim();
            if (string.IsNullOrWhiteSpace(name))
                name = "Neuer Bericht";
            return "report-" + name + Extension;
        }

        /// <summary>
        /// Expects platform separators, as produced by DecodeToken; only whole ".." segments are
        /// refused, so a name like "a..b.repx" passes.
        /// </summary>
        private static bool IsSafeRelativePath(string relative)
        {
            return !string.IsNullOrWhiteSpace(relative) && relative.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) && !Path.IsPathRooted(relative) && !relative.Split(Path.DirectorySeparatorChar).Contains("..");
        }

        private static FileInfo CreateAvailableFile(DirectoryInfo folder, string requestedName)
        {
            // The stem keeps the "report-" prefix, so the listing shows a numbered copy as "A
            // (2)".
            var stem = Path.GetFileNameWithoutExtension(requestedName);
            var file = new FileInfo(Path.Combine(folder.FullName, requestedName));
            var index = 2;
            // Counts upward from 2 until a free name is found, e.g. "report-A (2).repx"; the check
            // and the later write are not one step, so an import writes without replacing and
            // picks again when the name was taken meanwhile.
            while (file.Exists)
                file = new FileInfo(Path.Combine(folder.FullName, $"{stem} ({index++}){Extension}"));
            return file;
        }

        /// <summary>
        /// Serializes the report's current layout, attaches the given metadata comment and replaces
        /// the target in one move.
        /// </summary>
        private static void WriteReport(FileInfo path, DevExpress.XtraReports.UI.XtraReport report, string metadata)
        {
            path.Directory?.Create();
            var migratedContent = ProjectReportDesignerDefinition.Combine(SerializeReportLayout(report), metadata);
            WriteBytesAtomically(path, migratedContent);
        }

        /// <summary>
        /// Produces the XML layout bytes of the report in memory.
        /// </summary>
        private static byte[] SerializeReportLayout(DevExpress.XtraReports.UI.XtraReport report)
        {
            using var stream = new MemoryStream();
            report.SaveLayoutToXml(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Keeps the stored metadata of an existing file, and only fills the migration name when
        /// none is recorded yet, so a layout save does not lose permissions or the migration
        /// marker.
        /// </summary>
        private static string CreatePersistedMetadataComment(byte[] existingData, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
        {
            var metadata = ProjectReportDesignerDefinition.GetMetadata(existingData, project);
            metadata.RuntimeScriptMigration ??= ProjectReportDesignerDefinition.GetRuntimeScriptMigrationName(existingData);
            return ProjectReportDesignerDefinition.UpdateMetadataComment(existingData, project, metadata);
        }

        /// <summary>
        /// The temporary file sits next to the target, with a GUID suffix, so the move stays within
        /// one folder and concurrent writers do not share a temp name. The default is to overwrite.
        /// </summary>
        private static void WriteBytesAtomically(FileInfo path, byte[] content, bool overwrite = true)
        {
            path.Directory?.Create();
            var temp = $"{path.FullName}.{Guid.NewGuid():N}.tmp";
            try
            {
                System.IO.File.WriteAllBytes(temp, content);
                // The move replaces the target in one step, so readers see either the old or the
                // new file, never a partial one. Without overwrite it fails if the target exists.
                System.IO.File.Move(temp, path.FullName, overwrite);
            }
            finally
            {
                // After a successful move the temp file is gone; it only remains when writing or
                // moving failed.
                if (System.IO.File.Exists(temp))
                    System.IO.File.Delete(temp);
            }
        }

        /// <summary>
        /// Reads metadata for project and shared tokens alike.
        /// </summary>
        internal ProjectReportDesignerMetadata GetMetadata(string token)
        {
            var session = this.context.GetRequiredSession();
            return ProjectReportDesignerDefinition.GetMetadata(this.GetRawData(token), session.Project);
        }

        /// <summary>
        /// Replaces only the metadata comment and keeps the layout bytes as stored. It refuses
        /// shared or missing reports, and records a "definition" version before writing.
        /// </summary>
        internal void SaveMetadata(string token, ProjectReportDesignerMetadata metadata)
        {
            var session = this.context.GetRequiredSession();
            FileInfo path = ResolvePath(session.Project, token, out var isProjectReport);
            if (!isProjectReport || !path.Exists) throw new UnauthorizedAccessException();
            var existingData = System.IO.File.ReadAllBytes(path.FullName);
            var comment = ProjectReportDesignerDefinition.UpdateMetadataComment(existingData, session.Project, metadata);
            var content = ProjectReportDesignerDefinition.Combine(ProjectReportDesignerDefinition.GetLayoutBytes(existingData), comment);
            this.CreateVersion(session.Project, token, path, ProjectReportDesignerVersionReason.Definition);
            WriteBytesAtomically(path, content);
        }

        /// <summary>
        /// Passes the full stored file, so the query can use the report's own data source settings;
        /// a null profile id is passed through unchanged.
        /// </summary>
        internal DataTable ExecuteQuery(string token, string? dataSourceProfileId, string sql)
        {
            var session = this.context.GetRequiredSession();
            return ProjectReportDesignerDefinition.ExecuteQuery(this.GetRawData(token), session.Project, dataSourceProfileId, sql);
        }

        /// <summary>
        /// A blank profile id selects the schema of the session's project; otherwise the named
        /// profile's schema is used.
        /// </summary>
        internal IReadOnlyList<ReportDataSourceTableSchema> GetSchema(string? dataSourceProfileId)
        {
            var session = this.context.GetRequiredSession();
            return string.IsNullOrWhiteSpace(dataSourceProfileId)
                ? ReportDataSourceProfileStore.GetSchema(session.Project)
                : ReportDataSourceProfileStore.GetSchema(dataSourceProfileId);
        }

        /// <summary>
        /// Needs no session; the project and user are passed in. A category that does not fit the
        /// scope object yields an empty list. The category is compared ignoring case, so the folder
        /// "testplan" matches "TestPlan". Each candidate file is read to check its permissions, and
        /// any file that fails to read or parse is left out.
        /// </summary>
        public static IReadOnlyList<ProjectReportDesignerItem> GetRunnableObjectItems(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            string category,
            IPermittableObject scopeObject)
        {
            if (!IsMatchingObjectRuntimeContext(category, scopeObject)) return [];
            return Enumerate(project.LocalResourcesFolderPath, true)
                .Concat(Enumerate(project.Context.Host.ResourcesFolder, false))
                .Where(x => string.Equals(x.Category, category, StringComparison.OrdinalIgnoreCase))
                .Where(x => CanRunObjectItem(project, user, scopeObject, x))
                .OrderBy(x => x.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Builds a report for one scope object, which must also be an IHierarchy. The token must
        /// be listed in the requested category, and permissions are checked again from the file
        /// itself. Parameters are set, results are recalculated, and only then is the data set
        /// built from the content, the project and the report. On success the caller owns the
        /// returned report.
        /// </summary>
        public static DevExpress.XtraReports.UI.XtraReport CreateRunnableObjectReport(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            string category,
            IPermittableObject scopeObject,
            string token,
            string inlineImagesBaseUrl)
        {
            if (!IsMatchingObjectRuntimeContext(category, scopeObject) || scopeObject is not IHierarchy hierarchy)
                throw new FaultException("Der Berichtskontext wird nicht unterstützt.");

            // Objects that do not supply reporting values fall back to the project for names, logo
            // and id.
            var reportingScope = scopeObject as IReportingResultContainerAware ?? project;
            var item = Enumerate(project.LocalResourcesFolderPath, true)
                .Concat(Enumerate(project.Context.Host.ResourcesFolder, false))
                .FirstOrDefault(x => string.Equals(x.Token, token, StringComparison.Ordinal) && string.Equals(x.Category, category, StringComparison.OrdinalIgnoreCase)) ?? throw new FaultException("Der Bericht wurde nicht gefunden.");
            var content = ReadRuntimeData(project, item.Token);
            var metadata = ProjectReportDesignerDefinition.GetMetadata(content, project);
            if (!CanRunObjectReport(project, user, scopeObject, metadata.Permissions)) throw new UnauthorizedAccessException();

            DevExpress.XtraReports.UI.XtraReport result = ProjectReportDesignerDefinition.CreateRuntimeReport(content);
            try
            {
                ApplyRuntimeParameters(result, project, reportingScope, hierarchy, inlineImagesBaseUrl);
                RecalculateObjectReport(project, user, hierarchy, metadata.PreCalculationAreas);
                var dataSet = ProjectReportDesignerDefinition.CreateDataSet(content, project, result);
                ProjectReportDesignerDefinition.ApplyDataSource(result, dataSet, content);
                result.DisplayName = item.DisplayName;
                result.RequestParameters = metadata.ShowReportParametersInputUI;
                return result;
            }
            catch
            {
                result.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Any read, parse or permission error hides the report from the list instead of failing
        /// the whole listing.
        /// </summary>
        private static bool CanRunObjectItem(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            IPermittableObject scopeObject,
            ProjectReportDesignerItem item)
        {
            try
            {
                var metadata = ProjectReportDesignerDefinition.GetMetadata(ReadRuntimeData(project, item.Token), project);
                return CanRunObjectReport(project, user, scopeObject, metadata.Permissions);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// AllowEveryone grants access outright. Otherwise one of the user's roles must be enabled,
        /// and when direct permissions are required the user also needs Editable rights on the
        /// object, checked with ChildSameOrHigher. Example: a Tester role enabled, direct
        /// permissions required and no Editable right gives false.
        /// </summary>
        private static bool CanRunObjectReport(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            IPermittableObject scopeObject,
            ProjectReportDesignerPermissions permissions)
        {
            if (permissions.AllowEveryone) return true;
            if (!CanRunReportForRole(user, permissions)) return false;
            return !permissions.NeedDirectPermissions || project.ObjectPermissionManager.HasUserPermissionOnObject(
                user,
                scopeObject,
                SybeNix.Runtime.Code.BusinessLogic.Permissions.AllowedObjectPermissions.Editable,
                SybeNix.Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.ChildSameOrHigher);
        }

        /// <summary>
        /// Parses the stored areas ignoring case; an unparsable or missing value falls back to
        /// TestExecution. TestExecution is always added, so a configured area X runs as X plus
        /// TestExecution. The cancel callback always answers Continue, so the recalculation runs to
        /// its end.
        /// </summary>
        private static void RecalculateObjectReport(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            IHierarchy hierarchy,
            string configuredAreas)
        {
            var areas = Enum.TryParse<PreCalculationAreas>(configuredAreas, ignoreCase: true, out var parsed) ? parsed : PreCalculationAreas.TestExecution;
            areas |= PreCalculationAreas.TestExecution;
            var controller = new PrecalculationController(project, user);
            controller.Recalculate(hierarchy, areas, new Cancelable(_ => Ralvenor.VoyagerLibrary.Core.Common.IO.CancelMode.Continue));
        }

        /// <summary>
        /// The set lookup ignores case but the switch compares exactly, so a category in another
        /// casing passes the first check and ends at the default false. TestTemplate expects a
        /// TestPlan object.
        /// </summary>
        private static bool IsMatchingObjectRuntimeContext(string category, IPermittableObject scopeObject)
        {
            if (!ObjectRuntimeCategories.Contains(category)) return false;
            return category switch
            {
                "TestContainer" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer,
                "TestPlan" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan,
                "TestTemplate" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan,
                "TestEnvironment" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment,
                "TestRun" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun,
                "PlannedTestUnit" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits.PlannedTestUnit,
                "PlannedTestCase" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase,
                "PlannedTestCaseVariant" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant,
                "TestUnit" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit,
                "TestCase" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase,
                "TestCaseVariant" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant,
                "ReqFolder" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder,
                "ReqDocument" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument,
                "ReqChapter" => scopeObject is SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter,
                _ => false
            };
        }

        /// <summary>
        /// Copies a project or shared report into the project root, keeping its category folder as
        /// decoded, without lower-casing. The name is normalized and made free, so copying
        /// "report-A.repx" next to itself gives "report-A (2).repx". Without a migration name the
        /// bytes are copied unchanged; with one, the layout is written again from the loaded report
        /// and the migration name is recorded in its metadata.
        /// </summary>
        public string CopyToProject(string token, string? requestedName = null)
        {
            var session = this.context.GetRequiredSession();
            FileInfo source = ResolvePath(session.Project, token, out _);
            if (!source.Exists)
                throw new FileNotFoundException(null, source.FullName);

            byte[] content = System.IO.File.ReadAllBytes(source.FullName);
            string? migration = ProjectReportDesignerDefinition.GetRuntimeScriptMigrationName(content);
            string relative = DecodeToken(token, out _);
            // A file lying directly in the root yields an empty directory name, so the copy lands
            // in the project root itself.
            string category = Path.GetDirectoryName(relative) ?? "ReportDesigner";
            string name = NormalizeFileName(requestedName ?? source.Name);
            var folder = new DirectoryInfo(Path.Combine(session.Project.LocalResourcesFolderPath.FullName, category));
            folder.Create();
            FileInfo target = CreateAvailableFile(folder, name);
            if (migration is null)
            {
                // Fails with an IOException if another writer took the chosen name after
                // CreateAvailableFile checked it.
                System.IO.File.Copy(source.FullName, target.FullName, overwrite: false);
            }
            else
            {
                var metadata = ProjectReportDesignerDefinition.GetMetadata(content, session.Project);
                metadata.RuntimeScriptMigration = migration;
                var comment = ProjectReportDesignerDefinition.UpdateMetadataComment(content, session.Project, metadata);
                using var report = ProjectReportDesignerDefinition.CreateRuntimeReport(content);
                WriteReport(target, report, comment);
            }
            return CreateToken(true, Path.GetRelativePath(session.Project.LocalResourcesFolderPath.FullName, target.FullName));
        }

        /// <summary>
        /// Uses the passed project and user, not the session; category membership ignores case, and
        /// unreadable files are left out through CanRunRootItem.
        /// </summary>
        public IReadOnlyList<ProjectReportDesignerItem> GetRunnableRootItems(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
        {
            var items = Enumerate(project.LocalResourcesFolderPath, true).Concat(Enumerate(project.Context.Host.ResourcesFolder, false));
            return items
                .Where(x => RootRuntimeCategories.Contains(x.Category))
                .Where(x => CanRunRootItem(project, user, x))
                .OrderBy(x => x.Category, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(x => x.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Builds a root-level report. There is no scope object, so HierarchyIDs is empty and no
        /// precalculation runs. On success the caller owns the report; on failure it is disposed
        /// before rethrowing.
        /// </summary>
        public DevExpress.XtraReports.UI.XtraReport CreateRunnableRootReport(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
            string token,
            string inlineImagesBaseUrl)
        {
            var item = Enumerate(project.LocalResourcesFolderPath, true).Concat(Enumerate(project.Context.Host.ResourcesFolder, false)).FirstOrDefault(x => string.Equals(x.Token, token, StringComparison.Ordinal));
            if (item is null || !RootRuntimeCategories.Contains(item.Category)) throw new FaultException("Der Bericht wurde nicht gefunden.");

            var content = ReadRuntimeData(project, item.Token);
            var metadata = ProjectReportDesignerDefinition.GetMetadata(content, project);
            if (!CanRunReport(user, metadata.Permissions)) throw new UnauthorizedAccessException();

            var report = ProjectReportDesignerDefinition.CreateRuntimeReport(content);
            try
            {
                ApplyRootParameters(report, project, inlineImagesBaseUrl);
                var dataSet = ProjectReportDesignerDefinition.CreateDataSet(content, project, report);
                ProjectReportDesignerDefinition.ApplyDataSource(report, dataSet, content);
                report.DisplayName = item.DisplayName;
                report.RequestParameters = metadata.ShowReportParametersInputUI;
                return report;
            }
            catch
            {
                report.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Any failure while reading or parsing hides the report.
        /// </summary>
        private static bool CanRunRootItem(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, ProjectReportDesignerItem item)
        {
            try
            {
                var metadata = ProjectReportDesignerDefinition.GetMetadata(ReadRuntimeData(project, item.Token), project);
                return CanRunReport(user, metadata.Permissions);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Without a scope object, direct permissions cannot be checked, so a report that requires
        /// them runs only when AllowEveryone is set.
        /// </summary>
        private static bool CanRunReport(SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, ProjectReportDesignerPermissions permissions)
        {
            if (permissions.AllowEveryone)
                return true;
            if (permissions.NeedDirectPermissions)
                return false;
            return CanRunReportForRole(user, permissions);
        }

        /// <summary>
        /// True when AllowEveryone is set or when any enabled role is one the user holds. Example:
        /// only CanRoleTester set and the user a Tester gives true; the same user with only
        /// CanRoleAdministrator set gives false.
        /// </summary>
        private static bool CanRunReportForRole(SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, ProjectReportDesignerPermissions permissions)
        {
            if (!permissions.AllowEveryone
                && !(permissions.CanRoleAdministrator && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(user, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Administrator))
                && !(permissions.CanRoleProjectManager && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(user, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.ProjectManager))
                && !(permissions.CanRoleReqManager && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(user, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.ReqManager))
                && !(permissions.CanRoleTestManager && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(user, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.TestManager))
                && !(permissions.CanRoleTester && SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(user, SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserRole.Tester)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Session-free read used by the static runtime paths, resolving the token against the
        /// passed project.
        /// </summary>
        private static byte[] ReadRuntimeData(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string token)
        {
            FileInfo path = ResolvePath(project, token, out _);
            if (!path.Exists) throw new FaultException("Der Bericht wurde nicht gefunden.");
            return System.IO.File.ReadAllBytes(path.FullName);
        }

        /// <summary>
        /// Uses the project itself as the reporting scope and no hierarchy, so HierarchyIDs is set
        /// to an empty string.
        /// </summary>
        private static void ApplyRootParameters(DevExpress.XtraReports.UI.XtraReport report, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string inlineImagesBaseUrl)
            => ApplyRuntimeParameters(report, project, project, null, inlineImagesBaseUrl);

        /// <summary>
        /// Sets only parameters whose names exactly match a key, as the dictionary uses its default
        /// comparer; other parameters keep their values. All values are strings, and two keys
        /// receive the same project name.
        /// </summary>
        private static void ApplyRuntimeParameters(DevExpress.XtraReports.UI.XtraReport report, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, IReportingResultContainerAware reporting, IHierarchy? hierarchy, string inlineImagesBaseUrl)
        {
            var values = new Dictionary<string, string>
            {
                ["CumulatedResultName"] = reporting.CumulatedResultName,
                ["ElementID"] = reporting.ElementID.ToString(CultureInfo.InvariantCulture),
                ["HierarchyIDs"] = hierarchy is null ? string.Empty : SybeNix.Runtime.Code.BusinessLogic.Hierarchy.HierarchyHelper.RecalculateMyHierarchyIDs(hierarchy),
                ["LogoImageBase64"] = reporting.LogoImageBase64,
                ["ElementName"] = reporting.ElementName,
                ["SybeNixProjectName"] = reporting.ProjectName,
                ["ProjectName"] = reporting.ProjectName,
                ["AttachmentsBaseFolderPath"] = project.AttachmentsBaseFolderPath.FullName,
                ["InlineImagesBaseFolderPath"] = project.HtmlEditorInlineImagesBaseFolderPath.FullName,
                ["InlineImagesBaseUrl"] = inlineImagesBaseUrl
            };
            foreach (DevExpress.XtraReports.Parameters.Parameter parameter in report.Parameters.Cast<DevExpress.XtraReports.Parameters.Parameter>())
                if (values.TryGetValue(parameter.Name, out var value))
                    parameter.Value = value;
        }

        /// <summary>
        /// Returns an empty list for shared reports or when no history exists. Files whose names do
        /// not parse as version ids are skipped, and the rest are sorted newest first by the time
        /// in their id.
        /// </summary>
        public IReadOnlyList<ProjectReportDesignerVersion> GetVersions(string token)
        {
            var session = this.context.GetRequiredSession();
            var item = this.GetRequiredItem(token);
            if (!item.IsProjectReport)
                return [];
            var folder = GetVersionFolder(session.Project, token);
            if (!folder.Exists)
                return [];
            return folder.EnumerateFiles("*" + Extension, SearchOption.TopDirectoryOnly)
                .Select(CreateVersionModel)
                .Where(x => x is not null)
                .Cast<ProjectReportDesignerVersion>()
                .OrderByDescending(x => x.CreatedAt)
                .ToArray();
        }

        /// <summary>
        /// Counts every .repx file in the history folder, including ones CreateVersionModel would
        /// skip; ResolvePath still validates the token first.
        /// </summary>
        public int GetVersionCount(string token)
        {
            var session = this.context.GetRequiredSession();
            ResolvePath(session.Project, token, out var isProjectReport);
            if (!isProjectReport)
                return 0;

            var folder = GetVersionFolder(session.Project, token);
            return !folder.Exists ? 0 : folder.EnumerateFiles("*" + Extension, SearchOption.TopDirectoryOnly).Count();
        }

        /// <summary>
        /// Returns the stored version file whole, metadata comment included; the token must be
        /// listed.
        /// </summary>
        public byte[] GetVersionData(string token, string versionId)
        {
            var session = this.context.GetRequiredSession();
            this.GetRequiredItem(token);
            var file = ResolveVersionPath(session.Project, token, versionId);
            if (!file.Exists)
                throw new FileNotFoundException();
            return System.IO.File.ReadAllBytes(file.FullName);
        }

        /// <summary>
        /// Restores a version over the current project report. Loading the version into a runtime
        /// report and disposing it confirms the content parses before anything is written. The
        /// current file is stored as a "restore" version first, so the restore can be undone
        /// through the same history.
        /// </summary>
        public void RestoreVersion(string token, string versionId)
        {
            var session = this.context.GetRequiredSession();
            var current = ResolvePath(session.Project, token, out var isProjectReport);
            if (!isProjectReport || !current.Exists)
                throw new UnauthorizedAccessException();

            var versionFile = ResolveVersionPath(session.Project, token, versionId);
            if (!versionFile.Exists)
                throw new FileNotFoundException();
            var content = System.IO.File.ReadAllBytes(versionFile.FullName);
            using (ProjectReportDesignerDefinition.CreateRuntimeReport(content)) { }
            this.CreateVersion(session.Project, token, current, ProjectReportDesignerVersionReason.Restore);
            WriteBytesAtomically(current, content);
        }

        /// <summary>
        /// Stores the on-disk content before an overwrite; a missing file stores nothing. The
        /// newest version is chosen by creation time, identical content is skipped, and the history
        /// is then pruned to MaximumVersionsPerReport.
        /// </summary>
        private void CreateVersion(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string token, FileInfo path, string reason)
        {
            if (!path.Exists)
                return;

            using var scope = VersionLock.EnterScope();
            var folder = GetVersionFolder(project, token);
            folder.Create();
            var latestVersion = folder
                .EnumerateFiles("*" + Extension)
                .OrderByDescending(x => x.CreationTimeUtc)
                .FirstOrDefault();

            // Layout and metadata persist independently.  If both operations represent the
            // same serialized version, keeping one historical copy is sufficient.
            if (latestVersion is not null && FilesHaveSameContent(path, latestVersion))
                return;

            // Produces ids of the form yyyyMMdd-HHmmssfff-reason-32hexdigits, in UTC; the GUID
            // keeps ids distinct within the same millisecond.
            var versionId = $"{DateTime.UtcNow:yyyyMMdd-HHmmssfff}-{reason}-{Guid.NewGuid():N}";
            System.IO.File.Copy(path.FullName, Path.Combine(folder.FullName, versionId + Extension), overwrite: false);
            // Deletes by creation time, keeping the newest 40 including the one just copied.
            foreach (var old in folder.EnumerateFiles("*" + Extension).OrderByDescending(x => x.CreationTimeUtc).Skip(MaximumVersionsPerReport))
                old.Delete();
        }

        /// <summary>
        /// A length mismatch answers at once; otherwise both files are read fully and their SHA-256
        /// digests are compared.
        /// </summary>
        private static bool FilesHaveSameContent(FileInfo left, FileInfo right)
        {
            if (left.Length != right.Length)
                return false;
            using var leftStream = left.OpenRead();
            using var rightStream = right.OpenRead();
            return SHA256.HashData(leftStream).AsSpan().SequenceEqual(SHA256.HashData(rightStream));
        }

        /// <summary>
        /// The token is hashed to 64 lowercase hex characters, so the folder name is the same
        /// length for any token. A project token and a shared token for the same path get separate
        /// histories, and a report under a new path starts a new one.
        /// </summary>
        private static DirectoryInfo GetVersionFolder(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string token)
        {
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token))).ToLowerInvariant();
            return new DirectoryInfo(Path.Combine(project.BaseFolderPath.FullName, ".garravio", "report-designer-versions", hash));
        }

        /// <summary>
        /// Allows only ASCII letters, digits and '-', at most 100 characters, so the id can contain
        /// no separator or dot and stays inside the version folder.
        /// </summary>
        private static FileInfo ResolveVersionPath(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string token, string versionId)
        {
            if (string.IsNullOrWhiteSpace(versionId) || versionId.Length > 100 || versionId.Any(x => !char.IsAsciiLetterOrDigit(x) && x != '-'))
                throw new UnauthorizedAccessException();
            return new FileInfo(Path.Combine(GetVersionFolder(project, token).FullName, versionId + Extension));
        }

        /// <summary>
        /// Splits into at most four parts: date, time, reason and the rest. Example:
        /// "yyyyMMdd-HHmmssfff-restore-&lt;guid&gt;" gives reason "restore" and the first two parts
        /// joined as a UTC time. Fewer than four parts or an unparsable time yields null.
        /// </summary>
        private static ProjectReportDesignerVersion? CreateVersionModel(FileInfo file)
        {
            var id = Path.GetFileNameWithoutExtension(file.Name);
            var parts = id.Split('-', 4);
            if (parts.Length < 4 || !DateTime.TryParseExact((parts[0] + parts[1]), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var timestamp))
                return null;
            return new ProjectReportDesignerVersion(id, timestamp, parts[2], file.Length);
        }
    }
}
