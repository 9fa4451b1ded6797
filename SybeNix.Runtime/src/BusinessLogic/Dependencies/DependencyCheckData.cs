/*
 * Per-object scratch store that dependency checkers use to carry values from one check mode to a
 * later one. The dictionary is created on first use. GetValue returns null for unknown keys, and
 * SetValue overwrites any existing value.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies;

public class DependencyCheckData
{
	private Dictionary<string, object> _values;

	private Dictionary<string, object> dic => _values ?? (_values = new Dictionary<string, object>());

	public DBObjectBase AssociatedObject { get; }

	public DependencyCheckData(DBObjectBase obj)
	{
		AssociatedObject = obj;
	}

	public object GetValue(string key)
	{
		if (!dic.TryGetValue(key, out var value))
		{
			return null;
		}
		return value;
	}

	public void SetValue(string key, object value)
	{
		dic[key] = value;
	}
}
