/*
 * Holds a set of users and derives two views from whichever users it contains when a property is
 * read: the number of distinct UI category names, and a new collection of each user's
 * project-settings grid provider. Neither result is cached, so each read walks the current
 * contents again. Only the group-aware constructor assigns UserGroup.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    public class UserCollection : DBObjectCollectionBase<User>
    {
        #region Construction

        public UserCollection()
            : base()
        { }

        public UserCollection(IEnumerable<User> collection)
            : base(collection, true)
        { }

        public UserCollection(UserGroup userGroup, IEnumerable<User> collection)
            : base(collection, true)
        {
            // This is the only place UserGroup is assigned, so collections built with the other
            // two constructors leave it null.
            this.UserGroup = userGroup;
        }

        #endregion
                
        #region public int CategoryCount
        public int CategoryCount
        {
            get
            {
                // Names are lower-cased before being added to the set, so categories "Standard",
                // "standard" and "Admin" count as 2, not 3.
                var cats = new HashSet<string>();
                foreach (User user in this)
                {
                    cats.Add(user.UICategoryName.ToLowerInvariant());
                }
                return cats.Count;
            }
        }
        #endregion

        #region public UserGroup UserGroup
        public UserGroup UserGroup { get; private set; }
        #endregion
        #region public UserProjectSettingsPropertyGridProviderCollection ProjectSettingsPropertyGridProviders
        public UserProjectSettingsPropertyGridProviderCollection ProjectSettingsPropertyGridProviders
        {
            get
            {
                // A new collection is built on every read, with one Add per user in enumeration
                // order.
                var ret = new UserProjectSettingsPropertyGridProviderCollection();
                foreach (User user in this)
                {
                    ret.Add(user.ProjectSettings.PropertyGridProvider);
                }
                return ret;
            }
        }

        #endregion
    }
}
