/*
 * Pairs a dictionary field with the text to write into it, and stores a null value as an empty
 * string.
 */
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    public class UpdateValue
    {
        public UpdateValue(BtrField field) => Field = field;

        public BtrField Field { get; }

        public string Value { get; private set; }

        public void AddValue(string value) => Value = value ?? string.Empty;
    }
}
