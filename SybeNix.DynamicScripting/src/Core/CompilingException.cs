/*
 * Exception raised with compiler diagnostics, the source text and the file it came from, whose
 * Message property assembles these into one report. The report holds the base message, then a
 * shortened file path when the file exists, then one formatted line per diagnostic, then the whole
 * source code, with blank lines between the parts.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Microsoft.CodeAnalysis;
using SybeNix.DynamicScripting.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.DynamicScripting.Code.Core
{
    [Serializable]
    public class CompilingException : Exception
    {
        public CompilingException( string message, FileInfo filePathLoadedFrom, string fullSourceCode, ImmutableArray< Diagnostic > compilerErrors ) : base( message )
        {
            CompilerErrors = compilerErrors;
            FullSourceCode = fullSourceCode;
            FilePathLoadedFrom = filePathLoadedFrom;
        }

        [SuppressMessage( "Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations" )]
        public override string Message
        {
            get
            {
                // With no source, no existing file and no diagnostics there is nothing to add, so
                // the plain message is returned.
                if( string.IsNullOrEmpty(FullSourceCode) && (FilePathLoadedFrom is not { Exists: true }) && CompilerErrors.Length == 0)
                {
                    return base.Message;
                }

                var baseErrorMessage = new StringBuilder();
                baseErrorMessage.AppendLine( base.Message );

                if( FilePathLoadedFrom is { Exists: true } )
                {
                    baseErrorMessage.AppendLine();
                    string fileNameAndPath = FilePathLoadedFrom.FullName;
                    // Paths over 50 characters keep only their last 47 characters, behind a quote
                    // and three dots. A 60-character path becomes 1 + 3 + 47 + 1 = 52 characters,
                    // and shorter paths stay unquoted.
                    if( fileNameAndPath.Length > 50 )
                    {
                        fileNameAndPath = '"' + "..." + fileNameAndPath[ (fileNameAndPath.Length - 47).. ] + '"';
                    }

                    baseErrorMessage.AppendLine( fileNameAndPath );
                }

                if( CompilerErrors.Length > 0 )
                {
                    baseErrorMessage.AppendLine();

                    foreach( Diagnostic compilerError in CompilerErrors )
                    {
                        baseErrorMessage.AppendLine( MakeSingleLineCompilerError( compilerError ) );
                    }
                }

                if( !string.IsNullOrEmpty( FullSourceCode ) )
                {
                    baseErrorMessage.AppendLine();
                    baseErrorMessage.AppendLine( FullSourceCode );
                }

                // Trim drops the trailing line break that the last AppendLine leaves.
                return baseErrorMessage.ToString().Trim();
            }
        }

        public ImmutableArray< Diagnostic > CompilerErrors { get; }
        public string FullSourceCode { get; }

        public FileInfo? FilePathLoadedFrom { get; }

        private static string MakeSingleLineCompilerError( Diagnostic compilerError )
        {
            // Line and character come from the start of the diagnostic's span and, since Roslyn
            // positions are zero-based, are one lower than an editor shows. They fill placeholders
            // 0 and 1 of the resource format, the id fills 2 and the message fills 3.
            return string.Format( Resources.DynamicScripting_SR_CompilingException_MakeSingleLineCompilerError_Error, compilerError.Location.GetLineSpan().StartLinePosition.Line, compilerError.Location.GetLineSpan().StartLinePosition.Character, compilerError.Id, compilerError.GetMessage() );
        }
    }
}
