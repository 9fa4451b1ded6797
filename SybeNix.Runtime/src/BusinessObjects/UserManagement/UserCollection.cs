/*
 * Holds User objects, optionally tied to a UserGroup, and derives summary values from its current
 * members each time a property is read. It counts distinct UI categories without regard to case
 * and gathers each user's project-settings property grid provider into a new collection, caching
 * neither result.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
    using System.Collections.Generic;
    using SybeNix.Runtime.Code.BusinessObjects.Base;

    public class UserCollection : DBObjectCollectionBase<User>
    {
        #region Konstruktoren

        public UserCollection()
        {
        }

        public UserCollection(IEnumerable<User> collection)
            : base(collection)
        {
        }

        public UserCollection(UserGroup userGroup, IEnumerable<User> collection)
            : base(collection)
        {
            // Only this constructor assigns UserGroup, so the other two leave it null.
            this.UserGroup = userGroup;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Liefert die Anzahl der verschiedenen UI-Kategorien, in die die Benutzer der Auflistung eingeteilt sind.
        /// </summary>
        public int CategoryCount
        {
            get
            {
                HashSet<string> categories = new HashSet<string>();
                foreach (var user in this)
                {
                    // Invariant lower-casing merges categories that differ only in case: users in
                    // "Admin", "admin" and "Guest" give a count of 2.
                    categories.Add(user.UICategoryName.ToLowerInvariant());
                }
                return categories.Count;
            }
        }

        public UserGroup UserGroup { get; private set; }

        public UserProjectSettingsPropertyGridProviderCollection ProjectSettingsPropertyGridProviders
        {
            get
            {
                // A new collection is built on every read, with one Add per user in enumeration
                // order.
                UserProjectSettingsPropertyGridProviderCollection result = new UserProjectSettingsPropertyGridProviderCollection();
                foreach (var user in this)
                {
                    result.Add(user.ProjectSettings.PropertyGridProvider);
                }
                return result;
            }
        }

        #endregion
    }
}
