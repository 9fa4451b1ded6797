/*
 * Command descriptor with a settable Name and an optional State object. Constructors without a
 * name use the runtime type name.
 */
namespace SybeNix.Main.CommandRouting;

public class UICommand
{
	public UICommand()
	{
		// GetType() returns the most derived type, so a subclass gets its own class name here.
		Name = GetType().Name;
	}

	public UICommand(string name)
	{
		Name = name;
	}

	public UICommand(object state)
	{
		Name = GetType().Name;
		State = state;
	}

	public UICommand(string name, object state)
	{
		Name = name;
		State = state;
	}

	public string Name { get; set; }
	public object State { get; set; }
}
