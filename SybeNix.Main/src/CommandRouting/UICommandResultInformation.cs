/*
 * Result of handling a routed command: a UICommandResult plus an optional suggested next target.
 * The parameterless constructor defaults to ContinueRouting.
 */
namespace SybeNix.Main.CommandRouting;

public class UICommandResultInformation
{
	/// <summary>
	/// These shared instances have public setters, so a change made through one of them is seen by
	/// every user of that instance.
	/// </summary>
	public static readonly UICommandResultInformation ContinueRouting = new UICommandResultInformation(UICommandResult.ContinueRouting);

	public static readonly UICommandResultInformation WasProcessed = new UICommandResultInformation(UICommandResult.WasProcessed);

	public UICommandResultInformation()
	{
		CommandResult = UICommandResult.ContinueRouting;
	}

	public UICommandResultInformation(UICommandResult commandResult)
	{
		CommandResult = commandResult;
	}

	public UICommandResult CommandResult { get; set; }

	public IUICommandRoutingTarget ContinueTargetSuggestion { get; set; }
}
