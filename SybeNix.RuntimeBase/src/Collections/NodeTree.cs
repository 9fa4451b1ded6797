/*
 * Event argument types carrying a data value, a tree node, or a node together with the insert
 * operation applied to it.
 */
using System;

namespace SybeNix.RuntimeBase.Code.Collections;

public class NodeTreeDataEventArgs<T>(T data) : EventArgs
{
    public T Data { get; } = data;
}

public class NodeTreeNodeEventArgs<T>(INode<T> node) : EventArgs
{
    public INode<T> Node { get; } = node;
}

public class NodeTreeInsertEventArgs<T>(NodeTreeInsertOperation operation, INode<T> node) : EventArgs
{
    public NodeTreeInsertOperation Operation { get; } = operation;
    public INode<T> Node { get; } = node;
}
