/*
 * Defers settings flushes while a per-thread batch is open, and writes settings files so a reader
 * sees either the old file or the complete new one. RunBatch raises a thread-local nesting depth.
 * Flush calls made inside a batch only set a pending flag. When the outermost batch ends, one real
 * flush runs. Synchronous saves are retried according to the decision returned by
 * CheckHandleException. Each attempt writes to a unique temporary file in the target directory,
 * then swaps it into place.
 */
using System.Threading;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using System;
using System.IO;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.Helper
{
    public class BatchedPersistentXmlFilePairStorage : PersistentXmlFilePairStorage
    {
        /// <summary>
        /// Nested RunBatch calls on the same thread share one BatchState. Example: RunBatch(A),
        /// where A calls RunBatch(B) and B calls Flush. The depth goes 1, then 2, and Flush sets
        /// Pending. B's exit brings the depth back to 1 without flushing. A's exit brings it to 0
        /// and runs base.Flush exactly once.
        /// </summary>
        public void RunBatch(Action action)
        {
            ArgumentNullException.ThrowIfNull(action, nameof(action));

            // The state is thread-local, so a batch open on another thread never defers this
            // thread's flushes.
            var state = _batches.Value;
            state.Depth++;
            // The action's failure is kept so that a failing final flush can be reported together
            // with it.
            Exception actionError = null;
            try
            {
                action();
            }
            catch (Exception exception)
            {
                actionError = exception;
                // Rethrowing keeps the original stack trace; the finally block still closes the
                // batch and flushes.
                throw;
            }
            finally
            {
                state.Depth--;
                if (state.Depth == 0 && state.Pending)
                {
                    // Pending is cleared before flushing, so a flush that throws is not repeated
                    // when a later batch ends.
                    state.Pending = false;
                    try
                    {
                        // Measure returns null when timing is disabled, and a using statement
                        // accepts a null resource.
                        using (DialogCloseTiming.Measure("UserSettings",
                            "batch-flush"))
                            base.Flush();
                    }
                    catch (Exception flushError)
                        when (actionError != null)
                    {
                        // This is reached only when the action also failed, so neither error hides
                        // the other. When the action succeeded, the filter is false and the flush
                        // error propagates unchanged.
                        throw new AggregateException(
                            "Settings operation and its final flush failed.",
                            actionError,
                            flushError);
                    }
                }
            }
        }

        /// <summary>
        /// Inside a batch on this thread, the flush is only recorded and runs when the outermost
        /// RunBatch exits.
        /// </summary>
        public override void Flush()
        {
            var state = _batches.Value;
            if (state.Depth > 0)
            { state.Pending = true; return; }

            base.Flush();
        }

        protected override void SaveToFile(XmlDocument document, string filePath)
        {
            if (AsyncStore)
            { base.SaveToFile(document, filePath); return; }
            ArgumentNullException.ThrowIfNull(filePath, nameof(filePath));
            // One timing measurement covers all attempts, including the sleeps between retries.
            using (DialogCloseTiming.Measure("UserSettings", "xml-write"))
            for (int counter = 0;; counter++)
            {
                try
                {
                    WriteSettingsAtomically(document, filePath);
                    return;
                }
                catch (Exception ex)
                {
                    // The counter is the zero-based attempt number that has just failed.
                    var decision = CheckHandleException(counter, ex);
                    switch (decision.Result)
                    {
                        case CheckHandleExceptionResult.DoLoop:
                            // Retries sleep only while the counter is 0 through 9, so DoLoop
                            // allows at most 11 attempts. A failure at counter 10 falls through to
                            // InterruptLoop.
                            if (counter < 10)
                            {
                                Thread.Sleep(decision.SleepDelay);
                                break;
                            }
                            goto case CheckHandleExceptionResult.InterruptLoop;
                        // The save is abandoned with only a warning. WriteSettingsAtomically's
                        // finally has already removed any temporary file.
                        case CheckHandleExceptionResult.IgnoreException:
                            LogCentral.Current.Warn(ex,
                                "Settings write ignored by the configured persistence error handler.");
                            return;
                        case CheckHandleExceptionResult.InterruptLoop:
                            // Inside the catch block, throw rethrows the caught write exception
                            // with its original stack.
                            throw;
                        default:
                            throw new ArgumentOutOfRangeException(
                                nameof(decision.Result),
                                decision.Result,
                                "Unknown persistence error decision.");
                    }
                }
            }
        }

        /// <summary>
        /// The full XML is written and flushed to disk in a temporary file before it replaces the
        /// target. A failed write therefore leaves the existing settings file untouched.
        /// </summary>
        private static void WriteSettingsAtomically(
            XmlDocument document,
            string filePath)
        {
            var fullPath = Path.GetFullPath(filePath);
            var directory = Path.GetDirectoryName(fullPath);
            Directory.CreateDirectory(directory);
            // The temporary file sits in the target's own directory so Replace and Move stay on
            // one volume. The GUID together with CreateNew means an existing file is never
            // overwritten.
            var temporaryPath = Path.Combine(directory,
                ".garravio-settings-" + Guid.NewGuid().ToString("N") + ".tmp");

            try
            {
                using (var stream = new FileStream(
                    temporaryPath,
                    FileMode.CreateNew,
                    FileAccess.Write,
                    FileShare.None))
                {
                    // UTF8Encoding(true) writes a byte order mark. CloseOutput is false so the
                    // stream stays open for the disk flush after the writer is disposed.
                    using (var writer = System.Xml.XmlWriter.Create(
                        stream,
                        new System.Xml.XmlWriterSettings
                        {
                            Encoding = new System.Text.UTF8Encoding(true),
                            Indent = true,
                            IndentChars = "    ",
                            NewLineChars = Environment.NewLine,
                            NewLineHandling = System.Xml.NewLineHandling.Entitize,
                            CloseOutput = false,
                        }))
                    {
                        // WriteStartDocument emits its own declaration, so declaration nodes in
                        // the document are skipped below to avoid writing a second one.
                        writer.WriteStartDocument();
                        foreach (XmlNode node in document.ChildNodes)
                        {
                            if (node is System.Xml.XmlDeclaration)
                            { continue; }

                            // An "xml" processing instruction is declaration-like even when it is
                            // not typed as XmlDeclaration, so it is skipped as well.
                            if (node is System.Xml.XmlProcessingInstruction processingInstruction
                                && processingInstruction.Target == "xml")
                            { continue; }

                            node.WriteTo(writer);
                        }
                        writer.WriteEndDocument();
                    }

                    // Flushing with true pushes operating-system buffers to disk before the file
                    // is swapped in.
                    stream.Flush(true);
                }

                // File.Replace requires the destination to exist; a null backup path keeps no
                // backup. The first save of a file uses Move instead.
                if (File.Exists(fullPath))
                { File.Replace(temporaryPath, fullPath, null); }
                else
                { File.Move(temporaryPath, fullPath); }
            }
            finally
            {
                // After a successful swap the temporary file no longer exists; after a failure it
                // is deleted here. A cleanup failure is only logged so it cannot replace the
                // original exception.
                try
                {
                    if (File.Exists(temporaryPath))
                    { File.Delete(temporaryPath); }
                }
                catch(Exception ex)
                {
                    LogCentral.Current.Warn(ex,
                        "Temporary settings file cleanup failed.");
                }
            }
        }

        private readonly ThreadLocal<BatchState> _batches = new ThreadLocal<BatchState>(() =>
            new BatchState());

        private sealed class BatchState
        {
            /// <summary>
            /// Depth counts how many RunBatch calls are open on this thread, and Pending records a
            /// deferred flush.
            /// </summary>
            internal int Depth;
            internal bool Pending;
        }
    }
}
