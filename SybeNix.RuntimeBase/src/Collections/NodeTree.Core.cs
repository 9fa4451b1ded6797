using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SybeNix.RuntimeBase.Code.Collections;

/// <summary>
/// The operations that insert a node into a tree.
/// </summary>
public enum NodeTreeInsertOperation
{
    Child
}

/// <summary>
/// One node of a tree: its data, its parent and its children in insertion order.
/// </summary>
public interface INode<T>
{
    T Data { get; }

    /// <summary>
    /// The parent node; the top-level nodes of a tree have the tree's data-less root as parent,
    /// the root has none.
    /// </summary>
    INode<T> Parent { get; }

    /// <summary>
    /// 0 for the top-level nodes of a tree, -1 for its root.
    /// </summary>
    int Depth { get; }

    /// <summary>
    /// The direct children.
    /// </summary>
    IEnumerable<INode<T>> Nodes { get; }

    NodeCollection<T> DirectChildren { get; }

    /// <summary>
    /// All descendants, depth first, each parent before its children.
    /// </summary>
    NodeCollection<T> AllChildren { get; }

    /// <summary>
    /// The number of all descendants.
    /// </summary>
    int Count { get; }

    INode<T> AddChild(T data);

    string ToStringRecursive();

    string ToStringRecursive(Func<INode<T>, string> format);
}

/// <summary>
/// A tree is its own data-less root node.
/// </summary>
public interface ITree<T> : INode<T>
{
    /// <summary>
    /// Every node that holds data, i.e. all descendants of the root.
    /// </summary>
    NodeCollection<T> All { get; }

    /// <summary>
    /// The first node, depth first, whose data matches; null when none does.
    /// </summary>
    INode<T> Find(Func<T, bool> predicate);

    void Clear();

    /// <summary>
    /// Sorts the children of every node by their data.
    /// </summary>
    void SortAllChildren(Comparison<T> comparison);
}

public sealed class NodeCollection<T>(IEnumerable<INode<T>> nodes)
{
    public IEnumerable<INode<T>> Nodes { get; } = nodes;
}

public sealed class NodeTree<T> : ITree<T>
{
    private readonly List<NodeTree<T>> _children = new();

    private NodeTree(NodeTree<T> parent, T data)
    {
        Parent = parent;
        Data = data;
    }

    public static ITree<T> NewTree() => new NodeTree<T>(null, default);

    public T Data { get; }

    public INode<T> Parent { get; }

    public int Depth => Parent == null ? -1 : Parent.Depth + 1;

    public IEnumerable<INode<T>> Nodes => _children;

    public NodeCollection<T> DirectChildren => new(_children);

    public NodeCollection<T> AllChildren => new(descendants());

    public NodeCollection<T> All => AllChildren;

    public int Count => descendants().Count();

    public INode<T> AddChild(T data)
    {
        var node = new NodeTree<T>(this, data);
        _children.Add(node);
        return node;
    }

    public INode<T> Find(Func<T, bool> predicate) => descendants().FirstOrDefault(node => predicate(node.Data));

    public void Clear() => _children.Clear();

    public void SortAllChildren(Comparison<T> comparison)
    {
        _children.Sort((x, y) => comparison(x.Data, y.Data));
        foreach (var child in _children) child.SortAllChildren(comparison);
    }

    public string ToStringRecursive() => ToStringRecursive(node => new string('\t', node.Depth) + node + Environment.NewLine);

    public string ToStringRecursive(Func<INode<T>, string> format)
    {
        var result = new StringBuilder();
        foreach (var node in descendants()) result.Append(format(node));
        return result.ToString();
    }

    public override string ToString() => Data?.ToString() ?? string.Empty;

    private IEnumerable<NodeTree<T>> descendants()
    {
        foreach (var child in _children)
        {
            yield return child;
            foreach (var descendant in child.descendants()) yield return descendant;
        }
    }
}
