/*
 * Renders a tree list as an indented text outline. Root nodes are visited in order, and each
 * node's children are written depth-first below it, one line per node.
 */
using System.Text;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

public static class TreeListDumper
{
    private const int indentAmount = 2;

    public static void Dump(TreeList tree, string additionalText)
    {
    }

    private static string coreDump(TreeList tree)
    {
        StringBuilder sb = new StringBuilder();

        foreach (TreeListNode node in tree.Nodes)
        {
            coreDumpOneLevel(sb, node, 0);
        }

        // Trim removes the leading space of the first root line and the final line break.
        return sb.ToString().Trim();
    }

    private static void coreDumpOneLevel(StringBuilder sb, TreeListNode node, int indentLevel)
    {
        // Example: at indentLevel 2 the line starts with four underscores and a space. Then comes
        // "- " if expanded, "+ " if collapsed with children, or two spaces for a leaf. A focused
        // node gets "* ", and a selected node's text is wrapped in brackets.
        string text = new string('_', indentLevel * indentAmount) + " ";
        if (node.Expanded)
            text += "- ";
        else if ((node is { Expanded: false, HasChildren: true }))
            text += "+ ";
        else if ((node is { Expanded: false, HasChildren: false }))
            text += "  ";

        if (node.Focused)
            text += "* ";

        if (node.Selected)
            text += "[";

        text += node.GetNodeText();

        if (node.Selected)
            text += "]";

        if (node.Selected)
            text += " (selected)";

        if (node.Focused)
            text += " (focused)";

        sb.AppendLine(text);

        foreach (TreeListNode childNode in node.Nodes)
        {
            coreDumpOneLevel(sb, childNode, indentLevel + 1);
        }
    }
}
