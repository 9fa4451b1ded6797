/*
 * Pairs a create outcome code with the created item; the item is null for every outcome except
 * Created.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryCreateResult<T>(
  TestLibraryCreateCode Code,
  T Item
) where T : class
{
  public static TestLibraryCreateResult<T> Created(T item)
  {
    return new TestLibraryCreateResult<T>(TestLibraryCreateCode.Created, item);
  }

  /// <summary>
  /// Denied and MissingQuickStyle carry no item, so callers must check Code before they read Item.
  /// </summary>
  public static TestLibraryCreateResult<T> Denied()
  {
    return new TestLibraryCreateResult<T>(TestLibraryCreateCode.Denied, null);
  }

  public static TestLibraryCreateResult<T> MissingQuickStyle()
  {
    return new TestLibraryCreateResult<T>(TestLibraryCreateCode.MissingQuickStyle, null);
  }
}
