/*
 * Serves the attachment endpoints of a test run: upload, single and bulk delete, metadata update,
 * and a zip download of selected files. Each endpoint resolves the current project, then the user,
 * then the test run, and returns early with a not-found result at the first one missing. Changes
 * pass Update authorization and then a separate CanEditTestRun check before calling
 * PlanningAttachments with the "test-run" target kind. Failed results go through
 * TestRunAttachmentError, and successful ones return the run's refreshed attachment list as JSON.
 * Downloads need only Read access and build the zip in memory, with entry names made unique per
 * archive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.ResourceBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public sealed partial class TestRunController : ProjectMvcBaseController
    {
        /// <summary>
        /// Builds a zip entry name from the attachment's display name, sanitized to a file name,
        /// and records it in usedEntryNames so later calls with the same set avoid it. For example,
        /// if "report.pdf" is already taken, the result is "report (2).pdf", and the next duplicate
        /// gets "report (3).pdf". Whether names differing only in case count as duplicates depends
        /// on the comparer of the set passed in.
        /// </summary>
        private static string CreateUniqueAttachmentZipEntryName(Attachment attachment, HashSet<string> usedEntryNames)
        {
            string entryName = SybeNixStringHelper.MakeValidFileName(GetAttachmentDisplayName(attachment));
            if (string.IsNullOrWhiteSpace(entryName))
            {
                // Sanitizing can leave nothing usable, so the attachment ID gives a name that is
                // never blank.
                entryName = $"attachment-{attachment.ID}";
            }

            // The name is split so a numeric suffix can go before the extension instead of after
            // it.
            string extension = Path.GetExtension(entryName);
            string baseName = !string.IsNullOrWhiteSpace(extension)
                ? entryName[..^extension.Length]
                : entryName;

            // A name that is only an extension, such as ".gitignore", leaves an empty base.
            // Without this fallback a duplicate would become " (2).gitignore" instead of
            // "attachment-7 (2).gitignore".
            if (string.IsNullOrWhiteSpace(baseName))
            {
                baseName = $"attachment-{attachment.ID}";
            }

            string candidateEntryName = entryName;
            // Starts at 2 so the first copy keeps its plain name and the second becomes "(2)".
            int suffix = 2;

            // HashSet.Add both tests and reserves the name, so the loop ends on the first free
            // candidate, which is then already marked as used.
            while (!usedEntryNames.Add(candidateEntryName))
            {
                candidateEntryName = $"{baseName} ({suffix}){extension}";
                suffix++;
            }

            return candidateEntryName;
        }



        /// <summary>
        /// The file comes from the multipart form field named "file". Every outcome, including
        /// validation failures, is reported as JSON with a success flag.
        /// </summary>
        [HttpPost("details/{id:int}/attachments/upload")]
        [Produces("application/json")]
        public async Task<IActionResult> UploadTestRunAttachment(
            [FromRoute] int id,
            IFormFile file)
        {
            // DoCallExceptionWrapped runs the body and produces the action result; the
            // null-forgiving operator asserts that this result is non-null.
            return (await DoCallExceptionWrapped(async () =>
            {
                Project currentProject = this.GetCurrentProject();
                if (currentProject is null)
                {
                    return ProjectNotFound(currentProject);
                }

                User? user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null)
                {
                    return UserNotFound();
                }

                // A missing or zero-length upload is rejected before the test run is looked up or
                // any access is checked.
                if (file is null || file.Length <= 0)
                {
                    return Json(new
                    {
                        success = false,
                        message = WebUiRes.UiNoAttachmentFileWasSelected_406809EB
                    });
                }

                TestRun? testRun = currentProject.TestRunManager.GetTestRunByID(id);
                if (testRun is null)
                {
                    return TestRunNotFound(id);
                }

                // Resource-based authorization for Update comes first; the lambda holds the real
                // work and ignores its parameter.
                return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
                {
                    TestRunUserActionsController userActionsController =
                        new(currentProject, user);
                    // This is a separate permission check from the resource authorization above,
                    // so a user must pass both to change attachments.
                    if (!userActionsController.CanEditTestRun())
                    {
                        return HttpForbiddenResult();
                    }

                    // The whole upload is buffered in memory because the validator and the upload
                    // call both take the content as a byte array.
                    await using MemoryStream stream = new();
                    await file.CopyToAsync(stream);
                    byte[] content = stream.ToArray();

                    // Validation happens here, before anything is stored, and its message is sent
                    // back to the client unchanged.
                    if (!WebAttachmentUploadValidator.TryValidate(
                            currentProject,
                            file.FileName,
                            content,
                            out string validationMessage))
                    {
                        return Json(new
                        {
                            success = false,
                            message = validationMessage
                        });
                    }

                    // The "test-run" literal tells PlanningAttachments which kind of target
                    // testRun.ID refers to; the same literal is used by the delete, bulk delete
                    // and update calls.
                    PlanningAttachmentMutationResult result = PlanningAttachments.Upload(
                        currentProject,
                        user,
                        "test-run",
                        testRun.ID,
                        file.FileName,
                        content);

                    if (!result.IsSuccess)
                    {
                        // The third argument is the text shown when the result is InvalidFile with
                        // a blank message, or InvalidInput.
                        return TestRunAttachmentError(
                            result.Code,
                            result.Message,
                            WebUiRes.UiNoAttachmentFileWasSelected_406809EB);
                    }

                    // The list is read from testRun.Attachments after the change, so the client
                    // receives the run's full current set of attachments, not just the new item.
                    return Json(new
                    {
                        success = true,
                        attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(testRun.Attachments)
                    });
                });
            }))!;
        }


        /// <summary>
        /// Deletes one attachment of the test run; attachmentId is matched by PlanningAttachments
        /// against the run given by id.
        /// </summary>
        [HttpPost("details/{id:int}/attachments/{attachmentId:int}/delete")]
        [Produces("application/json")]
        public async Task<IActionResult> DeleteTestRunAttachment(
            [FromRoute] int id,
            [FromRoute] int attachmentId)
        {
            return (await DoCallExceptionWrapped(async () =>
            {
                Project currentProject = this.GetCurrentProject();
                if (currentProject is null)
                {
                    return ProjectNotFound(currentProject);
                }

                User? user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null)
                {
                    return UserNotFound();
                }

                TestRun? testRun = currentProject.TestRunManager.GetTestRunByID(id);
                if (testRun is null)
                {
                    return TestRunNotFound(id);
                }

                return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
                {
                    TestRunUserActionsController userActionsController =
                        new(currentProject, user);
                    if (!userActionsController.CanEditTestRun())
                    {
                        return HttpForbiddenResult();
                    }

                    PlanningAttachmentMutationResult result = PlanningAttachments.Delete(
                        currentProject,
                        user,
                        "test-run",
                        testRun.ID,
                        attachmentId);

                    if (!result.IsSuccess)
                    {
                        // A failed delete is mapped to its error response, with the "attachment
                        // was not found" text used for invalid input.
                        return TestRunAttachmentError(
                            result.Code,
                            result.Message,
                            WebUiRes.UiTheAttachmentWasNotFound_22585B02);
                    }

                    // Gives the async lambda an await; it completes immediately and has no other
                    // effect.
                    await Task.CompletedTask;

                    return Json(new
                    {
                        success = true,
                        attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(testRun.Attachments)
                    });
                });
            }))!;
        }

        /// <summary>
        /// Bulk delete; the IDs come from the JSON body, which may be missing.
        /// </summary>
        [HttpPost("details/{id:int}/attachments/delete-selected")]
        [Produces("application/json")]
        public async Task<IActionResult> DeleteSelectedTestRunAttachments(
            [FromRoute] int id,
            [FromBody] AttachmentIdsRequest request)
        {
            return (await DoCallExceptionWrapped(async () =>
            {
                Project currentProject = this.GetCurrentProject();
                if (currentProject is null)
                {
                    return ProjectNotFound(currentProject);
                }

                User? user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null)
                {
                    return UserNotFound();
                }

                TestRun? testRun = currentProject.TestRunManager.GetTestRunByID(id);
                if (testRun is null)
                {
                    return TestRunNotFound(id);
                }

                return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
                {
                    TestRunUserActionsController userActionsController =
                        new(currentProject, user);
                    if (!userActionsController.CanEditTestRun())
                    {
                        return HttpForbiddenResult();
                    }

                    // Normalizes the request. A null body or null list becomes empty, non-positive
                    // IDs are dropped, and duplicates are removed. For example, [3, 0, 3, -1, 5]
                    // becomes [3, 5].
                    List<int> attachmentIds = (request?.AttachmentIds ?? Array.Empty<int>())
                        .Where(attachmentId => attachmentId > 0)
                        .Distinct()
                        .ToList();
                    // If nothing is left after filtering, the response reports "not found" without
                    // calling DeleteMany.
                    if (attachmentIds.Count <= 0)
                    {
                        return Json(new
                        {
                            success = false,
                            message = WebUiRes.UiTheAttachmentWasNotFound_22585B02
                        });
                    }

                    PlanningAttachmentMutationResult result = PlanningAttachments.DeleteMany(
                        currentProject,
                        user,
                        "test-run",
                        testRun.ID,
                        attachmentIds);

                    if (!result.IsSuccess)
                    {
                        return TestRunAttachmentError(
                            result.Code,
                            result.Message,
                            WebUiRes.UiTheAttachmentWasNotFound_22585B02);
                    }

                    // Gives the async lambda an await; it completes immediately and has no other
                    // effect.
                    await Task.CompletedTask;

                    return Json(new
                    {
                        success = true,
                        attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(testRun.Attachments)
                    });
                });
            }))!;
        }

        /// <summary>
        /// Renames an attachment and sets its remarks. The body must carry a non-blank display
        /// name; remarks are passed on as given, possibly null.
        /// </summary>
        [HttpPost("details/{id:int}/attachments/{attachmentId:int}/update")]
        [Produces("application/json")]
        public async Task<IActionResult> UpdateTestRunAttachment(
            [FromRoute] int id,
            [FromRoute] int attachmentId,
            [FromBody] AttachmentMetadataUpdateRequest request)
        {
            return (await DoCallExceptionWrapped(async () =>
            {
                Project currentProject = this.GetCurrentProject();
                if (currentProject is null)
                {
                    return ProjectNotFound(currentProject);
                }

                User? user = currentProject.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null)
                {
                    return UserNotFound();
                }

                TestRun? testRun = currentProject.TestRunManager.GetTestRunByID(id);
                if (testRun is null)
                {
                    return TestRunNotFound(id);
                }

                return await this.AuthorizeTestRunAccess(testRun, Operations.Update, async _ =>
                {
                    TestRunUserActionsController userActionsController =
                        new(currentProject, user);
                    if (!userActionsController.CanEditTestRun())
                    {
                        return HttpForbiddenResult();
                    }

                    // A missing body or a whitespace-only name is rejected here, before
                    // PlanningAttachments is called.
                    if (request is null ||
                        string.IsNullOrWhiteSpace(request.UserReadableName))
                    {
                        return Json(new
                        {
                            success = false,
                            message = WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual
                        });
                    }

                    PlanningAttachmentMutationResult result = PlanningAttachments.Update(
                        currentProject,
                        user,
                        "test-run",
                        testRun.ID,
                        attachmentId,
                        request.UserReadableName,
                        request.Remarks);

                    if (!result.IsSuccess)
                    {
                        return TestRunAttachmentError(
                            result.Code,
                            result.Message,
                            WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual);
                    }

                    await Task.CompletedTask;

                    return Json(new
                    {
                        success = true,
                        attachments = TestLibraryDetailViewModelHelper.CreateAttachmentModels(testRun.Attachments)
                    });
                });
            }))!;
        }

        /// <summary>
        /// A GET endpoint where the IDs come from repeated attachmentIds query parameters. It
        /// responds with a zip file instead of JSON.
        /// </summary>
        [HttpGet("details/{id:int}/attachments/download-selected")]
        public async Task<IActionResult> DownloadSelectedTestRunAttachments(
            [FromRoute] int id,
            [FromQuery] int[] attachmentIds)
        {
            return (await DoCallExceptionWrapped(async () =>
            {
                Project? project = this.GetCurrentProject();
                if (project == null)
                {
                    return ProjectNotFound(project);
                }

                User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
                if (user is null)
                {
                    return UserNotFound();
                }

                TestRun? testRun = project.TestRunManager.GetTestRunByID(id);
                if (testRun is null)
                {
                    return TestRunNotFound(id);
                }

                // Non-positive IDs are dropped and duplicates collapse into the set; a null array
                // yields an empty set.
                HashSet<int> selectedAttachmentIds = attachmentIds?
                    .Where(attachmentId => attachmentId > 0)
                    .ToHashSet() ?? new HashSet<int>();

                // The empty-selection check runs before authorization, so it answers 400 even for
                // users who could not read the run.
                if (selectedAttachmentIds.Count <= 0)
                {
                    return BadRequest(WebResources.NoData);
                }

                // Download needs only Read access, and there is no CanEditTestRun check on this
                // path.
                return await this.AuthorizeTestRunAccess(testRun, Operations.Read, async _ =>
                {
                    // Selection is made from this run's own attachments, so IDs belonging to other
                    // runs are ignored. Attachments whose file is null or absent on disk are
                    // skipped without an error.
                    List<(Attachment Attachment, FileInfo File)> files = testRun.Attachments
                        .Where(attachment => selectedAttachmentIds.Contains(attachment.ID))
                        .Select(attachment => new
                        {
                            Attachment = attachment,
                            File = attachment.FilePath
                        })
                        .Where(x => x.File != null! && x.File.Exists)
                        .Select(x => (x.Attachment, x.File))
                        .ToList();

                    // If none of the selected files exist, the result is 400 instead of an empty
                    // archive.
                    if (files.Count <= 0)
                    {
                        return BadRequest(WebResources.NoData);
                    }

                    // This stream is not disposed here because it is handed to File() at the end,
                    // and the file result disposes it after writing the response.
                    MemoryStream zipStream = new();
                    // The comparison ignores case, so "Report.pdf" and "report.pdf" become
                    // distinct entries. This keeps them from overwriting each other when extracted
                    // on a case-insensitive file system.
                    HashSet<string> usedEntryNames = new(StringComparer.OrdinalIgnoreCase);
                    // leaveOpen keeps zipStream usable after the archive is disposed. Disposing
                    // the archive, at the end of this block, writes the zip's central directory,
                    // so it must happen before the stream is rewound and returned.
                    using (ZipArchive archive = new(zipStream, ZipArchiveMode.Create, leaveOpen: true))
                    {
                        foreach ((Attachment attachment, FileInfo file) in files)
                        {
                            // Fastest compression keeps the in-memory build quick; entry names
                            // come from the export file name, not the display name.
                            ZipArchiveEntry entry = archive.CreateEntry(
                                CreateUniqueSelectedTestRunAttachmentZipEntryName(attachment, usedEntryNames),
                                CompressionLevel.Fastest);
                            // Both streams are disposed at the end of each iteration, closing the
                            // entry before the next CreateEntry. In Create mode, ZipArchive allows
                            // only one entry to be open at a time.
                            await using Stream entryStream = entry.Open();
                            await using FileStream attachmentStream = file.OpenRead();
                            await attachmentStream.CopyToAsync(entryStream);
                        }
                    }

                    // The stream is at its end after writing, so it is rewound for the response to
                    // send the whole archive.
                    zipStream.Position = 0;
                    // The download name combines the run's name, its ID and the lower-cased
                    // localized word for attachments. It is sanitized because the run name may
                    // contain characters that are invalid in file names.
                    string archiveName = SybeNixStringHelper.MakeValidFileName(
                        $"{testRun.Name} {testRun.ID} - {WebUiRes.UiAttachments_2C7A4201.ToLower(CultureInfo.CurrentUICulture)}.zip");

                    return File(zipStream, "application/zip", archiveName);
                });
            }))!;
        }

        /// <summary>
        /// Works the same way as the method above: it sanitizes the name, falls back to
        /// "attachment-{ID}", and adds " (n)" before the extension until the shared set accepts it.
        /// The only difference is that the name is taken from the attachment's export file name.
        /// </summary>
        private static string CreateUniqueSelectedTestRunAttachmentZipEntryName(Attachment attachment, HashSet<string> usedEntryNames)
        {
            string entryName = SybeNixStringHelper.MakeValidFileName(attachment.GetExportFileName());
            if (string.IsNullOrWhiteSpace(entryName))
            {
                entryName = $"attachment-{attachment.ID}";
            }

            string extension = Path.GetExtension(entryName);
            string baseName = !string.IsNullOrWhiteSpace(extension)
                ? entryName[..^extension.Length]
                : entryName;

            if (string.IsNullOrWhiteSpace(baseName))
            {
                baseName = $"attachment-{attachment.ID}";
            }

            string candidateEntryName = entryName;
            int suffix = 2;

            while (!usedEntryNames.Add(candidateEntryName))
            {
                candidateEntryName = $"{baseName} ({suffix}){extension}";
                suffix++;
            }

            return candidateEntryName;
        }

        /// <summary>
        /// Converts a failed PlanningAttachments result into a response. Denied becomes HTTP
        /// forbidden and the rest become JSON with success false. InvalidFile keeps the service's
        /// own message when it is non-blank; otherwise it and InvalidInput use invalidInputMessage.
        /// Any other code gets the generic invalid-item text. The guarded InvalidFile arm must stay
        /// above the combined arm, or its message would never be used.
        /// </summary>
        private IActionResult TestRunAttachmentError(
            PlanningAttachmentCode code,
            string message,
            string invalidInputMessage)
            =>
                code switch
                {
                    PlanningAttachmentCode.Denied => HttpForbiddenResult(),
                    PlanningAttachmentCode.TargetNotFound => Json(new
                    {
                        success = false,
                        message = WebUiRes.UiTheTestRunWasNotFound_EBEACF31
                    }),
                    PlanningAttachmentCode.AttachmentNotFound => Json(new
                    {
                        success = false,
                        message = WebUiRes.UiTheAttachmentWasNotFound_22585B02
                    }),
                    PlanningAttachmentCode.InvalidFile when !string.IsNullOrWhiteSpace(message) => Json(new
                    {
                        success = false,
                        message = message
                    }),
                    PlanningAttachmentCode.InvalidFile or PlanningAttachmentCode.InvalidInput => Json(new
                    {
                        success = false,
                        message = invalidInputMessage
                    }),
                    _ => Json(new
                    {
                        success = false,
                        message = WebUiRes.UiTheItemTypeIsInvalid_0F09AD48
                    })
                };
    }
}
