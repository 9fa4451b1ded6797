using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;

/// <summary>
/// Bounded, process-local progress registry for explicit project upgrades.
/// Only one upgrade is active at a time; a bounded number of snapshots remain
/// readable, the oldest ones leave the store when the limit is reached.
/// </summary>
public sealed class ProjectUpgradeProgress
{
    private const int MaxOperations = 32;

    private readonly object _gate = new();
    private readonly Dictionary<Guid, ProjectUpgradeSnapshot> _operations = new();
    private readonly Queue<Guid> _order = new();
    private Guid? _active;

    public bool TryBegin(Guid id, out ProjectUpgradeSnapshot? existing)
    {
        lock (_gate)
        {
            // A known id returns its stored snapshot and false, so a retried start is reported
            // rather than restarted.
            if (_operations.TryGetValue(id, out existing))
            {
                return false;
            }
            if (_active.HasValue)
            {
                return false;
            }
            while (_operations.Count >= MaxOperations)
            {
                // Evicts in insertion order, oldest first. No operation is active here.
                _operations.Remove(_order.Dequeue());
            }
            _active = id;
            _order.Enqueue(id);
            _operations[id] = new ProjectUpgradeSnapshot(id, "checking", false, false, null);
            return true;
        }
    }

    public ProjectUpgradeSnapshot? Read(Guid id)
    {
        lock (_gate)
        {
            return _operations.GetValueOrDefault(id);
        }
    }

    public void Report(Guid id, string phase)
    {
        lock (_gate)
        {
            // Reports for an operation that is no longer active are dropped, so a late phase
            // cannot overwrite the finished snapshot.
            if (_active == id)
            {
                _operations[id] = _operations[id] with { Phase = phase };
            }
        }
    }

    public ProjectUpgradeSnapshot Complete(Guid id, bool succeeded, string? message)
    {
        lock (_gate)
        {
            // Throws KeyNotFoundException if the id was never begun or has been evicted.
            ProjectUpgradeSnapshot snapshot = _operations[id] with
            {
                Phase = "finished",
                Finished = true,
                Succeeded = succeeded,
                Message = message
            };
            _operations[id] = snapshot;
            // Completing a non-active id still rewrites its snapshot but leaves the current active
            // operation running.
            if (_active == id)
            {
                _active = null;
            }
            return snapshot;
        }
    }
}

public sealed record ProjectUpgradeSnapshot(
    Guid OperationId,
    string Phase,
    bool Finished,
    bool Succeeded,
    string? Message);
