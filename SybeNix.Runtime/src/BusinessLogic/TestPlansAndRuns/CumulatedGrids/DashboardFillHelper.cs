/*
 * Adds an object's promoted attributes to a summary table. It writes a blank separator entry
 * first, then each attribute's name with its formatted value, skipping empty values. Nothing is
 * added when there are no promoted attributes.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.Sys.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;


public static class DashboardFillHelper
{

    public static void CheckAddPromotedAttributes(ExtendedPropertyTable summary, IAttributeAware aaw)
    {
        AttributeCollection pas = aaw.PromotedAttributes;

        if (pas.Count <= 0)
        {
            return;
        }

        // Add empty row to gain some space
        summary[string.Empty] = string.Empty;

        foreach (Attribute a in pas)
        {
            if (!string.IsNullOrEmpty(a.ValueFormatted))
            {
                summary[a.Name] = a.ValueFormatted;
            }
        }
    }


}
