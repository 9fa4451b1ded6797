/*
 * Builds and shows a two-line, localized explanation of where an attribute value comes from.
 * Describe combines an identity line, from the style field data, with an owner line, from the
 * source kind and owning object. Source supplies the source label. OwnerType finds the owner's
 * readable type by walking the target's parent chain. Show displays the finished text in a modal
 * dialog.
 */
using System.Runtime.CompilerServices;

using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.Main.Helper;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Attributes;

internal static class AttributeProvenancePresentation {
    /// <summary>
    /// Only the exact kinds "inherited" and "default" get their own label; any other value, null
    /// included, is shown as direct.
    /// </summary>
    internal static string Source(AttributeProvenanceMetadata metadata) =>
        metadata.SourceKind switch {
            "inherited" => Resources.AttributeProvenanceInherited,
            "default" => Resources.AttributeProvenanceDefault,
            _ => Resources.AttributeProvenanceDirect,
        };

    internal static string Describe(AttributeProvenanceMetadata metadata, IAttributeAware target) {
        // A field id of 0 means the value is tied to no style field, so the free-text label
        // replaces the whole field description.
        string identity = metadata.AttributeStyleFieldId != 0
                              ? string.Format(
                                  Resources.AttributeIdentityField,
                                  metadata.FieldName ?? Resources.AttributeIdentityMissing,
                                  metadata.AttributeStyleFieldId,
                                  metadata.StyleName ?? Resources.AttributeIdentityMissing,
                                  metadata.StyleId?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "—",
                                  Enum.TryParse(metadata.FieldType, out AttributeStyleFieldType type)
                                      ? StringHelper.GetEnumDescription(type, true)
                                      : Resources.AttributeIdentityMissing)
                              : Resources.AttributeProvenanceFree;
        // The pattern fails for a null id as well as for 0 or a negative id; in those cases only
        // the source label is shown.
        string owner = metadata.OwnerObjectId is > 0
                           ? string.Format(
                               Resources.AttributeProvenanceOwner,
                               Source(metadata),
                               OwnerType(metadata, target),
                               metadata.OwnerObjectId.Value,
                               metadata.Entail ? Resources.SR___Yes : Resources.SR___No)
                           : string.Format(Resources.AttributeProvenanceSource, Source(metadata));

        return identity + Environment.NewLine + owner;
    }

    internal static void Show(IWin32Window owner, string text) {
        using TextBoxForm dialog = new();
        dialog.UseNonProportionalFont = false;
        dialog.PreferredClientSize = new(640, 230);
        dialog.ContentPadding = new(12);
        dialog.Initialize(false, text, Resources.AttributeProvenanceDetails);
        dialog.ShowDialog(owner);
    }

    private static string OwnerType(AttributeProvenanceMetadata metadata, IAttributeAware target) {
        IAttributeAware? current = target;
        // Walks from the target up through its parents; the first object whose ID and Type both
        // match and which is a DBObjectBase gives the type name.
        while (current is not null) {
            if (current.ID == metadata.OwnerObjectId && current.Type == metadata.OwnerObjectType && current is DBObjectBase dbObject) {
                return dbObject.UserReadableObjectType;
            }

            current = current.ParentAttributeAware;
        }

        // Reached when the chain ends without a match, for example when the owner is not an
        // ancestor of the target.
        return Resources.AttributeIdentityMissing;
    }
}
