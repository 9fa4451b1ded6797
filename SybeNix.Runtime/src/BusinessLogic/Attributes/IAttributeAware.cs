/*
 * Object carrying attributes in a tree: it exposes its parent and children, its own, promoted and
 * cumulated attributes, and the default attribute styles it gives child elements and applies to
 * itself. A separate call stores the default style for child elements.
 */
using System;
using System.ComponentModel;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public interface IAttributeAware
    {
        int ID { get; }
        string Type { get; }
        int Hash { get; }
        Code.BusinessLogic.Projects.Project Project { get; }
        AttributeCollection Attributes { get; }
        AttributeCollection PromotedAttributes { get; }
        AttributeCollection PromotedAttributesDeep { get; }
        AttributeCollection CumulatedEffectiveAttributes { get; }
        IAttributeAware ParentAttributeAware { get; }
        IAttributeAware[] ChildAttributeAwares { get; }
        bool CanStore { get; }
        /// <summary>
        /// Three lookups: by style field, by name within a style field, or by name with inheritance
        /// optional.
        /// </summary>
        Attribute GetAttribute(AttributeStyleField field);
        Attribute GetAttribute(string attributeName, AttributeStyleField field);
        Attribute GetAttribute(string attributeName, bool inheritedToo);
        void StoreIfEmpty(DBObjectStoreOptions storeOptions = null);
        void DeleteAllAttributes();
        AttributeStyle DefaultAttributeStyleForChildElements { get; set; }
        AttributeStyle AlternativeDefaultAttributeStyleForChildElements { get; set; }
        AttributeStyle EffectiveDefaultAttributeStyleForThisElement { get; }
        AttributeStyle AlternativeEffectiveDefaultAttributeStyleForThisElement { get; }
        void StoreDefaultAttributeStyleForChildElements();
    }
}
