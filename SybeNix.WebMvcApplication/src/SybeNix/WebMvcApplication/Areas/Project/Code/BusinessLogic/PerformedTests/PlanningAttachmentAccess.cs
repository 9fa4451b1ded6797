/*
 * Defines the owner kinds an attachment can belong to, and the records that carry an attachment
 * check or change back to callers. Each record pairs a status code with the resolved owner and
 * attachment, plus a message.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public static class PlanningAttachmentOwnerKinds
{
   public const string TestContainer = "test-container";

   public const string TestPlan = "test-plan";

   public const string TestRun = "test-run";

   public const string PlannedTestCase = "planned-test-case";

   /// <summary>
   /// Trims and lowercases the input, then maps a canonical kind or its short alias to the
   /// canonical kind, so " Plan " gives "test-plan". Null, blank or unknown input gives null.
   /// </summary>
   public static string? Normalize(string? value)
   {
      return value?.Trim().ToLowerInvariant() switch
      {
         TestContainer or "container" => TestContainer,
         TestPlan or "plan" => TestPlan,
         TestRun or "run" => TestRun,
         PlannedTestCase or "planned-case" => PlannedTestCase,
         _ => null
      };
   }

   /// <summary>
   /// Lists the four canonical kinds without aliases, built once and shared by every access.
   /// </summary>
   public static IReadOnlyList<string> All { get; } = [TestContainer, TestPlan, TestRun, PlannedTestCase];
}

public sealed record PlanningAttachmentOwner(
   string Kind,
   DBObjectBase Item,
   IAttachmentAware AttachmentAware,
   string Title,
   string Path,
   string Url);

public sealed record PlanningAttachmentValidation(
   PlanningAttachmentCode Code,
   PlanningAttachmentOwner? Owner,
   Attachment? Attachment,
   string Message)
{
   public bool IsSuccess => Code == PlanningAttachmentCode.Succeeded;
}

/// <summary>
/// Changed is separate from Code, so a successful call can still report that nothing was changed.
/// </summary>
public sealed record PlanningAttachmentMutationResult(
   PlanningAttachmentCode Code,
   PlanningAttachmentOwner? Owner,
   Attachment? Attachment,
   string Message,
   bool Changed)
{
   public bool IsSuccess => Code == PlanningAttachmentCode.Succeeded;
}
