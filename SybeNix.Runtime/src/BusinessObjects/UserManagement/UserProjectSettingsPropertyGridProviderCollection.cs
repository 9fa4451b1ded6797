using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
  /// <summary>
  /// UserProjectSettingsPropertyGridProviderCollection
  /// </summary>
  public class UserProjectSettingsPropertyGridProviderCollection : List<UserProjectSettingsPropertyGridProvider>
  {
    /// <summary>
    /// Initializes a new instance of the UserProjectSettingsPropertyGridProviderCollection class.
    /// </summary>
    public UserProjectSettingsPropertyGridProviderCollection()
    {
    }

    /// <summary>
    /// Initialisiert eine neue Instance der UserProjectSettingsPropertyGridProviderCollection-Klasse.
    /// </summary>
    /// <param name="collection">Initialisierungsobjekt</param>
    public UserProjectSettingsPropertyGridProviderCollection(IEnumerable<UserProjectSettingsPropertyGridProvider> collection)
    {
      // A null collection gives an empty list instead of an exception.
      if (collection != null)
      {
        AddRange(collection);

        // Nur wenn mehr als ein Element enthalten ist und dieses das entspr. Interface implementiert wird der 
        // Ascending Sort ausgeführt.
        if (Count > 1)
        {
          // Only the first element is checked. List.Sort fails at run time when the elements
          // cannot be compared, so without a comparable first element the input order is kept.
          if ((this[0] as System.IComparable != null) || (this[0] as System.IComparable<UserProjectSettingsPropertyGridProvider> != null))
          {
            Sort();
          }
        }
      }
    }
  }
}
