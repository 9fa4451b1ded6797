/*
 * Provides two test data tools. The matrix tool returns either the data context of one test case
 * or a preview for the chosen value ids. The data-set tool covers list, read, save, delete,
 * binding, preview, apply, unbind, workbook export and workbook import preview. Write operations
 * and import preview pass demo, capability and confirmation gates before the operation switch
 * runs. Domain and workbook failures are converted to AiActionException codes.
 */
using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    private static JObject TestDataMatrix(McpAccessContext context, JObject arguments)
    {
        EnsureOnly(arguments, ["operation", "testCaseId", "valueIds"]);
        McpProjectAccessContext access = context.ProjectAccess;
        // "testCaseId" is required. An id that matches no test case in the project is reported as
        // a scope mismatch.
        var testCase = access.Project.TestCaseManager.GetTestCaseByID(arguments["testCaseId"]!.Value<int>())
                       ?? throw new AiActionException(AiActionErrorCode.ProjectScopeMismatch);
        var service = new TestDataMatrixService();
        string operation = arguments["operation"]!.Value<string>();
        // Only "context" is special-cased; any other operation value, including a misspelled one,
        // falls through to the preview.
        if (operation == "context")
        {
            return JObject.FromObject(service.GetContext(access.Project, access.User, testCase) ??
                                      throw new AiActionException(AiActionErrorCode.ProjectScopeMismatch));
        }

        // Without "valueIds", the preview runs with an empty selection.
        var projection = service.Preview(access.Project, access.User, testCase,
            arguments["valueIds"]?.ToObject<int[]>() ?? []);
        // The projection's status code is checked before the projection is serialized.
        TestDataMatrixApiContract.EnsureSuccess(projection.Code);
        return JObject.FromObject(projection);
    }

    private JObject TestDataSetCall(McpAccessContext context, JObject args, string operation)
    {
        // Guid.Parse throws FormatException on malformed text. The workbook catch below handles
        // that exception, so a bad id is reported with the "Workbook_Invalid" message.
        Guid Id(string key) => Guid.Parse(args.Value<string>(key)!);
        string Revision() => args.Value<string>("expectedRevision")!;
        McpProjectAccessContext access = context.ProjectAccess;
        var http = _httpAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        // An operation counts as a write when its "project.test-data-set." capability name is in
        // the Writes set. For example, "delete" is checked as "project.test-data-set.delete".
        bool writes = RuntimeWebMain.AI.Capabilities.TestDataSetCapabilities.Writes.Contains($"project.test-data-set.{operation}");
        // Shared demo visitors are refused both writes and import preview. The check blocks
        // synchronously on the async call.
        if (writes || operation == "import_preview")
        {
            if (SybeNix.WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult())
                throw new AiActionException(AiActionErrorCode.CapabilityForbidden);
        }

        if (writes)
        {
            // The capability must be granted to this context, and "confirmed" must be exactly
            // true; a missing or null flag is refused.
            if (!context.CanWriteCapability("project.test-data-set." + operation))
                throw new AiActionException(AiActionErrorCode.CapabilityNotGranted);
            if (args.Value<bool?>("confirmed") != true) throw new AiActionException(AiActionErrorCode.CapabilityUnavailable);
        }

        // A new service is created for each call, bound to the resolved project and user.
        var service = new TestDataSetService(access.Project, access.User);
        try
        {
            switch (operation)
            {
                case "list": return new JObject { ["items"] = JArray.FromObject(service.List()) };
                case "read": return JObject.FromObject(service.Get(Id("dataSetId")));
                case "save":
                    return JObject.FromObject(service.Save(args["data"]!.ToObject<TestDataSet>()!, Revision()));
                case "delete":
                    service.Delete(Id("dataSetId"), Revision());
                    return new JObject { ["deleted"] = true };
                // When the variant has no binding, an explicit JSON null is returned rather than
                // omitting the key.
                case "binding":
                    return new JObject
                    {
                        ["binding"] = service.GetBinding(args.Value<int>("variantId")) is { } b
                            ? JObject.FromObject(b) : JValue.CreateNull()
                    };
                case "preview":
                    return JObject.FromObject(service.Preview(args.Value<int>("variantId"), Id("dataSetId"),
                        Id("rowId")));
                case "apply":
                    return JObject.FromObject(service.Apply(args.Value<int>("variantId"), Id("dataSetId"),
                        Id("rowId"), args.Value<string>("expectedFingerprint")!));
                case "unbind":
                    service.Unbind(args.Value<int>("variantId"), args.Value<string>("expectedFingerprint")!);
                    return new JObject { ["unbound"] = true };
                // The workbook bytes are returned inline as base64 under a fixed file name and the
                // spreadsheet MIME type.
                case "export":
                    byte[] workbook = TestDataWorkbook.Export(service.Get(Id("dataSetId")));
                    return new JObject
                    {
                        ["fileName"] = "test-data.xlsx",
                        ["mimeType"] =
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                        ["contentBase64"] = Convert.ToBase64String(workbook)
                    };
                case "import_preview":
                    var set = service.Get(Id("dataSetId"));
                    // Reading the workbook requires read permission on the set's test unit,
                    // checked with its children. A missing unit is treated as forbidden.
                    var unit = access.Project.TestUnitManager.GetTestUnitByID(set.TestUnitId);
                    if (unit == null || !access.Project.ObjectPermissionManager.HasUserPermissionOnObject(
                            access.User, unit, Runtime.Code.BusinessLogic.Permissions
                                .AllowedObjectPermissions.Read,
                            Runtime.Code.BusinessLogic.Permissions.ChildCheckMode.CheckChildren))
                        throw new TestDataException("Forbidden");
                    // The revision is compared by exact string equality, and a mismatch is
                    // reported as a concurrency conflict.
                    if (set.Revision != Revision()) throw new TestDataException("Conflict");
                    return JObject.FromObject(TestDataWorkbook.Import(
                        Convert.FromBase64String(args.Value<string>("contentBase64")!), set));
                // Any operation outside the switch is reported as unavailable, not as an invalid
                // parameter.
                default: throw new AiActionException(AiActionErrorCode.CapabilityUnavailable);
            }
        }
        catch (TestDataException exception)
        {
            // "Conflict" and "InUse" share the concurrency code. Codes that are not listed fall
            // back to CapabilityUnavailable.
            AiActionErrorCode code = exception.Code switch
            {
                "Forbidden" => AiActionErrorCode.CapabilityForbidden,
                "NotFound" => AiActionErrorCode.ProjectScopeMismatch,
                "Conflict" or "InUse" => AiActionErrorCode.ConcurrencyConflict,
                _ => AiActionErrorCode.CapabilityUnavailable
            };
            throw new AiActionException(code, exception.Message, exception);
        }
        catch (Exception exception) when (
            exception is TestDataWorkbookException or FormatException or System.IO.InvalidDataException
                or System.Xml.XmlException)
        {
            // A workbook exception supplies its own code. Bad base64, corrupt archives and
            // malformed XML all use "Invalid", so the localized message key is, for example,
            // "Workbook_Invalid".
            var error = exception is TestDataWorkbookException delivery ? delivery.Code : "Invalid";
            throw new AiActionException(AiActionErrorCode.CapabilityUnavailable,
                TestDataSetLocalization.Get("Workbook_" + error), exception);
        }
    }
}
