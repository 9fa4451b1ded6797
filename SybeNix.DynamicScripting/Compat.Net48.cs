#if NETFRAMEWORK
// .NET Framework has no AssemblyLoadContext; BaseInterpreter derives from it and loads the emitted
// script bytes with Assembly.Load, which the framework has, so the base needs no members here.
namespace System.Runtime.Loader
{
	public abstract class AssemblyLoadContext
	{
	}
}
#endif
