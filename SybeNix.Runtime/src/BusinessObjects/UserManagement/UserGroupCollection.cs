using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
  /// <summary>
  /// Diese Klasse ist für die Verwaltung von Gruppen verantwortlich.
  /// </summary>
  public class UserGroupCollection : DBObjectCollectionBase<UserGroup>
  {
    /// <summary>
    /// Init
    /// </summary>
    public UserGroupCollection()
    {
    }

    /// <summary>
    /// Init
    /// </summary>
    /// <param name="collection"></param>
    public UserGroupCollection(IEnumerable<UserGroup> collection)
      : base(collection)
    {
    }

    /// <summary>
    /// Anzahl der unterschiedlichen Kategorien (ohne Beachtung der Groß-/Kleinschreibung)
    /// </summary>
    public int CategoryCount
    {
      // Counts category names case-insensitively, so "Test" and "test" count once; an empty
      // collection yields 0.
      get
      {
        HashSet<string> set = new HashSet<string>();

        foreach (UserGroup ug in this)
        {
          // Lower-casing with the invariant culture keeps the count the same whatever the current
          // UI culture is.
          set.Add(ug.UICategoryName.ToLowerInvariant());
        }

        return set.Count;
      }
    }
  }
}
