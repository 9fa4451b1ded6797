using System.Text;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    /// <summary>
    /// Collects "label: value" lines for a readable summary.
    /// </summary>
    public sealed class DumpBuilder
    {
        private readonly StringBuilder _text = new StringBuilder();

        public void AddLine(string label, object value)
        {
            _text.Append(label).Append(": ").Append(value).AppendLine();
        }

        public override string ToString() => _text.ToString().TrimEnd();
    }
}
