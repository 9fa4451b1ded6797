using System;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
    /// <summary>
    /// Interface for objects which manage attributes of their own.
    /// Those objects can manage the attributes directly themselves (ObjectAttribute objects),
    /// which is done in Folder objects, or indirect by pointing to some other objects,
    /// which manage these attributes themselves, for example ParentAttributeAware objects. 
    /// </summary>
    public interface IAttributeAware
    {
        #region base features

        int ID { get; }

        string Type { get; }

        /// <summary>
        /// Hash code for configuration "UI relevant values changed" detection
        /// ("dirty" state).
        /// </summary>
        int Hash { get; }

        Project Project { get; }
        AttributeCollection Attributes { get; }
        AttributeCollection PromotedAttributes { get; }
        AttributeCollection PromotedAttributesDeep { get; }
        AttributeCollection CumulatedEffectiveAttributes { get; }
        /// <summary>
        /// Together with ChildAttributeAwares this exposes a hierarchy of attribute-aware objects,
        /// the route by which indirectly managed attributes are reached.
        /// </summary>
        IAttributeAware ParentAttributeAware { get; }
        IAttributeAware[] ChildAttributeAwares { get; }
        int AttributeStyleIDForNewAttributes { get; }

        bool CanStore { get; }

        #endregion

        #region get attributes

        /// <summary>
        /// Gets a directly or indirectly managed Attribute.
        /// </summary>
        Attribute GetAttribute(AttributeStyleField field);
        
        /// <summary>
        /// Gets a directly or indirectly managed Attribute.
        /// </summary>
        Attribute GetAttribute(string attributeName, AttributeStyleField field);

        /// <summary>
        /// Unlike the overloads above, which are documented to return directly or indirectly
        /// managed attributes, this one lets the caller choose through inheritedToo whether
        /// anything beyond the object's own attributes is considered.
        /// </summary>
        Attribute GetAttribute(string attributeName, bool inheritedToo);

        #endregion

        #region commit attributes

        /// <summary>
        /// Stores all attributes managed by this object,
        /// but only if none of them is already stored.
        /// The ProjectManager handles caching and the question
        /// when and how exactly the attributes are stored in most cases.
        /// </summary>
        void StoreIfEmpty();

        void DeleteAllAttributes();

        #endregion
    }
}
