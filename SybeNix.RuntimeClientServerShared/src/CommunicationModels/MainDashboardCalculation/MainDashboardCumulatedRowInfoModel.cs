/*
 * Describes one cumulated dashboard row: an image key, a color string, and a result item's ID and
 * table name.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;

public sealed class MainDashboardCumulatedRowInfoModel
{
    public string ImageKey { get; set; }

    public string Color { get; set; }

    public int ResultItemID { get; set; }

    public string ResultItemTableName { get; set; }
}
