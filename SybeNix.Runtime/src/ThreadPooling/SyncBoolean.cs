/*
 * Stores a boolean as a long holding 1 or 0, and reads and writes it only through Interlocked, so
 * threads can share the flag without a lock.
 */
using System.Threading;

namespace SybeNix.Runtime.Code.ThreadPooling
{
	public class SyncBoolean
	{
		public SyncBoolean(bool initialValue)
		{
			SetValue(initialValue);
		}

		public void SetValue(bool value)
		{
			Interlocked.Exchange(ref _value, value ? 1 : 0);
		}

		public bool GetValue()
		{
			return Interlocked.Read(ref _value) != 0;
		}

		private long _value;
	}
}
