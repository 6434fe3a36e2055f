// Stand-in for the Apple Wallet pass library: a labelled text field of a pass.
namespace Passbook.Generator.Fields
{
    public class StandardField
    {
        public StandardField(string key, string label, string value)
        {
            Key = key;
            Label = label;
            Value = value;
        }

        public string Key { get; }
        public string Label { get; }
        public string Value { get; }
    }
}
