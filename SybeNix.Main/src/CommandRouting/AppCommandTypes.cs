/*
 * Shared static UICommand instances that identify application commands. Each is built without a
 * name, so each gets the name "UICommand" from GetType().Name, and they can only be told apart by
 * reference.
 */
namespace SybeNix.Main.CommandRouting;

/// <summary>
/// Here are all more or less application commands definied.
/// Copy/paste/etc. are there as examples.
/// You may to new ones! 
/// </summary>
public static class AppCommandTypes
{
	public static readonly UICommand Cut = new((object)true);
	public static readonly UICommand Copy = new((object)true);
	public static readonly UICommand Paste = new((object)true);
	public static readonly UICommand Delete = new((object)true);
	public static readonly UICommand Properties = new((object)true);
	public static readonly UICommand MoveUp = new((object)true);
	public static readonly UICommand MoveDown = new((object)true);
	public static readonly UICommand StartTestRun = new((object)true);
	public static readonly UICommand ContinueTestRun = new((object)true);
	public static readonly UICommand FinishTestRun = new((object)true);
	public static readonly UICommand ReopenTestRun = new((object)true);
	public static readonly UICommand UserManagement = new((object)true);
	public static readonly UICommand ProjectSettings = new((object)true);
	/// <summary>
	/// These are built without state, so State stays null, unlike the entries above, which carry
	/// true.
	/// </summary>
	public static readonly UICommand CreateBackup = new UICommand();
	public static readonly UICommand RestoreBackup = new UICommand();
	public static readonly UICommand ConfigureBackup = new UICommand();
	public static readonly UICommand CheckUpdates = new UICommand();
	public static readonly UICommand EditCannedExternalTools = new UICommand();
	public static readonly UICommand RefreshReviewDisplay = new UICommand((object)true);

}
