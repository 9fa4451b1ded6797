/*
 * Extension helpers that walk exception chains and turn a message into display text. Wrapper
 * exceptions (reflection, aggregate, work-item, file-access-protector and background-processing)
 * are peeled off to reach the meaningful one. Its message is stripped of type names and nested
 * tails, and #data('key') tokens are filled from the Data entries that SetData stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Amib.Threading;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.Helper;

public static class ExceptionHelper
{
	/// <summary>
	/// Returns the same exception so the call can sit inside a throw expression; an existing key is
	/// overwritten.
	/// </summary>
	public static T SetData<T>(this T exception, string key, object data) where T : Exception
	{
		exception.Data[key] = data;
		return exception;
	}

	private static readonly Regex Rx = new(SearchPattern);

	private const string SearchPattern = @"#data\(\s*\'?([^'\)]+)\'?\s*\)";

	private static Exception getEffectiveException(Exception x)
	{
		Exception result = x;

		// Unwraps only while the current exception is a listed wrapper and has an inner exception,
		// so a wrapper without one is returned itself; null gives null.
		while (result?.InnerException is not null && (result is TargetInvocationException || result is ZspSimpleFileAccessProtectorException || result is AggregateException || result is WorkItemResultException || ZspSimpleFileAccessProtectorException.IsSimpleFileAccessProtectorException(result) || result.GetType().Name.EqualsNoCase("BackgroundProcessingException")))
		{
			result = result.InnerException;
		}

		return result;
	}

	public static Exception CheckUnwindAutomatially(this Exception x) => getEffectiveException(x);

	public static Exception GetEffectiveException(this Exception x) => getEffectiveException(x);

	public static Exception GetInnermostException(this Exception x)
	{
		if (x?.InnerException is null)
		{
			return x;
		}
		Exception innerEx = x;
		while (innerEx?.InnerException is not null)
		{
			if (innerEx.InnerException is null)
			{
				return innerEx;
			}
			innerEx = innerEx.InnerException;
		}
		return innerEx;
	}

	public static Exception GetInnermostExceptionOfType(this Exception x, Type ofType)
	{
		if (x is null)
		{
			return null;
		}

		List<Exception> list = [];
		for (; x is not null; x = x.InnerException)
		{
			list.Add(x);
		}

		list.Reverse();
		// The list runs from outermost to innermost and is then reversed, so this returns the
		// deepest exception whose type matches exactly; subclasses do not match.
		return list.FirstOrDefault(exception => exception.GetType() == ofType);
	}

	public static string CleanupSoapExceptionMessage(this Exception exception)
	{
		string msg = exception?.Message;
		if (string.IsNullOrEmpty(msg))
		{
			return msg;
		}

		// Keeps the text after the first arrow, then only its first line: 'System.Exception: Outer
		// ---> System.ArgumentException: Bad value' ends as 'Bad value' once type names and colons
		// are removed.
		if (msg.Contains("--->"))
		{
			msg = msg[(msg.IndexOf("--->", StringComparison.Ordinal) + "--->".Length)..];
		}

		if (msg.Contains("\n"))
		{
			msg = msg[..msg.IndexOf('\n')];
		}

		msg = msg.Replace(typeof(Exception).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace(typeof(ApplicationException).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace(typeof(Exception).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace(typeof(ArgumentException).FullName ?? string.Empty, string.Empty);
		msg = msg.Replace(typeof(NullReferenceException).FullName ?? string.Empty, string.Empty);
		msg = msg.Trim().Trim(':').Trim();
		msg = msg.Trim().TrimStart('.').Trim();
		msg = msg.Replace(":", string.Empty);
		msg = msg.Replace("  ", " ");
		msg = msg.Replace("  ", " ");
		return msg;
	}

	public static string GetTextWithReplacedDataValues(this Exception x)
	{
		string txt = GetEffectiveException(x).CleanupSoapExceptionMessage() ?? string.Empty;
		if (txt.Contains("#data"))
		{
			foreach (Match m in Rx.Matches(txt))
			{
				string exceptionKey = SybeNixStringHelper.GetEffectiveMatchGroups(m)[1].Value;
				// Reads Data from the exception passed in, not from the unwrapped one. A missing
				// key becomes empty text, so 'File #data('Path') missing' gives 'File  missing'.
				string data = x.Data[exceptionKey] is null ? string.Empty : x.Data[exceptionKey]?.ToString();
				txt = txt.Replace(m.Value, data);
			}
		}

		return txt.Trim();
	}
}
