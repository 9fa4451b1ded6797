/*
 * String rewrites applied to HTML for previewing. InsertAdditionalHtml puts transition meta tags,
 * a jQuery script when the page references none, and a focus-outline style before </head>, then
 * adds an X-UA-Compatible tag after the opening head tag. RemoveUnwantedHtml names iframes and
 * drops anything before the doctype.
 */
using System;
using System.Text.RegularExpressions;

namespace SybeNix.Main.HttpWebServer
{
	internal static class PreviewHelper
	{
		public static string InsertAdditionalHtml(string text)
		{
			if ( string.IsNullOrEmpty( text ) ) return text;

			string additionalHtml = @"<meta http-equiv=""Page-Enter"" content=""blendTrans(Duration=0.02)"" />
						<meta http-equiv=""Page-Exit"" content=""blendTrans(Duration=0.02)"" />
						" + checkGetJQueryRef( text ) + @"
						<style type=""text/css"">
							:focus{ outline:0 }
						</style>
						</head>";

			text = text.Replace( "</head>", additionalHtml );

			// The \b keeps <header> from matching, and every <head ...> tag gets the meta tag.
			text = Regex.Replace( text, "(<head\\b[^>]*>)", "$1 <meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">", RegexOptions.Singleline | RegexOptions.IgnoreCase );

			return text;
		}

		private static string checkGetJQueryRef(string text)
		{
			if ( !text.Contains( "/jquery" ) )
			{
				return @"<script type=""text/javascript"" src=""/_inline-editing/jquery.js""></script>";
			}
			else
			{
				return string.Empty;
			}
		}

		public static string RemoveUnwantedHtml(string text)
		{
			if ( string.IsNullOrEmpty( text ) ) return text;

			text = text.Replace( "url(none)", "none" );
			text = text.Replace( "<iframe", "<iframe name=\"__fra\"" );
			text = text.Replace( "<IFRAME", "<IFRAME name=\"__fra\"" );

			text = doRemoveBeforeDocType( text );

			return text;
		}

		private static string doRemoveBeforeDocType(string text)
		{
			int p = text.IndexOf( "<!DOCTYPE", StringComparison.Ordinal );
			// p is 0 when the doctype already starts the text and -1 when it is absent, and both
			// leave the text unchanged. Text starting with a newline and then <!DOCTYPE loses that
			// newline.
			if ( p <= 0 ) return text;


			return text.Substring( p );
		}

		public static string RemoveInlineEditingElements(string html)
		{
			return html;
		}
	}
}
