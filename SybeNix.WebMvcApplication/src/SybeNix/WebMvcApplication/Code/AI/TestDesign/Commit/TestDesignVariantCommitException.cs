namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

/// <summary>
/// Represents a deterministic commit failure carrying a safe error code.
/// </summary>
public sealed class TestDesignVariantCommitException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TestDesignVariantCommitException"/> class.
    /// </summary>
    /// <param name="code">Classified commit error.</param>
    /// <param name="innerException">Optional original infrastructure failure.</param>
    public TestDesignVariantCommitException(
        TestDesignVariantCommitErrorCode code,
        Exception? innerException = null)
        : base(null, innerException)
    {
        // The base message is null, so callers must classify the failure by this code rather than
        // by the message text; any infrastructure cause is kept only as the inner exception.
        Code = code;
    }

    /// <summary>
    /// Gets the safe commit error code.
    /// </summary>
    public TestDesignVariantCommitErrorCode Code { get; }
}
