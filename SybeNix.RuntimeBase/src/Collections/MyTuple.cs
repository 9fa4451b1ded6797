using System;
using System.Diagnostics;

namespace SybeNix.RuntimeBase.Code.Collections;

/// <summary>
/// A two-item Tuple whose ToString prints only the first item.
/// </summary>
[DebuggerDisplay("{Item1} = {Item2}")]
public class MyTuple<T1, T2>(T1 item1, T2 item2) : Tuple<T1, T2>(item1, item2)
{
    public override string ToString() => $"{Item1}";
}
