using System;
using System.Collections.Generic;
using System.Reflection;
using ZetaLongPaths;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Skips reflection and file-protector wrappers, but only while an inner exception exists.
        /// </summary>
        private static Exception GetEffectiveException(Exception x)
        {
            Exception effectiveException = x;
            while ((effectiveException is TargetInvocationException || effectiveException is ZlpSimpleFileAccessProtectorException)
            && effectiveException.InnerException != null)
            {
                effectiveException = effectiveException.InnerException;
            }

            return effectiveException;
        }

        /// <summary>
        /// Messages run from the innermost to the outermost, joined by spaces. For outer "A"
        /// wrapping inner "B" the result is "B A".
        /// </summary>
        public static string GetAllErrorMessage(Exception x)
        {
            x = GetEffectiveException(x);

            List<string> errors = new List<string>();
            while (x != null)
            {
                errors.Add(x.Message);
                x = x.InnerException;
            }
            errors.Reverse();

            return string.Join(" ", errors);
        }


        /// <summary>
        /// Gibt den ersten Inner-Exception-Wert zurück, der nicht Null ist.
        /// </summary>
        /// <param name="ex">Die Exceptionquelle</param>
        /// <returns>Die innerste Exception</returns>
        public static Exception GetOriginalException(this Exception ex)
        {
            //if there is no further innerexception, return the original one.
            if (ex.InnerException == null)
            {
                // Reached by recursion, so a very deep chain of inner exceptions could exhaust the
                // stack.
                return ex;
            }

            //as longe as there is one, recursive call with the inner exception and that will stop when there is no inner exception anymore
            return ex.InnerException.GetOriginalException();
        }
    }
}
