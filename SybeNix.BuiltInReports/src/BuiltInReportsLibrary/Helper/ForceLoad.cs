namespace SybeNix.BuiltInReportsLibrary.Helper
{
   public static class ForceLoad
   {
      /// <summary>
      /// Does nothing itself: calling it makes the runtime load this assembly, so that report types
      /// named by their assembly-qualified names resolve later.
      /// </summary>
      public static void Force()
      {
      }
   }
}
