namespace SybeNix.Runtime.Code.BusinessLogic.Attributes;

public static class AttributeExtensions
{
    extension(IAttributeAware aa)
    {
        public string? GetAttributeValueOrDefault(string attributeName, string? fallBack = null)
        {
            // Inherited attributes are included; a found attribute with a null Value returns null,
            // not the fallback.
            Attribute? attribute = aa.GetAttribute(attributeName, true);
            if (attribute != null)
            {
                return attribute.Value;
            }

            return fallBack;
        }
    }
}
