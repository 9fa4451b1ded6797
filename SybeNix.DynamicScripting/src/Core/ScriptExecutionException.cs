/*
 * Exception wrapping a failure while running a script, carrying the source text and the file it
 * came from, and Message builds a report from them. The report lists the base message and a
 * shortened path when the file exists. It then gives the message and indented stack trace of the
 * exception that ExceptionHelper.GetEffectiveException returns for the inner exception, and
 * finally the full source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.DynamicScripting.Code.Core
{
    [Serializable]
    public class ScriptExecutionException : Exception
    {
        public ScriptExecutionException( string message, FileInfo filePathLoadedFrom, string fullSourceCode, Exception inner ) : base( message, inner )
        {
            FullSourceCode = fullSourceCode;
            FilePathLoadedFrom = filePathLoadedFrom;
        }

        [SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations" )]
        public override string Message
        {
            get
            {
                // The plain message is returned only when there is neither source nor an existing
                // file, and in that case the inner exception's details are left out too.
                if( string.IsNullOrEmpty( FullSourceCode ) && ( FilePathLoadedFrom is not { Exists: true } ) )
                {
                    return base.Message;
                }

                var baseErrorMessage = new StringBuilder();
                baseErrorMessage.AppendLine( base.Message );

                if( FilePathLoadedFrom is { Exists: true } )
                {
                    baseErrorMessage.AppendLine();
                    string fileNameAndPath = FilePathLoadedFrom.FullName;
                    // Paths longer than 50 characters are cut to a quote, three dots, the last 47
                    // characters and a closing quote, giving 52 characters.
                    if( fileNameAndPath.Length > 50 )
                    {
                        fileNameAndPath = '"' + "..." + fileNameAndPath[ (fileNameAndPath.Length - 47).. ] + '"';
                    }

                    baseErrorMessage.AppendLine( fileNameAndPath );
                }

                var ex = ExceptionHelper.GetEffectiveException( InnerException );
                if( ex != null )
                {
                    baseErrorMessage.AppendLine();
                    baseErrorMessage.AppendLine( ex.Message );
                    baseErrorMessage.AppendLine();
                    baseErrorMessage.AppendLine( IndentBlock( ex.StackTrace, "    " ) );
                }

                if( !string.IsNullOrEmpty( FullSourceCode ) )
                {
                    baseErrorMessage.AppendLine();
                    baseErrorMessage.AppendLine( FullSourceCode );
                }

                return baseErrorMessage.ToString().Trim();
            }
        }

        public string FullSourceCode { get; private set; }

        public FileInfo? FilePathLoadedFrom { get; private set; }

        /// <summary>
        /// Prefixes the first line and every line after an Environment.NewLine, so "at A", NewLine,
        /// "at B" comes out with both lines indented by four spaces. Null or empty text is returned
        /// unchanged.
        /// </summary>
        private static string IndentBlock( string text, string indentWith )
        {
            if( !string.IsNullOrEmpty( text ) )
            {
                text = indentWith + text;
                text = text.Replace( Environment.NewLine, Environment.NewLine + indentWith );
            }

            return text;
        }
    }
}
