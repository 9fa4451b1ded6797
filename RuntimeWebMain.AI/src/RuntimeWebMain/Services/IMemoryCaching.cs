namespace RuntimeWebMain.Services
{
    /// <summary>
    /// Process-wide cache of values by key.
    /// </summary>
    public interface IMemoryCaching
    {
        T? GetValue<T>(string key);
        void SetValue<T>(string key, T value);
        void RemoveValue(string key);
    }
}
