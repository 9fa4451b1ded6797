/*
 * Holds the nested data types of the test library controller. These are a context record for
 * attachment reports that can carry an early action result, a runtime report context, and result
 * objects for batch actions and variant preset application. It also holds the request shape for
 * versioned test case saves, which is an ordered array of action/payload operations.
 */
using System.IO.Compression;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using NToastNotify;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.RuntimeClientServerShared;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed partial class TestLibraryController : Code.Http.ProjectMvcBaseController
    {
        private sealed partial record AttachmentReportContext(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project? Project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User? User,
            SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit? TestUnit,
            SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase? TestCase,
            IActionResult? Result)
        {
            /// <summary>
            /// Sets every entity slot to null, so the record carries only the given result.
            /// </summary>
            public AttachmentReportContext(IActionResult? result)
                : this(null, null, null, null, result)
            {
            }
        }

        private sealed record TestLibraryRuntimeReportContext(
            SybeNix.Runtime.Code.BusinessLogic.Permissions.IPermittableObject ScopeObject,
            string Category,
            string Title,
            string BackAction,
            int BackId,
            int? VariantId);

        private sealed class TestLibraryBatchActionResult
        {
            public bool IsSuccess { get; init; }
            public string Message { get; init; } = string.Empty;
            /// <summary>
            /// Init-only, so it stays null unless the creating code sets it.
            /// </summary>
            public Guid? TrashEntryId { get; init; }
        }

        private sealed class TestLibraryCaseVariantPresetApplyResult
        {
            /// <summary>
            /// The private init setters mean callers can only build instances through the Success
            /// and Error factories.
            /// </summary>
            public bool IsSuccess { get; private init; }
            public int CreatedVariantCount { get; private init; }
            public string Message { get; private init; } = string.Empty;

            public static TestLibraryCaseVariantPresetApplyResult Success(
                int createdVariantCount,
                string message)
                => new()
                {
                    IsSuccess = true,
                    CreatedVariantCount = createdVariantCount,
                    Message = message
                };

            /// <summary>
            /// CreatedVariantCount keeps its default of 0 on the error path.
            /// </summary>
            public static TestLibraryCaseVariantPresetApplyResult Error(string message)
                => new()
                {
                    IsSuccess = false,
                    Message = message
                };
        }

        public sealed class VersionedCaseSaveRequest
        {
            public string OperationID { get; set; } = "";

            public int TestCaseID { get; set; }

            public string? ExpectedHead { get; set; }

            /// <summary>
            /// Defaults to an empty array, so a request that omits the field yields zero operations
            /// instead of null.
            /// </summary>
            public VersionedCaseSaveOperation[] Operations { get; set; } = Array.Empty<VersionedCaseSaveOperation>();
        }

        public sealed class VersionedCaseSaveOperation
        {
            public string Action { get; set; } = "";

            /// <summary>
            /// An untyped JSON object whose properties are read at run time; it defaults to an
            /// empty object when omitted.
            /// </summary>
            public JObject Payload { get; set; } = new JObject();
        }
    }
}
