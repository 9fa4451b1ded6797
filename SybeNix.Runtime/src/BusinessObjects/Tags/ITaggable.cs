using System;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.Tags
{
    /// <summary>
    /// Defines an interface for elements that may be tagged with tags.
    /// </summary>
    public interface ITaggable
    {
        #region Properties (5)


        /// <summary>
        /// ID.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Returns a string identifying the type, where
        /// type-strings must match with database tablenames.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Returns links to the project in which the element resides.
        /// </summary>
        /// <remarks>
        /// The project might be referred to / be dependent on parent props, thus its use
        /// could degrade performance.
        /// </remarks>
        Project Project { get; }

        /// <summary>
        /// Returns a collection of tags.
        /// </summary>
        TagCollection Tags { get; }
        #endregion Properties
    }
}
