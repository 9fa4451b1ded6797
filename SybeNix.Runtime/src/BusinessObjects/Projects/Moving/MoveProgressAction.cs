using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.Moving
{
	/// <summary>
	/// Delegate.
	/// </summary>
	/// <param name="msg"></param>
	public delegate void MoveProgressAction(string msg);
}
