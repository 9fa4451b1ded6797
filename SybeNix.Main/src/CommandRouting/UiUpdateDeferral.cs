using System;

namespace SybeNix.Main.CommandRouting
{
    /// <summary>
    /// Small mechanism to defer UI refreshes during bulk changes: while a suspend scope is open,
    /// no refresh is performed; disposing a scope requests a refresh, which is then performed
    /// once no scope is open any more.
    /// </summary>
    internal sealed class UiUpdateDeferral
    {
        private int depth;
        /// <summary>
        /// Starts pending, so the first idle after creation refreshes all targets once.
        /// </summary>
        private bool pending = true;

        internal bool IsSuspended => depth > 0;

        internal void Request() => pending = true;

        internal bool TryConsume()
        {
            // While suspended the request stays pending instead of being dropped.
            if (IsSuspended || !pending)
            {
                return false;
            }

            pending = false;
            return true;
        }

        internal IDisposable Suspend()
        {
            depth++;
            return new Scope (this);
        }

        private sealed class Scope : IDisposable
        {
            private UiUpdateDeferral current;

            public Scope(UiUpdateDeferral owner) => current = owner;

            public void Dispose()
            {
                // Clearing the owner makes a second Dispose do nothing, so depth is decremented
                // only once per scope.
                var owner = current;
                if (owner is null)
                {
                    return;
                }

                current = null;
                owner.depth--;
                // Each ended scope requests a refresh, even if nothing was requested during the
                // suspension.
                owner.Request();
            }
        }
    }
}
