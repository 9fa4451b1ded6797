/*
 * Void callbacks taking zero, two or three arguments, with contravariant argument types.
 */
namespace SybeNix.Runtime.Code.Sys.Events
{
	public delegate void ZetaAction();
	public delegate void ZetaAction<in T1, in T2>(T1 arg1, T2 arg2);
	public delegate void ZetaAction<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
}
