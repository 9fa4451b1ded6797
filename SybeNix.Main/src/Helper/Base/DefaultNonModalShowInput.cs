/*
 * Holds a non-modal window's result and relays closing notifications to any FormClosing
 * subscribers, which can cancel the close.
 */
using System.ComponentModel;

namespace SybeNix.Main.Helper.Base;

public class DefaultNonModalShowInput : INonModalShowInput
{
	public event CancelEventHandler? FormClosing;

	public INonModalShowResult Result { get; set; } = null!;

	public void NotifyFormClosing(object? sender, CancelEventArgs e)
	{
		// ReSharper disable once AccessToModifiedClosureByCopy
		FormClosing?.Invoke(sender, e);
	}
}
