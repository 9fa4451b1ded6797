using System.Globalization;
using System.Xml;

namespace Ralvenor.VoyagerLibrary.Core.Tools.Storage
{
    /// <summary>
    /// Supplies a value the storage does not hold.
    /// </summary>
    public delegate object RetrieveValueDelegate(string name);

    /// <summary>
    /// A store of named values (settings).
    /// </summary>
    public interface IPersistentPairStorage
    {
        RetrieveValueDelegate ExternalValueRetriever { get; set; }
        void PersistValue(string name, object value);
        object RetrieveValue(string name);
        object RetrieveValue(string name, object fallBackValue);
        void DeleteValue(string name);
        string[] GetAllNames();
        void Flush();
    }

    public enum CheckHandleExceptionResult
    {
        InterruptLoop,
        DoLoop,
        IgnoreException,
        Retry = DoLoop,
        Ignore = IgnoreException
    }

    public class PersistentPairStorageErrorEventArgs : EventArgs
    {
        public PersistentPairStorageErrorEventArgs(Exception exception, int retryCount)
        {
            Exception = exception;
            RetryCount = retryCount;
        }

        public Exception Exception { get; }
        public int RetryCount { get; }

        /// <summary>
        /// What the storage does next; without a handler the error is thrown.
        /// </summary>
        public CheckHandleExceptionResult Result { get; set; } = CheckHandleExceptionResult.InterruptLoop;
    }

    public class PersistentPairStorageException : Exception
    {
        public PersistentPairStorageException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The decision about a failed file access: what to do and how long to wait before the next
    /// try.
    /// </summary>
    public sealed class CheckHandleExceptionDecision
    {
        public CheckHandleExceptionResult Result { get; set; }
        public TimeSpan SleepDelay { get; set; }
    }

    /// <summary>
    /// Keeps the values in an XML file (FilePath), as text in invariant culture; the file is read
    /// on first access and written on every change (Flush). With AsyncStore the write runs in the
    /// background.
    /// </summary>
    public class PersistentXmlFilePairStorage : IPersistentPairStorage
    {
        private readonly object _sync = new();
        private Dictionary<string, string> _values;
        private Task _pendingWrite = Task.CompletedTask;

        public string FilePath { get; set; }
        public bool AsyncStore { get; set; }
        public RetrieveValueDelegate ExternalValueRetriever { get; set; }

        /// <summary>
        /// Raised when reading or writing the file failed; the handler decides about a retry.
        /// </summary>
        public event EventHandler<PersistentPairStorageErrorEventArgs> Error;

        public void PersistValue(string name, object value)
        {
            lock (_sync)
            {
                values[name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            Flush();
        }

        public object RetrieveValue(string name) => RetrieveValue(name, null);

        public object RetrieveValue(string name, object fallBackValue)
        {
            lock (_sync)
            {
                if (values.TryGetValue(name, out var v)) return v;
            }
            return ExternalValueRetriever?.Invoke(name) ?? fallBackValue;
        }

        public void DeleteValue(string name)
        {
            bool removed;
            lock (_sync)
            {
                removed = values.Remove(name);
            }
            if (removed) Flush();
        }

        public string[] GetAllNames()
        {
            lock (_sync)
            {
                return values.Keys.ToArray();
            }
        }

        /// <summary>
        /// Reads the file again and takes over its values, over the ones in memory.
        /// </summary>
        public void MergeFromFile()
        {
            var fromFile = load();
            lock (_sync)
            {
                foreach (var pair in fromFile) values[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Drops the values in memory and reads the file again, so that they are the file's.
        /// </summary>
        public void RefreshFromFile()
        {
            var fromFile = load();
            lock (_sync) _values = fromFile;
        }

        public virtual void Flush()
        {
            if (string.IsNullOrEmpty(FilePath)) return;
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("settings"));
            lock (_sync)
            {
                foreach (var pair in values)
                {
                    var e = (XmlElement)root.AppendChild(doc.CreateElement("setting"));
                    e.SetAttribute("name", pair.Key);
                    if (pair.Value == null) e.SetAttribute("null", "true");
                    else e.InnerText = pair.Value;
                }
            }
            SaveToFile(doc, FilePath);
        }

        protected virtual void SaveToFile(XmlDocument document, string filePath)
        {
            if (AsyncStore)
            {
                lock (_sync)
                {
                    _pendingWrite = _pendingWrite.ContinueWith(_ => withRetries(() => write(document, filePath)), TaskScheduler.Default);
                }
                return;
            }
            withRetries(() => write(document, filePath));
        }

        /// <summary>
        /// Asks the Error handlers what to do about a failed access; without a handler the error
        /// ends the loop.
        /// </summary>
        protected CheckHandleExceptionDecision CheckHandleException(int counter, Exception exception)
        {
            var args = new PersistentPairStorageErrorEventArgs(exception, counter);
            Error?.Invoke(this, args);
            return new CheckHandleExceptionDecision
            {
                Result = args.Result,
                SleepDelay = TimeSpan.FromMilliseconds(100 * (counter + 1))
            };
        }

        private Dictionary<string, string> values => _values ??= load();

        private Dictionary<string, string> load()
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)) return result;
            withRetries(() =>
            {
                var doc = new XmlDocument();
                doc.Load(FilePath);
                foreach (XmlElement e in doc.SelectNodes("/settings/setting")!)
                {
                    result[e.GetAttribute("name")] = e.GetAttribute("null") == "true" ? null : e.InnerText;
                }
            });
            return result;
        }

        private static void write(XmlDocument document, string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            document.Save(filePath);
        }

        private void withRetries(Action action)
        {
            for (var counter = 0; ; counter++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception x) when (x is IOException or UnauthorizedAccessException or XmlException)
                {
                    var decision = CheckHandleException(counter, x);
                    switch (decision.Result)
                    {
                        case CheckHandleExceptionResult.DoLoop when counter < 10:
                            Thread.Sleep(decision.SleepDelay);
                            break;
                        case CheckHandleExceptionResult.IgnoreException:
                            return;
                        default:
                            throw new PersistentPairStorageException($"Cannot access the settings file '{FilePath}'.", x);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves and restores values in a pair storage, by default the application's Storage.
    /// </summary>
    public static class PersistanceHelper
    {
        public static IPersistentPairStorage Storage { get; set; }

        public static void SaveValue(string name, object value) => SaveValue(Storage, name, value);

        public static void SaveValue(IPersistentPairStorage storage, string name, object value) => storage?.PersistValue(name, value);

        public static object RestoreValue(string name) => RestoreValue(Storage, name, null);

        public static object RestoreValue(string name, object fallBackValue) => RestoreValue(Storage, name, fallBackValue);

        public static object RestoreValue(IPersistentPairStorage storage, string name) => RestoreValue(storage, name, null);

        public static object RestoreValue(IPersistentPairStorage storage, string name, object fallBackValue) =>
            storage == null ? fallBackValue : storage.RetrieveValue(name, fallBackValue);

        /// <summary>
        /// Stores an object (e.g. a string array) as its type name, a line break and its XML.
        /// </summary>
        public static void SerializeValue(IPersistentPairStorage storage, string name, object value) =>
            SaveValue(storage, name, value == null ? null : value.GetType().AssemblyQualifiedName + "\n" + Text.StringHelper.SerializeToString(value));

        public static object DeserializeValue(IPersistentPairStorage storage, string name)
        {
            var text = RestoreValue(storage, name) as string;
            var split = text?.IndexOf('\n') ?? -1;
            var type = split > 0 ? Type.GetType(text.Substring(0, split)) : null;
            return type == null ? null : Text.StringHelper.DeserializeFromString(type, text.Substring(split + 1), true);
        }
    }
}
