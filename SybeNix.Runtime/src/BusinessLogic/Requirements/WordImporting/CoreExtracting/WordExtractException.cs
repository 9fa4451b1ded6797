/*
 * Exception for Word extraction failures, offering the usual empty, message, and
 * message-plus-inner-exception constructors.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.CoreExtracting
{
   [Serializable]
   public class WordExtractException : Exception
   {
      public WordExtractException() { }
      public WordExtractException(string message) : base(message) { }
      public WordExtractException(string message, Exception inner) : base(message, inner) { }
   }
}
