using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SybeNix.Runtime.Code.Sys.Events
{
	/// <summary>
	/// An event that holds its listeners only by a weak reference, so subscribing does not keep
	/// the listener alive. Handlers on compiler-generated closures are held strongly, since nothing
	/// else would keep such a closure alive. Handlers of collected listeners are dropped on the
	/// next Add, Remove or Raise.
	/// </summary>
	public sealed class FastSmartWeakEvent<T> where T : Delegate
	{
		private readonly List<Entry> _entries = new List<Entry>();

		public void Add(T handler)
		{
			if (handler == null) return;
			lock (_entries)
			{
				removeDead();
				foreach (var d in handler.GetInvocationList())
				{
					_entries.Add(new Entry(d));
				}
			}
		}

		public void Remove(T handler)
		{
			if (handler == null) return;
			lock (_entries)
			{
				removeDead();
				foreach (var d in handler.GetInvocationList())
				{
					var index = _entries.FindLastIndex(e => e.Matches(d));
					if (index >= 0) _entries.RemoveAt(index);
				}
			}
		}

		public void Raise(object sender, EventArgs e)
		{
			List<Entry> entries;
			lock (_entries)
			{
				removeDead();
				entries = new List<Entry>(_entries);
			}
			foreach (var entry in entries)
			{
				entry.Invoke(sender, e);
			}
		}

		private void removeDead()
		{
			_entries.RemoveAll(e => e.IsDead);
		}

		private sealed class Entry
		{
			private readonly MethodInfo _method;
			private readonly WeakReference _weakTarget;
			private readonly object _strongTarget;
			private readonly bool _isStatic;

			public Entry(Delegate d)
			{
				_method = d.Method;
				_isStatic = d.Target == null;
				if (!_isStatic)
				{
					if (d.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
						_strongTarget = d.Target;
					else
						_weakTarget = new WeakReference(d.Target);
				}
			}

			private object target => _strongTarget ?? _weakTarget?.Target;

			public bool IsDead => !_isStatic && target == null;

			public bool Matches(Delegate d) => d.Method == _method && ReferenceEquals(d.Target, target);

			public void Invoke(object sender, EventArgs e)
			{
				var t = target;
				if (_isStatic || t != null)
				{
					try
					{
						_method.Invoke(t, new[] { sender, e });
					}
					catch (TargetInvocationException x) when (x.InnerException != null)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x.InnerException).Throw();
					}
				}
			}
		}
	}
}
