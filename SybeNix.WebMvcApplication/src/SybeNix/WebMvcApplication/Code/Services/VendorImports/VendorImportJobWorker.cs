/*
 * Runs vendor imports as a background queue worker. Drain claims queued jobs and hands each to
 * Process, and ApplyPending imports one job batch by batch. A job can resume: the
 * external-ID-to-test-case map is rebuilt from saved receipts, work starts at NextBatch, and a
 * command already prepared for a batch is reused. Each batch is previewed, prepared, applied and
 * then has its receipt saved, in that order.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

internal sealed partial class VendorImportJobWorker(VendorImportJobStore store, AdminAppManager manager,
    DemoAiBudgetOptions demo, ILogger<VendorImportJobWorker> logger) {
    /// <summary>
    /// In demo mode this returns at once and never reads the queue. After a claimed job the loop
    /// claims again without waiting; only an empty queue or a failure leads to the delay.
    /// </summary>
    internal async Task Drain(TimeSpan pollInterval, CancellationToken token) {
        if (demo.Enabled) {
            return;
        }

        // Starts true so interrupted jobs are recovered before the first claim, and is set again
        // after a queue failure so recovery runs on the next pass.
        var needsRecovery = true;
        while (!token.IsCancellationRequested) {
            try {
                if (needsRecovery) {
                    store.RecoverInterrupted();
                    needsRecovery = false;
                }

                var job = store.Claim();
                if (job != null) {
                    await Process(job, token);
                    continue;
                }
            } catch (Exception ex) when (ex is not OperationCanceledException) {
                logger.LogError(ex, "Could not read or update the vendor import work queue.");
                needsRecovery = true;
            }

            await Task.Delay(pollInterval, token);
        }
    }

    internal static void ApplyPending(VendorImportJobStore store, VendorImportJob job, Project project,
        User user, CancellationToken token) {
        var input = store.ReadInput(job.Id);
        var package = input.RestorePackage();
        if (string.IsNullOrEmpty(input.TargetContextFingerprint)) {
            throw new VendorMigrationException("PreviewChanged");
        }

        // The full preview is checked only on a fresh job (NextBatch 0 with no stored batch 0); a
        // resumed job skips it.
        if (job.NextBatch == 0 && store.GetBatch(job.Id, 0) is null) {
            var preview = VendorMigrationService.PreviewForBackgroundImport(project, user, package, job.TargetUnitId);
            if (!preview.CanApply || preview.Fingerprint != input.ConfirmedFingerprint) {
                throw new VendorMigrationException("PreviewChanged");
            }
        }

        // Duplicate external IDs make ToDictionary throw. Targets start from the existing targets,
        // overlaid with items from saved receipts, so batches after a restart can resolve IDs
        // created earlier.
        var sources = package.Cases.ToDictionary(source => source.ExternalId, StringComparer.Ordinal);
        var edges = package.Relationships.ToLookup(edge => edge.FromExternalId, StringComparer.Ordinal);
        var targets = new Dictionary<string, int>(input.ExistingTargets, StringComparer.Ordinal);
        foreach (VendorMigrationItem item in store.ReadReceipts(job.Id).SelectMany(receipt => receipt.Items)) {
            targets[item.ExternalId] = item.TestCaseId!.Value;
        }

        for (var batch = job.NextBatch; batch < input.Batches.Length; batch++) {
            token.ThrowIfCancellationRequested();
            // A false CanContinue, or a null prepared command, ends the run without an error.
            if (!store.CanContinue(job.Id)) {
                return;
            }

            var ids = input.Batches[batch];
            // An empty last batch carries the result import only when the package has one, and it
            // is prepared with the confirmed fingerprint instead of a batch preview.
            if (ids.Length == 0 && package.ResultImport is not null &&
                batch == input.Batches.Length - 1) {
                var finalCommand = store.PrepareBatch(job.Id, batch, input.ConfirmedFingerprint);
                if (finalCommand is null) {
                    return;
                }

                VendorMigrationReceipt finalReceipt = VendorMigrationService.CompleteBackgroundResultRun(project,
                    user, package, job.TargetUnitId, targets, finalCommand.Fingerprint,
                    Guid.Parse(finalCommand.OperationId), token, input.TargetContextFingerprint);
                store.SaveReceipt(job.Id, batch, finalCommand, finalReceipt);
                continue;
            }

            VendorMigrationCase[] batchCases = [.. ids.Select(id => sources[id])];
            // Decisions are kept only for attributes with a non-blank value in this batch,
            // ignoring case; for example, Priority "High" and Owner " " keep only Priority.
            // BatchFieldDecisions take precedence over the package's own.
            var fieldsWithValues = batchCases.SelectMany(item => item.Attributes)
                .Where(pair => !string.IsNullOrWhiteSpace(pair.Value))
                .Select(pair => pair.Key)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            var batchPackage = package with {
                Cases = batchCases,
                ResultImport = null,
                ExecutionHistory = null,
                Relationships = [.. ids.SelectMany(id => edges[id])],
                RequirementLinks = package.RequirementLinks?.Where(link => ids.Contains(
                    link.CaseExternalId)).ToArray(),
                FieldDecisions = (input.BatchFieldDecisions ?? package.FieldDecisions)?
                    .Where(pair => fieldsWithValues.Contains(pair.Key))
                    .ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.OrdinalIgnoreCase),
            };

            // A saved command is reused with its fingerprint and operation ID, so a rerun does not
            // preview again.
            var command = store.GetBatch(job.Id, batch);
            if (command is null) {
                VendorMigrationPreview preview = VendorMigrationService.PreviewBackgroundBatch(project,
                    user, batchPackage, job.TargetUnitId, targets, input.TargetContextFingerprint);
                if (!preview.CanApply) {
                    throw new VendorMigrationException("Conflict");
                }

                command = store.PrepareBatch(job.Id, batch, preview.Fingerprint);
                if (command is null) {
                    return;
                }
            }

            VendorMigrationReceipt receipt = VendorMigrationService.ApplyBackgroundBatch(project, user,
                batchPackage, job.TargetUnitId, targets, command.Fingerprint, Guid.Parse(command.OperationId),
                token, input.TargetContextFingerprint);
            store.SaveReceipt(job.Id, batch, command, receipt);
            // Later batches can then resolve references to cases created here.
            foreach (VendorMigrationItem item in receipt.Items) {
                targets[item.ExternalId] = item.TestCaseId!.Value;
            }
        }
    }
}
