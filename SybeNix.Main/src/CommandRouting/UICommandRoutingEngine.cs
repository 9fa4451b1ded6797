/*
 * Routes commands and UI refresh requests to registered targets: each target is kept in an
 * insertion-ordered list, and a tree is rebuilt from that list whenever targets or control parents
 * change. Focus events find the nearest target control that owns the focused control and store its
 * holder and tree node. Tree routing starts at that node, moves out through its siblings and then
 * its ancestors, and stops once a target reports the command as executed. Refresh requests are
 * collected in a shared deferral object and are carried out on application idle, or at once on
 * request, unless a suspend scope is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SybeNix.Main.AppHost;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.CommandRouting
{
    /// <summary>
    /// Routes UI commands to the registered command routing targets.
    /// <para />
    /// The targets are arranged in a tree that follows the parent/child relation of their controls.
    /// Tree routing starts at the currently focused target and continues with its siblings and then its parents.
    /// Linear routing walks all registered targets in the order they were added.
    /// <para />
    /// UI update requests are collected and performed when the application becomes idle,
    /// or immediately when explicitly requested. Updates can be suspended during bulk changes.
    /// </summary> 
    public sealed class UICommandRoutingEngine
    {
        /// <summary>
        /// Each routing step calls this with one holder, and the routing loop stops when the
        /// returned result is CommandExecuted.
        /// </summary>
        private delegate UICommandResultInformation PerformCoreRoutingAction<in T>(UICommandRoutingTargetHolder target, T targetArgs);

        /// <summary>
        /// Set on the first read of Current and kept after that, so the Idle subscription made in
        /// the constructor lasts as long as the application.
        /// </summary>
        private static UICommandRoutingEngine _current;

        /// <summary>
        /// Raised by NotifyStateDirty, which then also asks for a deferred UI refresh.
        /// </summary>
        public readonly SybeNix.Runtime.Code.Sys.Events.FastSmartWeakEvent<EventHandler<EventArgs>> StateDirty = new ();
        /// <summary>
        /// The authoritative set of targets. Its order sets the linear routing order, the refresh
        /// order and the order of children in the rebuilt tree. No two entries share a target,
        /// because AddTarget removes any equal holder first.
        /// </summary>
        private readonly List<UICommandRoutingTargetHolder> _targetsList = new ();
        /// <summary>
        /// Derived from _targetsList by rebuildTree and cleared on each rebuild. Do not change it
        /// directly, because any change is lost on the next rebuild.
        /// </summary>
        private readonly SybeNix.RuntimeBase.Code.Collections.ITree<UICommandRoutingTargetHolder> _targetsTree = NodeTree<UICommandRoutingTargetHolder>.NewTree();
        /// <summary>
        /// Node of _targetsTree whose holder equals _currentFocusedTarget. It is null when nothing
        /// is focused or when that target is not in the tree, and in either case tree routing
        /// reaches no target.
        /// </summary>
        private SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> _currentFocusedNode;
        private UICommandRoutingTargetHolder _currentFocusedTarget;
        /// <summary>
        /// Shared between immediate and idle refreshes. A refresh is pending from the start, so the
        /// first idle refreshes every target.
        /// </summary>
        private readonly UiUpdateDeferral _updates = new UiUpdateDeferral();

        /// <summary>
        /// Private so that the only instance comes from Current.
        /// </summary>
        private UICommandRoutingEngine()
        {
            Application.Idle += application_Idle;
        }

        /// <summary>
        /// Current routing engine instance of this app.
        /// </summary>
        public static UICommandRoutingEngine Current => _current ?? (_current = new ());

        /// <summary>
        /// Raises StateDirty to listeners first, then queues a refresh that runs on the next idle
        /// unless updates are suspended.
        /// </summary>
        public void NotifyStateDirty()
        {
            StateDirty?.Raise(this, EventArgs.Empty);
            NotifyNeedUpdateUI();
        }

        /// <summary>
        /// Re-adding a target first unregisters it, so the list never holds duplicates and the
        /// focus handlers are never attached twice. After the add, the tree is rebuilt and focus is
        /// recomputed so that the new target can become the routing start at once.
        /// </summary>
        public void AddTarget (IUICommandRoutingTarget target)
        {
            if (target != null)
            {
                RemoveTarget (target);
                _targetsList.Add (new UICommandRoutingTargetHolder (target, this));

                rebuildTree();

                if (target.ObservableControl != null)
                {
                    target.ObservableControl.GotFocus += uICommandRoutingEngine_GotFocus;
                    target.ObservableControl.LostFocus += uICommandRoutingEngine_LostFocus;
                    target.ObservableControl.HandleDestroyed += uICommandRoutingEngine_HandleDestroyed;
                    // Parent changes anywhere up the control chain can move this target in the
                    // tree, so the control and each of its ancestors are watched.
                    wireParentChangedEvents (target.ObservableControl);
                }

                updateCurrentFocusState();
            }
        }

        public bool IsCommandEnabled(UICommand command)
        {
            return IsCommandEnabled(command, UICommandEventArgs.Empty);
        }

        /// <summary>
        /// The result is the processed flag that targets set through the captured local. It stays
        /// false if no target sets it, or if the command's State is true while no project is
        /// loaded, because routing is skipped in that case.
        /// </summary>
        public bool IsCommandEnabled(UICommand command, UICommandEventArgs args)
        {
            var processed = false;
            if (!(command.State is true) || MainHost.Current.CurrentProject.IsLoaded)
            {
                CommandRoutingContext context = new ();
                // The lambda captures processed, so each CheckCommandEnabled call can set the same
                // flag that is returned.
                performTreeRouting<object> (context, (target, _) => target.Target.CheckCommandEnabled(ref processed, command, args), null);
            }
            return processed;
        }

        public void ExecuteCommand (UICommand command, IterateKind iterateKind = IterateKind.Tree)
        {
            ExecuteCommand (command, UICommandEventArgs.Empty, iterateKind);
        }

        /// <summary>
        /// Tree routing begins at the focused target. Linear routing visits every target in the
        /// order it was added. Both stop at the first CommandExecuted, and the routing result is
        /// not returned to the caller.
        /// </summary>
        public void ExecuteCommand(UICommand command, UICommandEventArgs args, IterateKind iterateKind = IterateKind.Tree)
        {
            CommandRoutingContext context = new ();
            switch (iterateKind)
            {
                case IterateKind.Tree:
                    performTreeRouting<object> (context, (target, _) => target.Target.ExecuteCommand (command, args), null);
                    break;
                case IterateKind.Linear:
                    performLinearRouting<object> (context, (target, _) => target.Target.ExecuteCommand (command, args), null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException (nameof (iterateKind));
            }
        }

        /// <summary>
        /// A fresh context per call means each routing pass tracks its own visited targets.
        /// </summary>
        private void performTreeRouting<T>(CommandRoutingContext context, PerformCoreRoutingAction<T> action, T args)
        {
            doPerformCoreRouting (context, _currentFocusedNode, action, args);
        }

        /// <summary>
        /// Walks targets in insertion order with no regard for focus or tree shape, and stops after
        /// the first target that reports CommandExecuted.
        /// </summary>
        private void performLinearRouting<T>(CommandRoutingContext context, PerformCoreRoutingAction<T> action, T args)
        {
            foreach (var target in _targetsList)
            {
                if (context.HasVisitedTarget (target.Target))
                {
                    continue;
                }

                var receptionResult = action (target, args);
                if (receptionResult.CommandResult == UICommandResult.CommandExecuted)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Recursive step. The focused node's target is marked visited and asked first, then every
        /// sibling under the same parent, and finally the call repeats on the parent. Example: with
        /// registered targets Form A &gt; Panel B &gt; Grid C and Grid C focused, the order is C,
        /// the other children of B, B, the siblings of B, then A. Recursion ends at a null node or
        /// at a node without data, which returns ContinueRouting.
        /// </summary>
        private UICommandResultInformation doPerformCoreRouting<T>(CommandRoutingContext context, SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> focusedNode, PerformCoreRoutingAction<T> action, T args)
        {
            if (focusedNode == null || focusedNode.Data == null)
            {
                return new UICommandResultInformation (UICommandResult.ContinueRouting);
            }

            // Stops cycles when a sibling's suggestion points back into a subtree that this pass
            // has already handled.
            if (context.HasVisitedTarget (focusedNode.Data.Target))
            {
                return new UICommandResultInformation (UICommandResult.ContinueRouting);
            }

            context.AddVisitedTarget (focusedNode.Data.Target);

            var receptionResult = action (focusedNode.Data, args);
            if (receptionResult.CommandResult == UICommandResult.CommandExecuted)
            {
                return receptionResult;
            }

            // Siblings are asked without being added to the visited set.
            foreach (var focusedSibling in focusedNode.Parent.Nodes)
            {
                if (focusedSibling != focusedNode)
                {
                    receptionResult = action (focusedSibling.Data, args);
                    if (receptionResult.CommandResult == UICommandResult.CommandExecuted)
                    {
                        return receptionResult;
                    }

                    // Apply continue route to different, currently not focused subtree or node per request
                    if (receptionResult.ContinueTargetSuggestion is { } suggestion)
                    {
                        var suggestedNode = locateNode (suggestion);
                        if (suggestedNode != null)
                        {
                            var nestedResult = doPerformCoreRouting (context, suggestedNode, action, args);
                            if (nestedResult.CommandResult == UICommandResult.CommandExecuted)
                            {
                                return nestedResult;
                            }
                        }
                    }
                }
            }

            // Forward/propagate to parent (recursive)
            return doPerformCoreRouting (context, focusedNode.Parent, action, args);
        }

        /// <summary>
        /// Searches the whole tree for the node whose holder wraps this exact target instance. It
        /// returns null when the target is not registered, and the suggestion is then ignored.
        /// </summary>
        private SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> locateNode (IUICommandRoutingTarget target)
        {
            return _targetsTree.Find (data => data.Target == target);
        }

        /// <summary>
        /// The refresh request comes first so that every target is refreshed later. The target that
        /// owns the control is then refreshed at once, or queued if updates are suspended.
        /// </summary>
        private void uICommandRoutingEngine_GotFocus(object sender, EventArgs e)
        {
            LogCentral.Current.Info ("{0} got focus.", sender);
            NotifyNeedUpdateUI();
            // Focus moves to the nearest target among the sender and its parent controls.
            updateCurrentFocusState(sender as Control);
            UICommandRoutingTargetHolder target = lookupTarget(sender as Control);
            updateTargetUI(target.Target);
        }

        /// <summary>
        /// Runs the same steps as GotFocus, so the sender's owning target stays the routing start
        /// after losing focus until another target gains it.
        /// </summary>
        private void uICommandRoutingEngine_LostFocus(object sender, EventArgs e)
        {
            LogCentral.Current.Info ("{0} lost focus.", sender);
            NotifyNeedUpdateUI();
            updateCurrentFocusState(sender as Control);
            UICommandRoutingTargetHolder target = lookupTarget(sender as Control);
            updateTargetUI(target.Target);
        }

        private void wireParentChangedEvents (Control control)
        {
            while (control != null)
            {
                control.ParentChanged += control_ParentChanged;
                control = control.Parent;
            }
        }

        /// <summary>
        /// A reparented control can change which registered target is its nearest ancestor. The
        /// tree is rebuilt, and the focused node is found again in the new tree.
        /// </summary>
        private void control_ParentChanged(object sender, EventArgs e)
        {
            rebuildTree();
            calcCurrentFocusedNode();
        }

        /// <summary>
        /// Matches by control reference and returns null when no registered target observes this
        /// control.
        /// </summary>
        private UICommandRoutingTargetHolder lookupTarget(Control control)
        {
            UICommandRoutingTargetHolder target = _targetsList
                .FirstOrDefault(target => target.Target.ObservableControl != null && target.Target.ObservableControl == control);

            return target;
        }

        private void uICommandRoutingEngine_HandleDestroyed(object sender, EventArgs e)
        {
            // The sender is the control that raised the event; the target observing it is looked
            // up and removed.
            UICommandRoutingTargetHolder target = lookupTarget(sender as Control);
            // Falls back to the sender itself when no holder observes the control but the sender
            // is a target.
            RemoveTarget (target?.Target ?? sender as IUICommandRoutingTarget);
        }

        /// <summary>
        /// Unsubscribing uses the same handlers that AddTarget attached. The removal passes a new
        /// holder, and since holders are equal when their targets are equal, the stored holder is
        /// the one removed.
        /// </summary>
        public void RemoveTarget(IUICommandRoutingTarget target)
        {
            if (target != null)
            {
                if (target.ObservableControl != null)
                {
                    target.ObservableControl.GotFocus -= uICommandRoutingEngine_GotFocus;
                    target.ObservableControl.LostFocus -= uICommandRoutingEngine_LostFocus;
                    target.ObservableControl.HandleDestroyed -= uICommandRoutingEngine_HandleDestroyed;
                }
                _targetsList.Remove (new UICommandRoutingTargetHolder (target, this));
                rebuildTree();
                updateCurrentFocusState();
            }
        }

        /// <summary>
        /// Recomputes focus by searching the main form's control tree instead of relying on an
        /// event sender. If there is no host, the previous focus is left as it was.
        /// </summary>
        private void updateCurrentFocusState()
        {
            if (MainHost.Current != null)
            {
                Control control = MainHost.Current.MainForm;
                UICommandRoutingTargetHolder foundControl = null;
                doFindDeepestFocusedControlWithInterface(ref foundControl, control);
                _currentFocusedTarget = foundControl;
                calcCurrentFocusedNode();
                _ = foundControl != null;

                dumpTargetTree();
            }
        }

        /// <summary>
        /// Depth-first search that takes only leaf controls, meaning controls with no children,
        /// that are focused, enabled and a target. The first match ends the search. A target
        /// control with child controls is therefore never chosen by this search.
        /// </summary>
        private bool doFindDeepestFocusedControlWithInterface(ref UICommandRoutingTargetHolder interfaceToFind, Control control)
        {
            if (control == null)
            {
                return false;
            }

            if (control.Controls.Count <= 0 && IsFocused(control) && control.Enabled)
            {
                if (control is IUICommandRoutingTarget foundUiControl)
                {
                    interfaceToFind = new UICommandRoutingTargetHolder(foundUiControl, this);
                    return true;
                }
            }

            foreach (Control child in control.Controls)
            {
                if (doFindDeepestFocusedControlWithInterface(ref interfaceToFind, child))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the control or any of its descendants has focus. For a leaf this is the same
        /// as Focused.
        /// </summary>
        public static bool IsFocused (Control c)
        {
            if (c == null)
            {
                return false;
            }
            if (c.Focused)
            {
                return true;
            }
            return c.Controls.Cast<Control> ().Any (IsFocused);
        }

        /// <summary>
        /// Walks up from the given control, including the control itself, to the first one that is
        /// a target. If none is found, focus is cleared.
        /// </summary>
        private void updateCurrentFocusState(Control control)
        {
            while (control != null && !(control is IUICommandRoutingTarget))
            {
                control = control.Parent;
            }

            if (control is not IUICommandRoutingTarget target)
            {
                _currentFocusedTarget = null;
                calcCurrentFocusedNode();
            }
            else
            {
                _currentFocusedTarget = new UICommandRoutingTargetHolder(target, this);
                calcCurrentFocusedNode();
            }

            dumpTargetTree();
        }

        /// <summary>
        /// Roots are targets with no registered ancestor target. Each root's subtree is filled in
        /// from DirectChildTargets, so a target's tree parent is its nearest registered ancestor
        /// control, even when unregistered controls lie between them.
        /// </summary>
        private void rebuildTree()
        {
            _targetsTree.Clear();

            foreach (UICommandRoutingTargetHolder target in _targetsList)
            {
                if (!target.HasParentTargets)
                {
                    SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> rootTreeNode = _targetsTree.AddChild(target);
                    doRebuildTree (target, rootTreeNode);
                }
            }

            dumpTargetTree();
        }

        /// <summary>
        /// DirectChildTargets scans the whole list on each call, so a rebuild costs roughly the
        /// square of the target count times the control depth.
        /// </summary>
        private static void doRebuildTree(UICommandRoutingTargetHolder parentTarget, SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> parentNode)
        {
            foreach (UICommandRoutingTargetHolder child in parentTarget.DirectChildTargets)
            {
                SybeNix.RuntimeBase.Code.Collections.INode<UICommandRoutingTargetHolder> childNode = parentNode.AddChild(child);
                doRebuildTree (child, childNode);
            }
        }

        /// <summary>
        /// One line per node, indented by one tab per depth level, with markers for a visible
        /// control and for the focused target.
        /// </summary>
        private string doDumpTargetTree()
        {
            return _targetsTree.ToStringRecursive(node =>
            {
                var currentFocusTargetMatches = _currentFocusedTarget == node.Data;

                return $"{new string ('\t', node.Depth)}{node.ToString()} {(node.Data.Target.ObservableControl?.Visible == true ? "[visible]" : String.Empty)}{(currentFocusTargetMatches ? "[FOCUSED]" : String.Empty)}{Environment.NewLine}";
            });
        }

        private void dumpTargetTree()
        {
            LogCentral.Current.Info ("Current command routing target tree follows ({0} element(s)):", _targetsTree.Count);
            LogCentral.Current.Info ("------------");
            if (_targetsTree.Count > 0)
            {
                LogCentral.Current.Info (doDumpTargetTree().Trim());
            }
            LogCentral.Current.Info ("------------");
            LogCentral.Current.Info ("Finished dumping current command routing target tree. {0} element(s).", _targetsTree.Count);
        }

        /// <summary>
        /// The node is found by holder equality, which compares targets. The new holder made by
        /// focus tracking therefore matches the holder stored in the tree.
        /// </summary>
        private void calcCurrentFocusedNode()
        {
            if (_currentFocusedTarget == null)
            {
                _currentFocusedNode = null;
                return;
            }

            var currentNode = _targetsTree.Find (t => t == _currentFocusedTarget);
            _currentFocusedNode = currentNode;
        }

        /// <summary>
        /// Wraps a target with a reference to the engine so that it can compute its tree relations
        /// from the engine's list. Equality and hashing depend only on Target, so new holders can
        /// be used freely as lookup keys.
        /// </summary>
        private sealed class UICommandRoutingTargetHolder : IEqualityComparer<UICommandRoutingTargetHolder>, IEquatable<UICommandRoutingTargetHolder>
        {
            /// <summary>
            /// Used only in ToString, to show when this holder was created.
            /// </summary>
            private readonly DateTime _dateCreated;
            private readonly UICommandRoutingEngine _engine;

            public UICommandRoutingTargetHolder(IUICommandRoutingTarget target, UICommandRoutingEngine engine)
            {
                Target = target;
                _engine = engine;
                _dateCreated = DateTime.Now;
            }

            public IUICommandRoutingTarget Target { get; }

            /// <summary>
            /// True when any ancestor control is a registered target, which keeps the holder off
            /// the tree's root level.
            /// </summary>
            public bool HasParentTargets => ParentTargets.Length > 0;

            /// <summary>
            /// Targets whose nearest registered ancestor is this holder, in list order. The result
            /// is recomputed on each read.
            /// </summary>
            public IEnumerable<UICommandRoutingTargetHolder> DirectChildTargets
            {
                get
                {
                    List<UICommandRoutingTargetHolder> foundChilds = [];
                    foreach (UICommandRoutingTargetHolder other in _engine._targetsList)
                    {
                        var otherParent = other.DirectParentTarget;
                        if (otherParent != null && otherParent == this)
                        {
                            foundChilds.Add (other);
                        }
                    }

                    return foundChilds.ToArray();
                }
            }

            /// <summary>
            /// Every registered target found up the parent chain, nearest first. The holder's own
            /// target is skipped.
            /// </summary>
            private UICommandRoutingTargetHolder[] ParentTargets
            {
                get
                {
                    List<UICommandRoutingTargetHolder> foundParents = [];
                    var parentControl = Target.ObservableControl?.Parent;
                    while (parentControl != null)
                    {
                        if (parentControl is IUICommandRoutingTarget uiTarget)
                        {
                            var newHolder = new UICommandRoutingTargetHolder(uiTarget, _engine);
                            if (newHolder != this)
                            {
                                bool alreadyContained = _engine._targetsList.Contains(newHolder);
                                if (alreadyContained)
                                {
                                    foundParents.Add (new UICommandRoutingTargetHolder (uiTarget, _engine));
                                }
                            }
                        }

                        parentControl = parentControl.Parent;
                    }

                    return foundParents.ToArray();
                }
            }

            /// <summary>
            /// The nearest registered target up the parent chain, or null when there is none. It is
            /// the same as the first entry of ParentTargets.
            /// </summary>
            private UICommandRoutingTargetHolder DirectParentTarget
            {
                get
                {
                    var parentControl = Target.ObservableControl?.Parent;
                    while (parentControl != null)
                    {
                        if (parentControl is IUICommandRoutingTarget uiTarget)
                        {
                            var newHolder = new UICommandRoutingTargetHolder(uiTarget, _engine);
                            if (newHolder != this)
                            {
                                if (_engine._targetsList.Contains(newHolder))
                                {
                                    return new UICommandRoutingTargetHolder(uiTarget, _engine);
                                }
                            }
                        }

                        parentControl = parentControl.Parent;
                    }

                    return null;
                }
            }

            public bool Equals(UICommandRoutingTargetHolder x, UICommandRoutingTargetHolder y)
            {
                return x.Equals(y);
            }

            /// <summary>
            /// Uses the target's hash, which agrees with Equals comparing targets.
            /// </summary>
            public int GetHashCode(UICommandRoutingTargetHolder obj)
            {
                return obj.Target.GetHashCode();
            }

            public bool Equals(UICommandRoutingTargetHolder other)
            {
                return Target.Equals(other.Target);
            }

            public override string ToString()
            {
                string targetDump = Target == null ? base.ToString() : Target.ToString();
                return $"{targetDump} (added {_dateCreated})";
            }

            public override bool Equals(object obj)
            {
                var other = obj as UICommandRoutingTargetHolder;
                return (other != null) && Target.Equals(other.Target);
            }

            public override int GetHashCode()
            {
                return Target.GetHashCode();
            }

            /// <summary>
            /// Overridden so that == and != compare targets rather than references, and both
            /// operators accept nulls.
            /// </summary>
            public static bool operator ==(UICommandRoutingTargetHolder a, UICommandRoutingTargetHolder b)
            {
                if (a is null && b is null)
                {
                    return true;
                }

                if (a is null || b is null)
                {
                    return false;
                }

                return a.Equals(b);
            }

            public static bool operator !=(UICommandRoutingTargetHolder a, UICommandRoutingTargetHolder b)
            {
                if (a is null && b is null)
                {
                    return false;
                }

                if (a is null || b is null)
                {
                    return true;
                }

                return !a.Equals(b);
            }
        }

        /// <summary>
        /// Holds the targets already routed during one command routing pass. Membership uses the
        /// targets' own equality.
        /// </summary>
        private class CommandRoutingContext
        {
            private readonly HashSet<IUICommandRoutingTarget> _visitedTargets = [];

            public void AddVisitedTarget(IUICommandRoutingTarget target)
            {
                _visitedTargets.Add (target);
            }

            public bool HasVisitedTarget(IUICommandRoutingTarget target)
            {
                return _visitedTargets.Contains (target);
            }
        }

        /// <summary>
        /// Scopes may be nested. Refreshes wait until the last scope is disposed, and disposing a
        /// scope queues a refresh.
        /// </summary>
        public IDisposable SuspendUpdates() => _updates.Suspend();

        public void NotifyNeedUpdateUI()
        {
            _updates.Request();
        }

        /// <summary>
        /// An immediate refresh still does nothing while suspended, and the request stays queued
        /// until a later idle after the scopes close.
        /// </summary>
        public void NotifyNeedUpdateUI(bool immediatelyRequired)
        {
            _updates.Request();
            if (immediatelyRequired)
            {
                performPendingUpdates();
            }
        }

        private void application_Idle(object sender, EventArgs e)
        {
            performPendingUpdates();
        }

        /// <summary>
        /// Runs only when a refresh is pending and no scope is open, and clears the pending flag
        /// first. For example, two requests before one idle produce a single refresh of every
        /// target.
        /// </summary>
        private void performPendingUpdates()
        {
            if (!_updates.TryConsume())
            {
                return;
            }

            foreach (UICommandRoutingTargetHolder target in _targetsList)
            {
                target.Target.UpdateUI();
            }
        }

        /// <summary>
        /// During suspension the single target's refresh becomes a queued refresh of every target,
        /// which runs after the scopes close.
        /// </summary>
        private void updateTargetUI(IUICommandRoutingTarget target)
        {
            if (_updates.IsSuspended)
            {
                _updates.Request();
                return;
            }

            target.UpdateUI();
        }
    }
}
