/*
 * Anything that exposes a Guid as its unique identity.
 */
using System;

namespace SybeNix.Runtime.Code.Helper
{
	public interface IUniqueID
	{
		Guid UniqueID { get; }
	}
}
