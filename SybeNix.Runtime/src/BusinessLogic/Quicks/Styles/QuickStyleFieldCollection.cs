using System.Collections.Generic;
using System.Linq;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    /// <summary>
    /// A collection of Quick Style Fields.
    /// </summary>
    public class QuickStyleFieldCollection : DBObjectCollectionBase<QuickStyleField>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public QuickStyleFieldCollection()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="collection">The collection to copy from.</param>
        public QuickStyleFieldCollection(IEnumerable<QuickStyleField> collection)
            : base(collection, true)
        {
            // Fields are kept in OrderPosition order so that iteration follows the configured
            // field order; the comparison treats equal positions as ties.
            Sort((a, b) => a.OrderPosition.CompareTo(b.OrderPosition));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The Quick Style that owns the field collection.</param>
        /// <param name="collection">The collection to copy from.</param>
        public QuickStyleFieldCollection(QuickStyle owner, IEnumerable<QuickStyleField> collection)
            : base(collection, true)
        {
            // Owner is set before sorting; it is the only value this constructor adds over the
            // owner-less one.
            Owner = owner;
            Sort((a, b) => a.OrderPosition.CompareTo(b.OrderPosition));
        }

        /// <summary>
        /// Gets the Quick Style that owns the field collection.
        /// </summary>
        public QuickStyle Owner { get; }

        /// <summary>
        /// Gets the Quick Style for the given name.
        /// </summary>
        /// <returns>QuickStyleField</returns>
        public QuickStyleField GetQuickStyleFieldByName(string name)
        {
            // The name match ignores case and returns the first hit, so two fields whose names
            // differ only by case resolve to whichever sorts first; an unknown name yields null.
            return this.FirstOrDefault(field => field.Name.EqualsNoCase(name));
        }
    }
}
