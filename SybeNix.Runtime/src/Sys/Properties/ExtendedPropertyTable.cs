using System.Collections.Generic;

namespace SybeNix.Runtime.Code.Sys.Properties
{
    /// <summary>
    /// One named entry of a property bag; DefaultValue holds the value it was added with.
    /// </summary>
    public class PropertySpec
    {
        public PropertySpec(string name, string category, object defaultValue)
        {
            Name = name;
            Category = category;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public string Category { get; }

        public string Description { get; set; }

        public object DefaultValue { get; set; }
    }

    public class PropertyBag
    {
        public List<PropertySpec> Properties { get; } = new List<PropertySpec>();
    }

    public class PropertyTable : PropertyBag
    {
        public Dictionary<string, object> PropValues { get; } = new Dictionary<string, object>();

        public object this[string name]
        {
            get => PropValues.TryGetValue(name, out var value) ? value : null;
            set => PropValues[name] = value;
        }
    }

    /// <summary>
    /// A property table that adds the property on first assignment, so providers fill it with
    /// grid[name] = value or grid[name, category] = value; a second assignment replaces the value.
    /// </summary>
    public class ExtendedPropertyTable : PropertyTable
    {
        public new object this[string name]
        {
            get => base[name];
            set => this[name, null] = value;
        }

        public object this[string name, string category]
        {
            get => base[name];
            set
            {
                var spec = Properties.Find(p => p.Name == name);
                if (spec == null)
                {
                    Properties.Add(new PropertySpec(name, category, value));
                }
                else
                {
                    spec.DefaultValue = value;
                }
                PropValues[name] = value;
            }
        }
    }
}
