// Left out of the build: second copies of types that build elsewhere with all these members, kept beside AiWorkbenchController.cs.
    public enum AiWorkbenchPrepareStatus
    {
        Ready = 1,
        NeedsContext = 2,
        Unavailable = 3
    }
