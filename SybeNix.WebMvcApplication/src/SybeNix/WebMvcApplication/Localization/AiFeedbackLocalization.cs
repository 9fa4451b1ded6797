/*
 * Supplies the texts of the feedback control for AI answers: fixed captions as static getters,
 * plus Reason, which maps an AiFeedbackReason value to its label. All texts come from WorkflowText
 * members with the AiFeedback_ prefix, and the class keeps no state.
 */
using System.Resources;
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Localization
{
    /// <summary>
    /// Stellt statische Texte für Rückmeldungen zu KI-Antworten bereit.
    /// </summary>
    public static class AiFeedbackLocalization
    {
        /// <summary>
        /// Plain getters: each read fetches the current text from WorkflowText, with no caching.
        /// </summary>
        public static string Helpful { get { return WorkflowText.AiFeedback_Helpful; } }
        public static string NotHelpful { get { return WorkflowText.AiFeedback_NotHelpful; } }
        public static string Prompt { get { return WorkflowText.AiFeedback_Prompt; } }
        public static string WhyNotHelpful { get { return WorkflowText.AiFeedback_WhyNotHelpful; } }
        public static string ChooseReason { get { return WorkflowText.AiFeedback_ChooseReason; } }
        public static string Saved { get { return WorkflowText.AiFeedback_Saved; } }
        public static string Removed { get { return WorkflowText.AiFeedback_Removed; } }
        public static string Privacy { get { return WorkflowText.AiFeedback_Privacy; } }
        public static string Invalid { get { return WorkflowText.AiFeedback_Invalid; } }
        public static string SaveFailed { get { return WorkflowText.AiFeedback_SaveFailed; } }
        public static string Cancel { get { return WorkflowText.AiFeedback_Cancel; } }

        /// <summary>
        /// Each of the eight named reasons has its own resource, and every case returns directly,
        /// so none falls through to another label. For example, AiFeedbackReason.TooVerbose yields
        /// AiFeedback_Reason_TooVerbose.
        /// </summary>
        public static string Reason(AiFeedbackReason reason)
        {
            switch (reason)
            {
                case AiFeedbackReason.Misunderstood: return WorkflowText.AiFeedback_Reason_Misunderstood;
                case AiFeedbackReason.WrongScope: return WorkflowText.AiFeedback_Reason_WrongScope;
                case AiFeedbackReason.Incomplete: return WorkflowText.AiFeedback_Reason_Incomplete;
                case AiFeedbackReason.UnsuitableSource: return WorkflowText.AiFeedback_Reason_UnsuitableSource;
                case AiFeedbackReason.Overstated: return WorkflowText.AiFeedback_Reason_Overstated;
                case AiFeedbackReason.TooVerbose: return WorkflowText.AiFeedback_Reason_TooVerbose;
                case AiFeedbackReason.ActionFailed: return WorkflowText.AiFeedback_Reason_ActionFailed;
                case AiFeedbackReason.Other: return WorkflowText.AiFeedback_Reason_Other;
                // Any value not listed above, including an integer cast such as
                // (AiFeedbackReason)99, gets the general AiFeedback_Reason text instead of an
                // exception, so a new reason without its own case still shows this generic label.
                default: return WorkflowText.AiFeedback_Reason;
            }
        }
    }
}
