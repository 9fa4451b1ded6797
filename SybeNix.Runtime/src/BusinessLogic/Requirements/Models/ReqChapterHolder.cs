/*
 * Exposes a ReqChapter's titles through ITitle, reading both from the chapter on each access.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

[System.Diagnostics.DebuggerDisplay("{_mode}, '{TitleIntelligent}'")]
public class ReqChapterHolder(ReqChapter reqChapter) : ITitle
{
	public ReqChapter ReqChapter { get; } = reqChapter;

	/// <summary>
	/// Setting Title always throws NotSupportedException, so the title cannot be changed through
	/// the holder.
	/// </summary>
	public string Title { get => ((ITitle)ReqChapter).Title; set => throw new NotSupportedException(); }
	public string TitleIntelligent => ((ITitle)ReqChapter).TitleIntelligent;

	public override string ToString() => TitleIntelligent;
}
