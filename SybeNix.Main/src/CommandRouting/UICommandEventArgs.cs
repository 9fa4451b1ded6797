/*
 * Event arguments carrying an optional read-only Data payload; Empty is a shared instance whose
 * Data is null.
 */
#region

using System;

#endregion

namespace SybeNix.Main.CommandRouting;

public class UICommandEventArgs : EventArgs
{
	public static readonly UICommandEventArgs Empty = new UICommandEventArgs();

	public UICommandEventArgs()
	{
	}

	public UICommandEventArgs(object data)
	{
		Data = data;
	}

	public object Data { get; }
}
