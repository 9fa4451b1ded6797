using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
	/// <summary>
	/// Delegate for validating an object.
	/// </summary>
	/// <param name="obj">Object to validate.</param>
	public delegate void ValidateObjectDelegate(DBObjectBase obj);
}
