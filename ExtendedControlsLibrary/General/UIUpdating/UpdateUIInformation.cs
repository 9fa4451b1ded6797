/*
 * An empty class that has no members and carries no data.
 */
namespace ExtendedControlsLibrary.General.UIUpdating;

public class UpdateUIInformation
{
}
