namespace SybeNix.Runtime.Code.BusinessLogic.Notifications
{
    public enum NotificationKind
    {
        /// <summary>
        /// Explicit numbers keep stored kinds stable; never renumber an existing member.
        /// </summary>
        RunHandedOver         = 1,
        TestCasesAssigned     = 2,
        CommentMentioned      = 3,
        CommentReplied        = 4,
        ReviewAssigned        = 5,
        ReviewStatusChanged   = 6,
        AcceptanceResponded   = 7,
        RequirementTicketConflict = 8,
        CommentAdded          = 9,
        ReminderDue           = 12,
        // Further names of the comment kinds, which the comment mentions and replies use.
        CommentMention        = CommentMentioned,
        CommentReply          = CommentReplied,
        // Further names of the review kinds, which the review mails use.
        ReviewRequested       = ReviewAssigned,
        ReviewResultChanged   = ReviewStatusChanged,
        ItemConflictHighRisk  = 15,
        ItemConflictLowRisk   = 16,
        ItemPendingTooLong    = 17,
        TestRunFinished       = 18,
    }

    /// <summary>
    /// Explicit numbers are persisted; add new targets with fresh values.
    /// </summary>
    public enum NotificationTargetKind
    {
        Run              = 1,
        PlannedCase      = 2,
        TestCase         = 3,
        RequirementChapter = 4,
        TestResult       = 5,
        Release          = 6,
        /// <summary>
        /// The review mails' names of the reviewed object: a requirement chapter, whose owner is notified, and the
        /// other reviewable, a test case.
        /// </summary>
        ObjectOwnedByUser = RequirementChapter,
        RelatedObject    = TestCase,
        Requirement      = 9,
        Requirements     = 10,
        Task             = 11,
        Tasks            = 12,
        SoftwareItem     = 13,
        SoftwareItems    = 14,
        Issue            = 15,
        Issues           = 16,
        Test             = 17,
        Tests            = 18
    }
}
