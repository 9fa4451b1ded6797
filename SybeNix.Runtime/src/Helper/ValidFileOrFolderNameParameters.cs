/*
 * Name-building options; the defaults allow no extra characters and turn on rewrite, end trimming
 * and lower-casing.
 */
namespace SybeNix.Runtime.Code.Helper;

public class ValidFileOrFolderNameParameters
{
	public char[] AdditionalValidChars { get; set; } = [];
	public bool AllowRewrite { get; set; } = true;
	public bool AllowEndTrim { get; set; } = true;
	public bool ForceLowerCase { get; set; } = true;
}
