/*
 * Keeps a content control's padding such that the owner's parent padding plus the content padding
 * together make a DPI-scaled inset on each side. It recomputes when the owner changes parent, DPI
 * or handle, or when the content's or the current parent's padding changes. Each owner has one
 * registered instance, found by the static Refresh and UseHostInset. Disposing the owner detaches
 * its handlers and removes the registration.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DevExpress.Utils.Layout;

namespace SybeNix.Main.Helper.Layout;

internal sealed class HostedContentPadding
{
	private static readonly ConditionalWeakTable<Control, HostedContentPadding> Instances = new();

	private readonly Control _owner;
	private readonly Control _content;
	private readonly int _logicalInset;

	private Control? _parent;
	private bool _applying;
	private bool _enabled = true;

	public HostedContentPadding(Control owner, Control content, int logicalInset)
	{
		// ConditionalWeakTable.Add throws if the owner already has an instance, so each owner can
		// be wrapped only once.
		Instances.Add(owner, this);
		_owner = owner;
		_content = content;
		_logicalInset = logicalInset;
		owner.ParentChanged += ParentChanged;
		owner.DpiChangedAfterParent += ApplyPadding;
		owner.HandleCreated += ApplyPadding;
		owner.Disposed += Dispose;
		content.PaddingChanged += ApplyPadding;
		// Subscribes to the owner's current parent and applies the padding right away.
		ParentChanged(owner, EventArgs.Empty);
	}

	internal static void Refresh(Control owner)
	{
		if (Instances.TryGetValue(owner, out var value))
			value.ApplyPadding(null, EventArgs.Empty);
	}

	internal static void UseHostInset(Control owner)
	{
		if (Instances.TryGetValue(owner, out var value))
			value.Enabled = false;
	}

	public bool Enabled
	{
		get => _enabled;
		set
		{
			_enabled = value;
			ApplyPadding(this, EventArgs.Empty);
		}
	}

	private void ParentChanged(object? sender, EventArgs e)
	{
		// Drops the old parent's handler, so a former parent no longer triggers updates.
		if (_parent is not null)
			_parent.PaddingChanged -= ApplyPadding;

		_parent = _owner.Parent;
		if (_parent is not null)
			_parent.PaddingChanged += ApplyPadding;

		ApplyPadding(sender, e);
	}

	private void ApplyPadding(object? sender, EventArgs e)
	{
		// Setting the content padding raises PaddingChanged, which calls back into this method;
		// the flag stops that re-entry.
		if (_applying || _owner.IsDisposed || _content.IsDisposed)
			return;

		_applying = true;
		try
		{
			// With the inset disabled, or when DialogTabContent.SuppliesInset reports the owner,
			// the target is zero and the content padding clears.
			var target = Enabled && !DialogTabContent.SuppliesInset(_owner)
				? _owner.LogicalToDeviceUnits(_logicalInset)
				: 0;
			var host = _parent?.Padding ?? Padding.Empty;
			// Inset 8 at 144 DPI gives 12 device pixels. A host left padding of 5 leaves 7 on the
			// content's left; a host padding of 15 leaves 0, never a negative value.
			var padding = new Padding(
				Math.Max(0, target - host.Left),
				Math.Max(0, target - host.Top),
				Math.Max(0, target - host.Right),
				Math.Max(0, target - host.Bottom));

			if (_content is TablePanel panel)
				panel.UseSkinIndents = false;
			// Assigns only on change, to avoid raising PaddingChanged needlessly.
			if (_content.Padding != padding)
				_content.Padding = padding;
		}
		finally
		{
			_applying = false;
		}
	}

	private void Dispose(object? sender, EventArgs e)
	{
		if (_parent is not null)
			_parent.PaddingChanged -= ApplyPadding;
		_parent = null;
		_content.PaddingChanged -= ApplyPadding;
		Instances.Remove(_owner);
	}
}
