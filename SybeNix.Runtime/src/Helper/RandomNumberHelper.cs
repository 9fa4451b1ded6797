/*
 * Returns a non-negative random int from the shared Random instance.
 */
using System;

namespace SybeNix.Runtime.Code.Helper;

public static class RandomNumberHelper
{
	public static int GetNextRandomNumber() => Random.Shared.Next();

}
