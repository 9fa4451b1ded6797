#pragma warning disable SA1649

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>Describes the result of one derived-library structure command.</summary>
/// <typeparam name="T">The stable structure item type returned to the caller.</typeparam>
/// <param name="Code">The derived-library result code.</param>
/// <param name="Item">The stable result item, when available.</param>
public sealed record TestLibraryStructureResult<T>(
    TestLibraryStructureCode Code,
    T? Item)
    where T : class
{
    /// <summary>
    /// Gets the optional trash entry created by the structure command.
    /// </summary>
    public Guid? TrashEntryId
    {
        // Only an init accessor, so a trash entry can be attached at construction or through a
        // with-expression, never changed afterwards; every factory leaves it null.
        get;
        init;
    }

    /// <summary>Creates a successful result.</summary>
    /// <param name="item">The stable result item.</param>
    /// <returns>A successful result instance.</returns>
    public static TestLibraryStructureResult<T> Succeeded(T item)
    {
        // Success and no-change are the only outcomes that carry an item, so callers may read Item
        // without a null check only after testing for these two codes.
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.Succeeded,
            item);
    }

    /// <summary>Creates a result for an accepted command without content change.</summary>
    /// <param name="item">The resolved stable result item.</param>
    /// <returns>A no-effect result instance.</returns>
    public static TestLibraryStructureResult<T> Unchanged(T item)
    {
        // Callers should treat this like success for display, since the item is resolved, but
        // should not assume any content or trash entry was written.
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.Unchanged,
            item);
    }

    /// <summary>Creates a denied access result.</summary>
    /// <returns>A denied access result instance.</returns>
    public static TestLibraryStructureResult<T> Denied()
    {
        // Failure results pass a null item; the class constraint on T is what lets null stand for
        // an absent reference.
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.Denied,
            null);
    }

    /// <summary>Creates an invalid target result.</summary>
    /// <returns>An invalid target result instance.</returns>
    public static TestLibraryStructureResult<T> InvalidTarget()
    {
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.InvalidTarget,
            null);
    }

    /// <summary>Creates a referenced delete result.</summary>
    /// <returns>A referenced result instance.</returns>
    public static TestLibraryStructureResult<T> Referenced()
    {
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.Referenced,
            null);
    }

    /// <summary>Creates an execution failure result.</summary>
    /// <returns>An execution failure result instance.</returns>
    public static TestLibraryStructureResult<T> ExecutionFailed()
    {
        return new TestLibraryStructureResult<T>(
            TestLibraryStructureCode.ExecutionFailed,
            null);
    }
}
