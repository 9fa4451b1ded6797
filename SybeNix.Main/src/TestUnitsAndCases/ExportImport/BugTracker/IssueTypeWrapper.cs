/*
 * Pairs an issue type's display name with its value. ToString returns Name, so list controls show
 * the name while code reads Value.
 */
namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    class IssueTypeWrapper
    {
        public string Name { get; }
        public string Value { get; }

        public IssueTypeWrapper(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
