/*
 * Keeps two derived strings current on a tree of IOrderPositionExtended nodes. One is a dotted
 * heading number built from one-based sibling indexes, such as "2.1.3". The other is a dotted path
 * of the ancestors' OrderPosition values, each zero-padded to ten digits, stored as
 * ParentHierarchyOrderPositions. Each operation works out a node's own value by walking up the
 * ParentOrderPositionItem chain, then pushes the resulting prefix down through
 * ChildOrderPositionItems recursively. Work goes through RunOperation, which runs it inline for
 * AsynchronousMode.None and otherwise queues it on ThreadPoolManager.Instance. Values are
 * persisted either through the node's StoreParentHierarchyOrderPositionsAndHeadingNumbers or
 * through a direct UPDATE on the node's table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MoreLinq;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;

namespace SybeNix.Runtime.Code.BusinessLogic.OrderPositions;

/// <summary>
/// Helping methods for order positions.
/// </summary>
public static class OrderPositionHelper
{
    /// <summary>
    /// Collects SiblingIndex + 1 for each level from the node up to the root, then reverses the
    /// list so the root comes first. For example, a root at index 1, a child at index 0 and a
    /// grandchild at index 2 give "2.1.3". A null provider yields an empty string.
    /// </summary>
    internal static string RecalculateMyselfHeadingNumbers(IOrderPositionExtended opProvider)
    {
        // Create numbers list.
        List<string> numbers = new List<string>();

        IOrderPositionExtended tmp = opProvider;
        while (tmp != null)
        {
            // Sibling indexes are zero-based, so adding one makes headings start at 1. The
            // invariant culture keeps the digits independent of the current culture.
            numbers.Add((tmp.SiblingIndex + 1).ToString(CultureInfo.InvariantCulture));
            tmp = tmp.ParentOrderPositionItem;
        }

        // Reverse - put 0 first!
        numbers.Reverse();

        return string.Join(".", numbers.ToArray());
    }

    /// <summary>
    /// Recalculates the heading numbers of this entity.
    /// </summary>
    /// <param name="opProvider">Order position.</param>
    /// <param name="asynchronousMode">Asynchronous mode. If true, the method is executed on a thread pool thread.</param>
    /// <param name="successfullyFinished">Will be called after successfully finish. Will be called asynchronously if set asynchrounousMode is NonUI.</param>
    internal static void RecalculateHeadingNumbers(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode, Action successfullyFinished = null)
    {
        // successfullyFinished is passed as PostExecute. With AsynchronousMode.None, RunOperation
        // invokes it right after the callback; in any other mode, the work and the callback are
        // handed together to the thread pool queue.
        RunOperation($"Recalc heading no. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            string sHeadingNumber = RecalculateMyselfHeadingNumbers(opProvider);
            // The node's own heading is assigned and stored every time, even when it has not
            // changed, unlike its descendants, which are stored only when their value differs.
            opProvider?.HeadingNumber = sHeadingNumber;
            opProvider?.StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);

            // The freshly computed heading becomes the prefix for the children, so a renumbered
            // node renumbers its whole subtree.
            doRecalcChildHeadingNumbers(opProvider, sHeadingNumber, asynchronousMode);
        }, new ThreadQueueWorkItemCallbackParameters
        { PostExecute = (ThreadQueuePostExecuteCallbackParameters p) => successfullyFinished?.Invoke() });
    }

    /// <summary>
    /// Calls RecalculateHeadingNumbers with the same mode for each item in
    /// SiblingOrderPositionItems, and each of those calls cascades to that item's descendants. When
    /// the mode is not None, every sibling's recalculation is queued as a separate work item from
    /// inside the outer one.
    /// </summary>
    public static void RecalculateAllSiblingHeadingNumbers(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode)
    {
        RunOperation($"Recalc sibling heading no. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            opProvider?.SiblingOrderPositionItems?.ForEach((IOrderPositionExtended item) =>
            {
                RecalculateHeadingNumbers(item, asynchronousMode);
            });
        });
    }

    /// <summary>
    /// Works depth-first. Each child's heading is the base with trailing dots trimmed, plus ".",
    /// plus its SiblingIndex + 1; for example, base "2.1" and a child at index 0 give "2.1.1". Only
    /// children whose heading differs are stored, but the recursion always continues, so mismatches
    /// deeper down are still corrected.
    /// </summary>
    private static void doRecalcChildHeadingNumbers(IOrderPositionExtended opProvider, string baseString, AsynchronousMode asynchronousMode)
    {
        if (opProvider != null)
        {
            opProvider.ChildOrderPositionItems?.ForEach((IOrderPositionExtended childOpProvider) =>
            {
                string sNewHeadingNumber = baseString.TrimEnd('.') + "." + (childOpProvider.SiblingIndex + 1);
                if (childOpProvider.HeadingNumber != sNewHeadingNumber)
                {
                    childOpProvider.HeadingNumber = sNewHeadingNumber;
                    childOpProvider.StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
                }

                // Do sibling children.
                doRecalcChildHeadingNumbers(childOpProvider, sNewHeadingNumber, asynchronousMode);
            });
        }
    }

    /// <summary>
    /// Formats the parent chain, not the node itself, so a node with no parent gets an empty
    /// ancestor path.
    /// </summary>
    private static string recalculateParentHierarchyOrderPositions(IOrderPositionExtended opProvider) =>
         recalculateMyHierarchyOrderPositions(opProvider?.ParentOrderPositionItem);

    /// <summary>
    /// Recalculates all child order positions and updates them.
    /// </summary>
    /// <param name="opProvider">Order position provider.</param>
    /// <param name="asynchronousMode">Asynchronous mode. If true, the method is executed on a thread pool thread.</param>
    internal static void RecalculateChildHierarchyOrderPositions(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode)
    {
        // First brings the node's own ancestor path up to date, storing it only on change. It then
        // appends the node's OrderPosition to form the prefix for the children. For example, an
        // ancestor path "0000000001" and an OrderPosition of 3 give the children
        // "0000000001.0000000003".
        RunOperation($"Recalc child hier. order pos. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            // First of all: evaluate our position.
            string sOurOwnPos = recalculateParentHierarchyOrderPositions(opProvider);
            if (opProvider != null && sOurOwnPos != opProvider.ParentHierarchyOrderPositions)
            {
                opProvider.ParentHierarchyOrderPositions = sOurOwnPos;
                opProvider.StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
            }

            // Evaluate our full pos.
            if (!string.IsNullOrEmpty(sOurOwnPos))
            {
                sOurOwnPos += ".";
            }

            // With a null provider this yields "0000000000", but the descent below returns at once
            // for null.
            sOurOwnPos += $"{opProvider?.OrderPosition ?? 0:0000000000}";

            // Go deeper.
            doRecalcChildHierarchyOrderPositions(opProvider, sOurOwnPos, asynchronousMode);
        });
    }

    /// <summary>
    /// Builds the same full path as the recalculation above, but from the stored
    /// ParentHierarchyOrderPositions rather than from the ancestors, so it is only as current as
    /// that stored value. A root with OrderPosition 5 gives "0000000005".
    /// </summary>
    internal static string GetFullOwnHierarchyOrderPositions(IOrderPositionExtended opProvider)
    {
        string s = opProvider?.ParentHierarchyOrderPositions;
        if (!string.IsNullOrEmpty(s))
        {
            s += ".";
        }

        s += $"{opProvider?.OrderPosition ?? 0:0000000000}";
        return s;
    }

    /// <summary>
    /// Make child positions always go from 0 to n.
    /// </summary>
    /// <param name="opProvider">Provider.</param>
    /// <param name="asynchronousMode">Asynchronous mode. If true, the method is executed on a thread pool thread.</param>
    internal static void NormalizeChildHierarchyOrderPositions(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode)
    {
        // Renumbers the children 0, 1, 2… in the order ChildOrderPositionItems returns them. The
        // index advances for every child, whether or not it changed, and every child is then
        // normalized recursively.
        RunOperation($"Normalize child hier. order pos. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            int index = 0;
            opProvider?.ChildOrderPositionItems?.ForEach((IOrderPositionExtended childOpProvider) =>
            {
                if (childOpProvider.OrderPosition != index)
                {
                    // The descendants' ancestor paths embed this child's OrderPosition, so a
                    // changed child is stored and its subtree's paths are recalculated.
                    childOpProvider.OrderPosition = index;
                    childOpProvider.StoreOrderPosition(new OrderPositionStoreInformation { ThreadPoolManager = ThreadPoolManager.Instance, PostExecuteCallback = null, AsynchronousMode = asynchronousMode, UserValue = null });
                    RecalculateChildHierarchyOrderPositions(childOpProvider, asynchronousMode);
                }

                // Recurse!
                NormalizeChildHierarchyOrderPositions(childOpProvider, asynchronousMode);
                index++;
            });
        });
    }

    /// <summary>
    /// Sets each child's ancestor path to baseString, storing only when it differs. It then extends
    /// the base with the child's ten-digit OrderPosition for the grandchildren, and recurses even
    /// when nothing changed.
    /// </summary>
    private static void doRecalcChildHierarchyOrderPositions(IOrderPositionExtended opProvider, string baseString, AsynchronousMode asynchronousMode)
    {
        if (opProvider != null)
        {
            opProvider.ChildOrderPositionItems?.ForEach((IOrderPositionExtended childOpProvider) =>
            {
                if (childOpProvider.ParentHierarchyOrderPositions != baseString)
                {
                    childOpProvider.ParentHierarchyOrderPositions = baseString;
                    childOpProvider.StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
                }

                string s = baseString + $".{childOpProvider.OrderPosition:0000000000}";

                // Do sibling children.
                doRecalcChildHierarchyOrderPositions(childOpProvider, s, asynchronousMode);
            });
        }
    }

    /// <summary>
    /// Prepends each ancestor's padded OrderPosition while walking toward the root, so the root
    /// ends up first; for example, root 1 and child 4 give "0000000001.0000000004". A dot is added
    /// only once a segment exists, so there is never a leading or trailing dot. Fixed width makes
    /// string order match numeric order for non-negative positions.
    /// </summary>
    private static string recalculateMyHierarchyOrderPositions(IOrderPositionExtended opProvider)
    {
        string sNewPos = string.Empty;

        IOrderPositionExtended tmp = opProvider;
        while (tmp != null)
        {
            if (!string.IsNullOrEmpty(sNewPos))
            {
                sNewPos = "." + sNewPos;
            }

            sNewPos = $"{tmp.OrderPosition:0000000000}" + sNewPos;

            tmp = tmp.ParentOrderPositionItem;
        }

        return sNewPos;
    }

    /// <summary>
    /// Recalculates all parent order positions and heading numbers - for this and all child elements!
    /// </summary>
    /// <param name="opProvider">Order position provider to update.</param>
    /// <param name="asynchronousMode">Asynchronous mode. If true, the method is executed on a thread pool thread.</param>
    public static void RecalculateParentHierarchyOrderPositionsFull(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode)
    {
        // Touches only this node: it sets both strings and writes them with a single UPDATE keyed
        // by OrderPositionExtendedItemID, passing cache information for that table. Children are
        // not visited here.
        RunOperation($"Recalc parent hier. order pos. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            if (opProvider?.Project != null)
            {
                // The writability check runs before anything is assigned or written.
                TestRun.EnsureMetadataOwnerWritable(opProvider.Project, opProvider.OrderPositionExtendedItemID, opProvider.OrderPositionExtendedItemTableName);
            }

            string sOurOwnPos = recalculateParentHierarchyOrderPositions(opProvider);
            string sOurOwnHeadingNos = RecalculateMyselfHeadingNumbers(opProvider);
            if (opProvider != null)
            {
                opProvider.ParentHierarchyOrderPositions = sOurOwnPos;
                opProvider.HeadingNumber = sOurOwnHeadingNos;
                IAdoNetParameterCreator parameterCreator = opProvider.Project?.DataQuerier;
                // When Project is null, the in-memory values are still assigned but nothing is
                // written.
                opProvider.Project?.DataQuerier.ExecuteNonQuery("UPDATE [" + opProvider.OrderPositionExtendedItemTableName + "] " +
                    @"SET [ParentHierarchyOrderPositions]=@Ops,
								[HeadingNumbers]=@Hns 
								WHERE [ID]=@ID",
                        opProvider.Project.DataQuerier.CreateParameterCollection(
                            parameterCreator.CreateParameter("@Ops", sOurOwnPos),
                            parameterCreator.CreateParameter("@Hns", sOurOwnHeadingNos),
                            parameterCreator.CreateParameter("@ID", opProvider.OrderPositionExtendedItemID)),
                            new DataCacheInformation(opProvider.OrderPositionExtendedItemTableName));
            }
        });
    }
    /// <summary>
    /// Writes the node's current ancestor path and heading as they stand, without recomputing them;
    /// null values are stored as empty strings. Nothing is written when the project or its
    /// DataQuerier is null. The querier is cast to IAdoNetParameterCreator to build the parameters.
    /// </summary>
    public static void StoreParentHierarchyOrderPositionsAndHeadingNumbers(IOrderPositionExtended opProvider, AsynchronousMode asynchronousMode)
    {
        RunOperation($"Store parent hier. order pos. for type '{opProvider?.OrderPositionExtendedItemTypeName}', ID {opProvider?.OrderPositionExtendedItemID}.", asynchronousMode, (ThreadQueueWorkItemCallbackParameters p) =>
        {
            if (opProvider?.Project != null)
            {
                TestRun.EnsureMetadataOwnerWritable(opProvider.Project, opProvider.OrderPositionExtendedItemID, opProvider.OrderPositionExtendedItemTableName);
            }

            var dataQuerier = opProvider?.Project?.DataQuerier;
            dataQuerier?.ExecuteNonQuery($"UPDATE [{opProvider.OrderPositionExtendedItemTableName}] " +
@"SET [ParentHierarchyOrderPositions]=@Ops, [HeadingNumbers]=@Hns 
								WHERE [ID]=@ID",
                    dataQuerier.CreateParameterCollection(
                        ((IAdoNetParameterCreator)dataQuerier).CreateParameter("@Ops", opProvider.ParentHierarchyOrderPositions ?? string.Empty),
                        ((IAdoNetParameterCreator)dataQuerier).CreateParameter("@Hns", opProvider.HeadingNumber ?? string.Empty),
                        ((IAdoNetParameterCreator)dataQuerier).CreateParameter("@ID", opProvider.OrderPositionExtendedItemID)),
                    new DataCacheInformation(opProvider.OrderPositionExtendedItemTableName));
        });
    }

    /// <summary>
    /// When parameters is omitted, the callback receives null and no PostExecute runs in inline
    /// mode. Otherwise, inline mode reports completion with the description and PostExecuteTag,
    /// while queued modes pass the description, mode, callback and parameters to the pool.
    /// </summary>
    private static void RunOperation(string description, AsynchronousMode mode, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters = null)
    {
        if (mode == AsynchronousMode.None)
        {
            callback(parameters);
            parameters?.PostExecute?.Invoke(new ThreadQueuePostExecuteCallbackParameters { IsCompleted = true, Description = description, Tag = parameters.PostExecuteTag });
        }
        else
        {
            ThreadPoolManager.Instance.QueueWorkItem(description, mode, callback, parameters);
        }
    }
}
