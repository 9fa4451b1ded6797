using System.Security.Cryptography;
using System.Text;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper
{
   internal static class WordHashingHelper
   {
      /// <summary>
      /// Returns a sha1 hash for the provided text. If text is null or empty, null is returned
      /// </summary>
      public static string? GetHash(string text)
      {
         // Both null and empty text give null, so a paragraph with no text gets no hash-based ID.
         if (string.IsNullOrEmpty(text))
            return null;

         byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
         byte[] hashedBytes;
         using (SHA1CryptoServiceProvider crypto = new SHA1CryptoServiceProvider())
         {
            hashedBytes = crypto.ComputeHash(bytes);
         }

         StringBuilder result = new StringBuilder();
         // Each byte is appended as a decimal number with no padding or separator, so the string
         // length varies and only equal text gives equal IDs.
         foreach (byte character in hashedBytes)
         {
            result.Append(character);
         }

         return result.ToString();
      }

   }
}
