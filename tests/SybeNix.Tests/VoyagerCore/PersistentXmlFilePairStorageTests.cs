/*
 * Tests PersistentXmlFilePairStorage, a key-value store kept in an XML file. Values saved through
 * PersistanceHelper must come back in a second instance that reads the same file. A write that
 * cannot succeed must go through the Error event's retry loop before it throws.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Xunit;

namespace SybeNix.Tests.VoyagerCore;

public class PersistentXmlFilePairStorageTests
{
    [Fact]
    public void Saved_values_survive_a_reload_from_the_file()
    {
        var file = Path.Combine(Path.GetTempPath(), "pairs-" + Guid.NewGuid().ToString("N") + ".xml");
        try
        {
            var storage = new PersistentXmlFilePairStorage { FilePath = file };
            PersistanceHelper.SaveValue(storage, "Form.Checked", true);
            PersistanceHelper.SaveValue(storage, "Form.Index", 3);
            // The "Gone" value is saved and then deleted, so the reload finds no entry and
            // RestoreValue returns the given fallback.
            PersistanceHelper.SaveValue(storage, "Gone", "x");
            storage.DeleteValue("Gone");
            // SerializeValue stores the string array as one value, and DeserializeValue turns it
            // back into an array.
            PersistanceHelper.SerializeValue(storage, "Tree.Path", new[] { "Root", "Child" });

            // A new instance on the same path reads from the file, so these checks only pass if
            // the first instance wrote its values to disk.
            var reloaded = new PersistentXmlFilePairStorage { FilePath = file };

            Assert.True(ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue(reloaded, "Form.Checked", false)));
            Assert.Equal(3, ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(reloaded, "Form.Index")));
            Assert.Equal("fallback", PersistanceHelper.RestoreValue(reloaded, "Gone", "fallback"));
            Assert.Equal(new[] { "Root", "Child" }, PersistanceHelper.DeserializeValue(reloaded, "Tree.Path"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void A_failing_write_asks_the_Error_handler_and_throws_when_it_gives_up()
    {
        var folder = Path.Combine(Path.GetTempPath(), "pairs-dir-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            // The path is a folder, so every write fails.
            var storage = new PersistentXmlFilePairStorage { FilePath = folder };
            var retries = new List<int>();
            storage.Error += (_, e) =>
            {
                retries.Add(e.RetryCount);
                // The handler retries on the first error (RetryCount 0) and gives up on the second
                // (RetryCount 1). It therefore runs twice before PersistValue throws.
                e.Result = e.RetryCount < 1 ? CheckHandleExceptionResult.Retry : CheckHandleExceptionResult.InterruptLoop;
            };

            Assert.Throws<PersistentPairStorageException>(() => storage.PersistValue("a", 1));
            // RetryCount starts at 0 and rises by one for each retry.
            Assert.Equal(new[] { 0, 1 }, retries);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
