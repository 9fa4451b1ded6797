/*
 * Pairs a stored query's display name with its value. ToString returns Name, so list controls show
 * the name while code reads Value.
 */
namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    class StoredQueryWrapper
    {
        public string Name { get; }
        public string Value { get; }

        public StoredQueryWrapper(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        override  public  string ToString()
        {
            return this.Name;
        }
    }
}
