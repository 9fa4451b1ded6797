/*
 * Describes one search hit by ID and TableName and loads the matching DBObjectBase through the
 * current project only when a derived value is needed. Path, Name and UniqueID are each computed
 * on first read from that one loaded object and then cached, and Calculate computes Path and Name
 * at once. When the project does not use test variants, a hit on a test case variant shows its
 * parent's path and title instead. ID and TableName have to be set before any derived value is
 * read, because the object is loaded only once.
 */
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;

namespace SybeNix.Runtime.Code.BusinessObjects.Search
{
    public class SearchResultItem : ISearchResultItem
    {
        #region FIelds

        private DBObjectBase _factoredObject;
        /// <summary>
        /// Kept apart from _factoredObject so that a load that returns null is also remembered and
        /// not repeated.
        /// </summary>
        private bool _hasFactoredObject;
        private string _imageKey;
        private string _name;
        private string _path;
        private string _uniqueID;

        #endregion

        #region Properties


        public string Path
        {
            get
            {
                if (_path == null)
                {
                    calculatePath();
                }

                return _path;
            }
        }

        public string Name
        {
            get
            {
                if (_name == null)
                {
                    calculateName();
                }

                return _name;
            }
        }

        public string UserReadableType { get; set; }
        public int ID { get; set; }

        public string UniqueID
        {
            get
            {
                // An empty value also triggers this branch, so an item with no object keeps coming
                // back here, but factorDBObject returns the cached null without loading again.
                if (string.IsNullOrEmpty(_uniqueID))
                {
                    DBObjectBase obj = factorDBObject();
                    _uniqueID = obj == null ? string.Empty : obj.UniqueID.ToString();
                }

                return _uniqueID;
            }
            set
            {
                _uniqueID = value;
            }
        }

        public string TableName { get; set; }
        public string ImagePath { get; set; }

        public string ImageKey
        {
            get
            {
                // A null or empty key falls back to "element", so the getter never returns an
                // empty key.
                return string.IsNullOrEmpty(_imageKey)
                    ? "element"
                    : _imageKey;
            }
            set
            {
                _imageKey = value;
            }
        }

        #endregion

        /// <summary>
        /// Computes both values again and overwrites any cached ones.
        /// </summary>
        public void Calculate()
        {
            calculatePath();
            calculateName();
        }

        private void calculatePath()
        {
            DBObjectBase obj = factorDBObject();
            var visualPathProvider = obj as IVisualPathProvider;
            if (visualPathProvider == null)
            {
                _path = string.Empty;
                return;
            }

            // Variants are shown through their parent only when the project setting turns test
            // variants off; with it on they go through the normal path below.
            if (visualPathProvider is PlannedTestCaseVariant
                || visualPathProvider is TestCaseVariant)
            {
                if (!Host.Current.CurrentProject.Settings.UseTestVariants)
                {
                    // take the parent instead, so we don't see the internal name of the variant
                    var parent
                        = (IVisualPathProvider)((IHierarchy)visualPathProvider)
                            .ParentHierarchyItem;

                    // A variant with no parent gets an empty path instead of failing.
                    _path = parent == null ? string.Empty : parent.FullVisualParentPath;
                    return;
                }
            }

            _path = visualPathProvider.FullVisualParentPath;
        }

        private void calculateName()
        {
            DBObjectBase obj = factorDBObject();
            var nameOwner = obj as ITitle;
            if (nameOwner == null)
            {
                _name = string.Empty;
                return;
            }

            // Mirrors the variant rule in calculatePath, so the name and the path of a hit come
            // from the same object.
            if (nameOwner is PlannedTestCaseVariant
                || nameOwner is TestCaseVariant)
            {
                if (!Host.Current.CurrentProject.Settings.UseTestVariants)
                {
                    // take the parent instead, so we don't see the internal name of the variant
                    var parent
                        = (ITitle)((IHierarchy)nameOwner).ParentHierarchyItem;

                    _name = parent == null ? string.Empty : parent.TitleIntelligent;
                    return;
                }
            }

            _name = nameOwner.TitleIntelligent;
        }

        /// <summary>
        /// Loads by ID and TableName on the first call only; later calls return the same instance
        /// or null, even if ID or TableName have changed since.
        /// </summary>
        public DBObjectBase factorDBObject()
        {
            if (!_hasFactoredObject)
            {
                _hasFactoredObject = true;
                _factoredObject = Host.Current.CurrentProject.LoadDynamicDBObject(ID, TableName);
            }

            return _factoredObject;
        }
    }
}
