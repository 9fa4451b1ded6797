using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Modifications;

public static class ObjectModificationExtensions
{
    /// <summary>
    /// Does nothing for a null item or an unloaded project.
    /// </summary>
    public static void CheckReloadIfModified(this DBObjectBase item)
    {
        if (item?.Project is { IsLoaded: true })
        {
            item.Project.ObjectModificationsManager.CheckReload(item);
        }
    }
}

/// <summary>
/// Maintains a project-scoped map of the latest in-memory object mutations.
/// </summary>
public sealed class ObjectModificationsManager(Project project) : DBObjectsManagerBase(project)
{
    // The non-thread-safe dictionary is mutated only by notifications serialized under its
    // private lock. Do not expose it or enumerate it to preserve the locking invariant.
    private readonly Dictionary<string, DateTime> _modifications = new Dictionary<string, DateTime>();

    public void NotifyObjectChanged(DBObjectBase item)
    {
        if (item is not null)
        {
            lock (_modifications)
            {
                string hash = createHash(item);
                // Instances of the same row share one key, so the latest call wins for all of
                // them.
                _modifications[hash] = DateTime.Now;
            }
        }
    }

    public void CheckReload(DBObjectBase item)
    {
        if (ShouldReload(item))
        {
            item.Reload();
        }
    }

    /// <summary>
    /// Unrecorded items compare against MinValue and are never reloaded.
    /// </summary>
    public bool ShouldReload(DBObjectBase item) =>
        item is not null && item.DateModified < getModifiedDate(item);

    private DateTime getModifiedDate(DBObjectBase item)
    {
        var hash = createHash(item);
        lock (_modifications)
        {
            return _modifications.TryGetValue(hash, out var modifiedAt)
                ? modifiedAt
                : DateTime.MinValue;
        }
    }

    /// <summary>
    /// Table "Items" with ID 42 gives "Items-42".
    /// </summary>
    private static string createHash(DBObjectBase item) => $"{item.TableName}-{item.ID}";
}
