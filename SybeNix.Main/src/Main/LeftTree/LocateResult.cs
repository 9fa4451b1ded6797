/*
 * Pairs an exact matching tree list node with a node from which a later search can continue.
 */
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Main.LeftTree {
  
  public sealed class LocateResult {
    public TreeListNode ExactMatchingNode {
      get; set;
    }

    public TreeListNode FurtherStartSearchingNode {
      get; set;
    }
  }
  
  public static class LocateResultExtensions {
    public static bool IsEmpty(this LocateResult lr) {
      // A null result also counts as empty.
      return lr == null || (lr.ExactMatchingNode == null && lr.FurtherStartSearchingNode == null);
    }
  }

}
