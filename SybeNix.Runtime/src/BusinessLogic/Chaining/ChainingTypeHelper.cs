/*
 * Gathers the ChainItemTableName of the classes implementing IChainElement found in the assemblies
 * loaded when the scan runs. The scan runs on a thread-pool thread queued by the static
 * constructor, and ChainingTableNames waits on the event that is set when the scan ends.
 */
using System.Reflection;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Chaining;

public static class ChainingTypeHelper
{
	private static string[] _reviewableTableNames;

	private static readonly ManualResetEvent FillWait;

	public static string[] ChainingTableNames
	{
		get
		{
			ThreadingHelper.SafeWaitOne(FillWait);
			return _reviewableTableNames;
		}
	}

	static ChainingTypeHelper()
	{
		FillWait = new ManualResetEvent(initialState: false);
		doFill();
	}

	private static void doFill()
	{
		ThreadPool.QueueUserWorkItem(delegate
		{
			try
			{
				Type rt = typeof(IChainElement);
				List<Type> list = new List<Type>();
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly assembly in assemblies)
				{
					try
					{
						// An assembly whose types fail to load is skipped.
						list.AddRange(assembly.GetTypes().Where((Type t) => rt.IsAssignableFrom(t) && t.IsClass));
					}
					catch (ReflectionTypeLoadException)
					{
					}
				}
				// Each type is instantiated with Activator.CreateInstance. Any exception here or
				// above leaves the field null, and the getter then returns null.
				_reviewableTableNames = list.Select((Type type1) => (IChainElement)Activator.CreateInstance(type1)).Select((IChainElement r) => r.ChainItemTableName).ToArray();
			}
			catch (Exception)
			{
			}
			finally
			{
				FillWait.Set();
			}
		});
	}
}
