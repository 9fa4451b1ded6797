namespace Ralvenor.VoyagerLibrary.Core.Data.Caching
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Includes information about a specific cache. 
    /// </summary>
    public sealed class DataCacheInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="usage">
        /// The cache usage.
        /// </param>
        /// <param name="tag">
        /// The cache tag.
        /// </param>
        /// <param name="relatedObjectNames">
        /// The names of related objects.
        /// </param>
        public DataCacheInformation(DataCacheUsage usage, object tag, params string[] relatedObjectNames)
        {
            this.Usage = usage;
            // A null or empty names array gives an empty list, so RelatedObjectNames is never
            // null. The list is a copy of the caller's array.
            this.RelatedObjectNames = relatedObjectNames != null && relatedObjectNames.Length > 0
                                          ? new List<string>(relatedObjectNames.ToList())
                                          : new List<string>();
            this.Tag = tag;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        public DataCacheInformation()
            : this(DataCacheUsage.Default, (string[])null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="usage">
        /// The cache usage.
        /// </param>
        public DataCacheInformation(DataCacheUsage usage)
            : this(usage, (string[])null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="relatedObjectNames">
        /// The related object names.
        /// </param>
        public DataCacheInformation(params string[] relatedObjectNames)
            : this(DataCacheUsage.Default, relatedObjectNames)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="tag">
        /// The cache tag.
        /// </param>
        public DataCacheInformation(object tag)
            : this(DataCacheUsage.Default, tag, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="usage">
        /// The cache usage.
        /// </param>
        /// <param name="tag">
        /// The cache tag.
        /// </param>
        public DataCacheInformation(DataCacheUsage usage, object tag)
            : this(usage, tag, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <param name="relatedObjectNames">
        /// The names of related objects.
        /// </param>
        public DataCacheInformation(object tag, params string[] relatedObjectNames)
            : this(DataCacheUsage.Default, tag, relatedObjectNames)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheInformation"/> class.
        /// </summary>
        /// <param name="usage">
        /// The cache usage.
        /// </param>
        /// <param name="relatedObjectNames">
        /// The names of related objects.
        /// </param>
        public DataCacheInformation(DataCacheUsage usage, params string[] relatedObjectNames)
            : this(usage, null, relatedObjectNames)
        {
        }

        /// <summary>
        /// Reads live data (bypassing the cache) of the named objects.
        /// </summary>
        public static DataCacheInformation OnlyLive(params string[] relatedObjectNames) =>
            new DataCacheInformation(DataCacheUsage.BypassCache, relatedObjectNames);

        /// <summary>
        /// Gets the related object names. The main object name is
        /// expected to be in the 'CommandText' property of a DataTable.
        /// </summary>
        /// <value>
        /// The names of related objects.
        /// </value>
        public List<string> RelatedObjectNames { get; }

        /// <summary>
        /// Gets the cache usage option.
        /// </summary>
        /// <value>
        /// The cache usage option.
        /// </value>
        public DataCacheUsage Usage { get; }

        /// <summary>
        /// Gets the optional tag object.
        /// </summary>
        /// <value>
        /// The cache tag object.
        /// </value>
        public object Tag
        {
            // The setter is private and no member shown here sets it, so the tag is fixed once the
            // constructor has run.
            get; private set;
        }
    }
}
