/*
 * Checks and performs attachment changes on one existing test case. Each change method (Upload,
 * Update, Delete) first runs a validation method. Validation looks up the test case, checks rights
 * through CanEdit, and returns a record whose Code names the first failed check; data is changed
 * only on success. Each change runs inside a version change scope, and Complete is reached only
 * when the work returned without throwing. CreateContext builds a sorted listing for display, and
 * CanEdit uses the static BasicsService shared by all instances.
 */
using System;
using System.Linq;
using System.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>
    /// Manages the file attachments of an existing test case.
    /// </summary>
    public sealed class TestLibraryAttachmentService
    {
        /// <summary>
        /// Both rights are required: the test case must be visible in a tree controller built fresh
        /// for this call, and the user must have update rights. The &amp;&amp; skips the update
        /// check when the test case is not visible.
        /// </summary>
        public bool CanEdit
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             TestCase testCase)
        {
            TestCaseTreeController treeController =
                new TestCaseTreeController(project, user);
            return treeController.CanViewTestCase(testCase) &&
                   BasicsService.CanUpdate(project, user, testCase);
        }

        /// <summary>
        /// Returns null both for an unknown ID and for denied access, so callers cannot tell the
        /// two apart.
        /// </summary>
        public TestLibraryAttachmentContext? CreateContext
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId)
        {
            TestCase? testCase = project.TestCaseManager
                .GetTestCaseByID(testCaseId);
            if (testCase == null || !CanEdit(project, user, testCase))
            {
                return null;
            }
            // A null title becomes empty. Attachments are sorted by display name, ignoring case in
            // the current culture, with ID as tiebreaker so equal names keep a fixed order; for
            // example "b.txt"(3), "A.txt"(9), "a.txt"(4) list as 4, 9, 3.
            return new TestLibraryAttachmentContext
                (testCase.ID, testCase.Title ?? string.Empty,
                 testCase.Attachments
                    .OrderBy(attachment => attachment.UserReadableName,
                             StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(attachment => attachment.ID)
                    .Select(ToItem)
                    .ToArray());
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: TargetNotFound, Denied,
        /// InvalidInput, InvalidFile. Attachment is always null here because nothing has been
        /// stored yet.
        /// </summary>
        public TestLibraryAttachmentValidation ValidateUpload
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId,
             string fileName,
             ReadOnlyMemory<byte> content)
        {
            TestCase? testCase = project.TestCaseManager
                .GetTestCaseByID(testCaseId);
            if (testCase == null)
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.TargetNotFound, null, null,
                     string.Empty);
            if (!CanEdit(project, user, testCase))
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.Denied, testCase, null,
                     string.Empty);
            // An empty upload is rejected as InvalidInput before the file validator is called.
            if (!IsSafeFileName(fileName) || content.Length <= 0)
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.InvalidInput, testCase, null,
                     string.Empty);

            string message;
            // ToArray copies the bytes into a new array for the validator. Only this branch
            // carries the validator's message back to the caller.
            if (!WebAttachmentUploadValidator.TryValidate
                (project, fileName, content.ToArray(), out message))
            {
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.InvalidFile, testCase, null,
                     message);
            }

            return new TestLibraryAttachmentValidation
                (TestLibraryAttachmentCode.Succeeded, testCase, null,
                 string.Empty);
        }

        /// <summary>
        /// Besides finding the test case and the attachment, this confirms that the attachment
        /// belongs to that test case. For example, attachment 7 owned by test case 12, requested
        /// under test case 5, yields Denied with the attachment still set.
        /// </summary>
        public TestLibraryAttachmentValidation ValidateAttachment
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId,
             int attachmentId)
        {
            TestCase? testCase = project.TestCaseManager
                .GetTestCaseByID(testCaseId);
            if (testCase == null)
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.TargetNotFound, null, null,
                     string.Empty);
            if (!CanEdit(project, user, testCase))
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.Denied, testCase, null,
                     string.Empty);

            Runtime.Code.BusinessLogic.Attachments.Attachment? attachment =
                project.AttachmentManager.GetAttachmentByID(attachmentId);
            if (attachment == null)
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.AttachmentNotFound, testCase,
                     null, string.Empty);

            Runtime.Code.BusinessLogic.Base.DBObjectBase? owner = project
                .LoadDynamicDBObject(attachment.ObjectID,
                                     attachment.ObjectType, false);
            // A null owner, or an owner that is not a TestCase, also gives Denied.
            if (!(owner is TestCase ownerTestCase) ||
                ownerTestCase.ID != testCase.ID)
            {
                return new TestLibraryAttachmentValidation
                    (TestLibraryAttachmentCode.Denied, testCase, attachment,
                     string.Empty);
            }
            return new TestLibraryAttachmentValidation
                (TestLibraryAttachmentCode.Succeeded, testCase, attachment,
                 string.Empty);
        }

        public TestLibraryAttachmentValidation Upload
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId,
             string fileName,
             ReadOnlyMemory<byte> content,
             string displayName = null,
             string remarks = null)
        {
            TestLibraryAttachmentValidation validation = ValidateUpload
                (project, user, testCaseId, fileName, content);
            if (!validation.IsSuccess)
            {
                return validation;
            }

            string normalizedName;
            string normalizedRemarks;
            // allowMissingName is true, so a blank display name passes and this fails only on the
            // length limits. The `with` copy keeps the test case and changes only Code.
            if (!TryNormalizeMetadata
                    (displayName, remarks, true, out normalizedName,
                     out normalizedRemarks))
            {
                return validation with
                {
                    Code = TestLibraryAttachmentCode.InvalidInput
                };
            }

            // Begin may return null, hence the null-conditional Complete below.
            using (TestCaseVersionChangeScope? versionScope =
                TestLibraryVersionChange.Begin(validation.TestCase, user))
            {
                Runtime.Code.BusinessLogic.Attachments.Attachment uploaded = project
                    .AttachmentManager.ImportFile
                        (content.ToArray(), fileName,
                         validation.TestCase, user);
                // A null name falls back to the name the import gave the new attachment.
                if (normalizedName != null || normalizedRemarks != null)
                {
                    WebAttachmentMetadataUpdater.Update
                        (uploaded, normalizedName ?? uploaded.UserReadableName,
                         normalizedRemarks ?? uploaded.Remarks);
                }
                // Skipped if the import or the metadata update throws.
                versionScope?.Complete();
                // Returns a copy with the new attachment filled in; Code stays Succeeded.
                return validation with { Attachment = uploaded };
            }
        }

        public TestLibraryAttachmentValidation Update
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId,
             int attachmentId,
             string? displayName,
             string? remarks)
        {
            TestLibraryAttachmentValidation validation = ValidateAttachment
                (project, user, testCaseId, attachmentId);
            if (!validation.IsSuccess)
            {
                return validation;
            }
            string normalizedName;
            string normalizedRemarks;
            // allowMissingName is false here, so an update with a blank or whitespace name gives
            // InvalidInput.
            if (!TryNormalizeMetadata
                    (displayName, remarks, false, out normalizedName,
                     out normalizedRemarks))
            {
                return validation with
                {
                    Code = TestLibraryAttachmentCode.InvalidInput
                };
            }
            using (TestCaseVersionChangeScope? versionScope =
                TestLibraryVersionChange.Begin(validation.TestCase, user))
            {
                // Compared ordinally after trimming, with stored null remarks read as empty.
                // Stored name "Log" against requested " Log " trims to "Log", so nothing is
                // written, though the version scope is still begun and completed.
                if (!string.Equals
                        (validation.Attachment.UserReadableName,
                         normalizedName, StringComparison.Ordinal) ||
                    !string.Equals
                        (validation.Attachment.Remarks ?? string.Empty,
                         normalizedRemarks, StringComparison.Ordinal))
                {
                    WebAttachmentMetadataUpdater.Update
                        (validation.Attachment, normalizedName, normalizedRemarks);
                }
                versionScope?.Complete();
                return validation;
            }
        }

        public TestLibraryAttachmentValidation Delete
            (Runtime.Code.BusinessLogic.Projects.Project project,
             User user,
             int testCaseId,
             int attachmentId)
        {
            TestLibraryAttachmentValidation validation = ValidateAttachment
                (project, user, testCaseId, attachmentId);
            if (!validation.IsSuccess)
            {
                return validation;
            }
            // The deletion happens inside the scope, so Complete follows only a delete that did
            // not throw.
            using (TestCaseVersionChangeScope? versionScope =
                TestLibraryVersionChange.Begin(validation.TestCase, user))
            {
                validation.Attachment.Delete();
                versionScope?.Complete();
                return validation;
            }
        }

        /// <summary>
        /// Null strings become empty; the display name falls back to the file name, then to empty.
        /// </summary>
        private static TestLibraryAttachmentItem ToItem
            (Runtime.Code.BusinessLogic.Attachments.Attachment attachment)
        {
            return new TestLibraryAttachmentItem
                (attachment.ID, attachment.UserReadableName ?? attachment.FileName ?? string.Empty,
                 attachment.FileName ?? string.Empty,
                 attachment.Remarks ?? string.Empty,
                 attachment.FileExists, attachment.FileSize,
                 attachment.IsDynamicallyLinked);
        }

        /// <summary>
        /// A name equal to its own Path.GetFileName has no directory part; "dir/a.txt" yields
        /// "a.txt", which differs, so it is rejected. Blank names, names over 500 characters and
        /// names with control characters also fail.
        /// </summary>
        private static bool IsSafeFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) &&
                   fileName.Length <= 500 &&
                   string.Equals(Path.GetFileName(fileName), fileName,
                                 StringComparison.Ordinal) &&
                   !fileName.Any(char.IsControl);
        }

        /// <summary>
        /// A whitespace-only or null name becomes null, and remarks become trimmed text or empty,
        /// never null. Limits apply after trimming: 10,001 characters of remarks with one leading
        /// space trim to 10,000 and pass.
        /// </summary>
        private static bool TryNormalizeMetadata
            (string? displayName,
             string? remarks,
             bool allowMissingName,
             out string? normalizedName,
             out string? normalizedRemarks)
        {
            normalizedName = string.IsNullOrWhiteSpace(displayName)
                ? null
                : displayName.Trim();
            normalizedRemarks = remarks?.Trim() ?? string.Empty;
            return (allowMissingName || normalizedName != null) &&
                   (normalizedName?.Length ?? 0) <= 500 &&
                   normalizedRemarks.Length <= 10_000;
        }

        /// <summary>
        /// A single static instance serves every service instance, read only by CanEdit.
        /// </summary>
        private static readonly TestLibraryBasicsService BasicsService =
            new TestLibraryBasicsService();
    }
}
