using System.Globalization;
using System.Resources;
using System.CodeDom.Compiler;

namespace SybeNix.WebMvcApplication.Localization
{
    [GeneratedCode("ResourceGenerator", "1.0")]
    public static class ReleaseEvidenceRes
    {
        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static global::System.Resources.ResourceManager ResourceManager { get; } = new global::System.Resources.ResourceManager("SybeNix.WebMvcApplication.Localization.ReleaseEvidenceRes", typeof(ReleaseEvidenceRes).Assembly);

        public static string Back
        {
            get
            {
                return ResourceManager.GetString("Back", Culture)!;
            }
        }

        public static string Closed
        {
            get
            {
                return ResourceManager.GetString("Closed", Culture)!;
            }
        }

        public static string Comment
        {
            get
            {
                return ResourceManager.GetString("Comment", Culture)!;
            }
        }

        public static string Critical
        {
            get
            {
                return ResourceManager.GetString("Critical", Culture)!;
            }
        }

        public static string Criticality
        {
            get
            {
                return ResourceManager.GetString("Criticality", Culture)!;
            }
        }

        public static string DefectClassificationUnknown
        {
            get
            {
                return ResourceManager.GetString("DefectClassificationUnknown", Culture)!;
            }
        }

        public static string DefectDays
        {
            get
            {
                return ResourceManager.GetString("DefectDays", Culture)!;
            }
        }

        public static string DefectIdentityUnknown
        {
            get
            {
                return ResourceManager.GetString("DefectIdentityUnknown", Culture)!;
            }
        }

        public static string DefectObservationInvalid
        {
            get
            {
                return ResourceManager.GetString("DefectObservationInvalid", Culture)!;
            }
        }

        public static string DefectObservationStale
        {
            get
            {
                return ResourceManager.GetString("DefectObservationStale", Culture)!;
            }
        }

        public static string DefectReferenceChanged
        {
            get
            {
                return ResourceManager.GetString("DefectReferenceChanged", Culture)!;
            }
        }

        public static string Defects
        {
            get
            {
                return ResourceManager.GetString("Defects", Culture)!;
            }
        }

        public static string DefectUnassessed
        {
            get
            {
                return ResourceManager.GetString("DefectUnassessed", Culture)!;
            }
        }

        public static string Edit
        {
            get
            {
                return ResourceManager.GetString("Edit", Culture)!;
            }
        }

        public static string EvidencePolicyMissing
        {
            get
            {
                return ResourceManager.GetString("EvidencePolicyMissing", Culture)!;
            }
        }

        public static string Executions
        {
            get
            {
                return ResourceManager.GetString("Executions", Culture)!;
            }
        }

        public static string ExecutionStale
        {
            get
            {
                return ResourceManager.GetString("ExecutionStale", Culture)!;
            }
        }

        public static string ExecutionTimeInvalid
        {
            get
            {
                return ResourceManager.GetString("ExecutionTimeInvalid", Culture)!;
            }
        }

        public static string ExecutionTimeMissing
        {
            get
            {
                return ResourceManager.GetString("ExecutionTimeMissing", Culture)!;
            }
        }

        public static string Historical
        {
            get
            {
                return ResourceManager.GetString("Historical", Culture)!;
            }
        }

        public static string IdentityUnknown
        {
            get
            {
                return ResourceManager.GetString("IdentityUnknown", Culture)!;
            }
        }

        public static string InvalidObservation
        {
            get
            {
                return ResourceManager.GetString("InvalidObservation", Culture)!;
            }
        }

        public static string InvalidPolicy
        {
            get
            {
                return ResourceManager.GetString("InvalidPolicy", Culture)!;
            }
        }

        public static string InvalidStoredPolicy
        {
            get
            {
                return ResourceManager.GetString("InvalidStoredPolicy", Culture)!;
            }
        }

        public static string LocalState
        {
            get
            {
                return ResourceManager.GetString("LocalState", Culture)!;
            }
        }

        public static string Manual
        {
            get
            {
                return ResourceManager.GetString("Manual", Culture)!;
            }
        }

        public static string Missing
        {
            get
            {
                return ResourceManager.GetString("Missing", Culture)!;
            }
        }

        public static string NoDefects
        {
            get
            {
                return ResourceManager.GetString("NoDefects", Culture)!;
            }
        }

        public static string Noncritical
        {
            get
            {
                return ResourceManager.GetString("Noncritical", Culture)!;
            }
        }

        public static string Observed
        {
            get
            {
                return ResourceManager.GetString("Observed", Culture)!;
            }
        }

        public static string Open
        {
            get
            {
                return ResourceManager.GetString("Open", Culture)!;
            }
        }

        public static string OpenCriticalDefects
        {
            get
            {
                return ResourceManager.GetString("OpenCriticalDefects", Culture)!;
            }
        }

        public static string OpenNoncriticalDefects
        {
            get
            {
                return ResourceManager.GetString("OpenNoncriticalDefects", Culture)!;
            }
        }

        public static string Policy
        {
            get
            {
                return ResourceManager.GetString("Policy", Culture)!;
            }
        }

        public static string PolicyLimit
        {
            get
            {
                return ResourceManager.GetString("PolicyLimit", Culture)!;
            }
        }

        public static string Recorded
        {
            get
            {
                return ResourceManager.GetString("Recorded", Culture)!;
            }
        }

        public static string ReferenceChanged
        {
            get
            {
                return ResourceManager.GetString("ReferenceChanged", Culture)!;
            }
        }

        public static string Reload
        {
            get
            {
                return ResourceManager.GetString("Reload", Culture)!;
            }
        }

        public static string RevisionConflict
        {
            get
            {
                return ResourceManager.GetString("RevisionConflict", Culture)!;
            }
        }

        public static string Save
        {
            get
            {
                return ResourceManager.GetString("Save", Culture)!;
            }
        }

        public static string Saved
        {
            get
            {
                return ResourceManager.GetString("Saved", Culture)!;
            }
        }

        public static string SavePolicy
        {
            get
            {
                return ResourceManager.GetString("SavePolicy", Culture)!;
            }
        }

        public static string State
        {
            get
            {
                return ResourceManager.GetString("State", Culture)!;
            }
        }

        public static string TestDays
        {
            get
            {
                return ResourceManager.GetString("TestDays", Culture)!;
            }
        }

        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", Culture)!;
            }
        }

        public static string Unavailable
        {
            get
            {
                return ResourceManager.GetString("Unavailable", Culture)!;
            }
        }

        public static string Unknown
        {
            get
            {
                return ResourceManager.GetString("Unknown", Culture)!;
            }
        }

        public static string SourceTimeZone
        {
            get
            {
                return ResourceManager.GetString("SourceTimeZone", Culture)!;
            }
        }

        public static string SavedRefreshFailed
        {
            get
            {
                return ResourceManager.GetString("SavedRefreshFailed", Culture)!;
            }
        }

        public static string ActualPeriod
        {
            get
            {
                return ResourceManager.GetString("ActualPeriod", Culture)!;
            }
        }
    }
}
