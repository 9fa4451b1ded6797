/*
 * Extension members for any IAttributeAware: a unique ID taken from the object when it is a
 * DBObjectBase (Guid.Empty otherwise), and a value lookup with a fallback.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Attributes;

public static class AttributeExtensions
{
    extension(IAttributeAware aa)
    {
        /// <summary>
        /// The unique ID of the database object that carries the attributes.
        /// </summary>
        public Guid UniqueID => (aa as Base.DBObjectBase)?.UniqueID ?? Guid.Empty;

        public AttributeCollection CumulatedEffectiveAttributes => aa.CumulatedEffectiveAttributes;

        // Searches inherited attributes too. The fallback is used only when no attribute is found,
        // so a found attribute whose value is null returns null.
        public string? GetAttributeValueOrDefault(string attributeName, string? fallBack = null)
        {
            Attribute? attribute = aa.GetAttribute(attributeName, true);
            if (attribute != null)
            {
                return attribute.Value;
            }

            return fallBack;
        }
    }
}
