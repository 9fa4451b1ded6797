/*
 * Pairs a defect field definition with the bug-entering field info it comes from, as one
 * value-compared record.
 */
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker {
  internal sealed record DefectConfiguredField(
    DefectFieldDefinition Definition,
    ConfigureBugEnteringFieldInfo Source);
  }
