/*
 * Throws ArgumentNullException when a string is null or empty, naming the parameter by the
 * caller's argument expression captured through CallerArgumentExpression.
 */
using System.Runtime.CompilerServices;

namespace QuickUploader.RuntimeBase.Sys;

internal static class ExceptionHelper
{
    public static void ThrowIfNullOrEmpty(string argument, [CallerArgumentExpression(nameof(argument))] string paramName = null)
    {
        if (string.IsNullOrEmpty(argument))
        {
            Throw(paramName);
        }
    }

    private static void Throw(string paramName)
    {
        throw new ArgumentNullException(paramName);
    }
}
