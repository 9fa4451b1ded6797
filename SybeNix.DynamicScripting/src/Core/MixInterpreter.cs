/*
 * Turns a template that mixes plain text with bracketed script sections into C# source for the
 * base interpreter. SetTextToRun expands includes, SplitText cuts the result into typed items, and
 * BuildRunString arranges them. Using sections go into a separate string, global sections come
 * before a generated ExecuteScript__ method, and code, expressions and text are emitted inside
 * that method in document order. Text and expressions become calls to Context.Write, and the using
 * string is stored in UsingString before the script is passed to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SybeNix.DynamicScripting.Code.Core
{
    public class MixInterpreter : BaseInterpreter
    {
        public MixInterpreter()
        { }

        public MixInterpreter( IInterpreterUser user ) : base( user )
        { }

        /// <summary>
        /// This method checks if the given text contains a section that should be
        /// interpreted by this interpreter as script-section. Returns false, if not.
        /// </summary>
        /// <returns>True if contains script</returns>
        public static bool ContainsScript( string text )
        {
            // An opening "[$" counts only when a "$]" follows it. When "[$" is absent, an
            // "[scriptInclude" marker alone is enough, but an unclosed "[$" returns false without
            // looking for includes.
            var index = text.IndexOf( "[$", StringComparison.Ordinal );
            if( index == -1 )
            {
                if( text.IndexOf( "[scriptInclude", StringComparison.Ordinal ) == -1 )
                {
                    return false;
                }
            }
            else if( text.IndexOf( "$]", index, StringComparison.Ordinal ) == -1 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With this method you can set a text to be transformed into the actual code that
        /// then can be compiled an run.
        /// </summary>
        /// <param name="text">
        /// Text
        /// </param>
        public override void SetTextToRun(string text)
        {
            // Includes are expanded before splitting, so any section markers in the expanded text
            // are found by SplitText.
            var items = SplitText(ExpandIncludes(text));
            BuildRunString(items, out var usings, out var script);

            UsingString = usings;

            base.SetTextToRun(script);
        }

        /// <summary>
        /// Splits the text into parts to identify the script and text sections.
        /// </summary>
        private static IList<EvalItem> SplitText(string text)
        {
            var items = new List<EvalItem>();
            var index = 0;
            var lastStop = 0;

            // Each pass finds the next "[$", emits the text before it as one item and the section
            // up to the matching "$]" as another, then resumes after the close. For "a[$=x$]b",
            // the opener at 1 and the close at 5 give Text "a" and Eval "x" (start 4, length 1),
            // and the tail gives Text "b".
            while( ( index = text.IndexOf("[$", index, StringComparison.Ordinal) ) != -1 )
            {
                // The search starts after the two-character opener, so the "$" of "[$" cannot be
                // read as the start of "$]".
                var closeIndex = text.IndexOf("$]", index + "[$".Length, StringComparison.Ordinal);

                if( closeIndex == -1 )
                {
                    // An unclosed opener ends the scan, and the rest of the text, marker included,
                    // becomes a text item below.
                    break;
                }

                if( index > lastStop )
                {
                    var value = text.Substring( lastStop, index - lastStop );
                    EvalItem item = new(EvalItem.EvalType.Text, value);
                    items.Add(item);
                }

                // The three-character prefixes are tested before the plain "[$" case, which takes
                // everything after the two-character opener as statements.
                if( text.Substring( index, "[$=".Length ) == "[$=" )
                {
                    var value = text.Substring( index + "[$=".Length, closeIndex - ( index + "[$=".Length ) );
                    EvalItem item = new(EvalItem.EvalType.Eval, value);
                    items.Add(item);
                }
                else if( text.Substring( index, "[$$".Length ) == "[$$" )
                {
                    var value = text.Substring( index + "[$$".Length, closeIndex - ( index + "[$$".Length ) );
                    EvalItem item = new(EvalItem.EvalType.ExecuteGlobal, value);
                    items.Add(item);
                }
                else if( text.Substring( index, "[$!".Length ) == "[$!" )
                {
                    var value = text.Substring( index + "[$!".Length, closeIndex - ( index + "[$!".Length ) );
                    var item = new EvalItem( EvalItem.EvalType.Using, value );
                    items.Add( item );
                }
                else
                {
                    var value = text.Substring( index + "[$".Length, closeIndex - ( index + "[$".Length ) );
                    EvalItem item = new(EvalItem.EvalType.Execute, value);
                    items.Add(item);
                }

                index = closeIndex + "$]".Length;
                lastStop = index;
            }

            // Trailing text after the last section, or the whole input when no section exists,
            // becomes a final text item.
            if ( lastStop < text.Length )
            {
                var value = text.Substring( lastStop );
                EvalItem item = new EvalItem(EvalItem.EvalType.Text, value);
                items.Add(item);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Build the final text that can be executed with the Interpreter class
        /// </summary>
        /// <param name="evalItems"> The items to include in the script.</param>
        private void BuildRunString(IList<EvalItem> evalItems, out string usingString, out string runString)
        {
            StringBuilder usingText = new();
            StringBuilder codeText = new();
            _ = codeText.AppendLine(GetAdvancedLibrary());
            _ = codeText.AppendLine();

            if( evalItems != null )
            {
                foreach( var item in evalItems )
                {
                    if( item.Type != EvalItem.EvalType.Using )
                    {
                        continue;
                    }

                    _ = usingText.AppendLine();
                    _ = usingText.AppendLine( item.Value );
                    _ = usingText.AppendLine();
                }
            }

            // Global sections are written before the method header, so they land around the method
            // rather than inside its body.
            if( evalItems != null )
            {
                foreach( var item in evalItems )
                {
                    if( item.Type != EvalItem.EvalType.ExecuteGlobal )
                    {
                        continue;
                    }

                    _ = codeText.AppendLine();
                    _ = codeText.AppendLine( item.Value );
                    _ = codeText.AppendLine();
                }
            }

            _ = codeText.AppendLine();
            // The header opens the method that receives the interpreter and assigns it to
            // _context. Its closing brace is appended after the loop below.
            _ = codeText.AppendLine( "public void ExecuteScript__( \r\n\t\t\t\tSybeNix.DynamicScripting.Code.Core.BaseInterpreter context ) \r\n\t\t\t\t{ \r\n\t\t\t\t\t_context = context;" );

            if( evalItems != null )
            {
                foreach( var item in evalItems )
                {
                    switch( item.Type )
                    {
                        case EvalItem.EvalType.Execute:
                        {
                            _ = codeText.AppendLine();
                            _ = codeText.AppendLine( item.Value );
                            _ = codeText.AppendLine();
                            break;
                        }
                        case EvalItem.EvalType.Eval:
                        {
                            _ = codeText.AppendLine();

                            // An expression section becomes the argument of Context.Write, so it
                            // must be a single C# expression: "[$=a+1$]" yields Context.Write( a+1
                            // );.
                            _ = codeText.AppendLine( $"Context.Write( {item.Value} );" );
                            _ = codeText.AppendLine();
                            break;
                        }
                        // For the text "Hi", a newline, then "you", this yields Context.Write(
                        // "Hi" + System.Environment.NewLine ); followed by Context.Write("you" );.
                        case EvalItem.EvalType.Text:
                        {
                            // Quotes are escaped and every line ending becomes a Write of the
                            // newline followed by a new Write, so each text line stays a valid
                            // string literal; backslashes are escaped before the quotes.
                            var text = item.Value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\" + System.Environment.NewLine );\r\n    Context.Write(\"");
                            _ = codeText.AppendLine( $"    Context.Write( \"{text}\" );" );
                            break;
                        }
                        // Using and global sections were already emitted by the earlier loops and
                        // are skipped here.
                        case EvalItem.EvalType.ExecuteGlobal:
                        case EvalItem.EvalType.Using:
                        {
                            break;
                        }
                    }
                }
            }

            _ = codeText.AppendLine();
            _ = codeText.AppendLine( "}" );

            _ = usingText.AppendLine();
            _ = codeText.AppendLine();

            usingString = usingText.ToString();
            runString = codeText.ToString();
        }

        /// <summary>
        /// Holds one piece of the split template: its kind and either the raw content between the
        /// markers or the plain text between sections.
        /// </summary>
        private class EvalItem
        {
            public enum EvalType
            {
                Text,
                Eval,
                Execute,
                ExecuteGlobal,
                Using
            }

            public EvalItem( EvalType type, string value )
            {
                Type = type;
                Value = value;
            }

            public EvalType Type { get; }

            public string Value { get; }
        }
    }
}
