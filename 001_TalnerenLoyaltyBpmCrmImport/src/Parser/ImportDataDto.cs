/*
 * One cell of an imported row: Index is the column key matched against a parser configuration, and
 * Value is the raw text.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Parser
{
    using System;

    public class ImportDataDto
    {
        public ImportDataDto(string index, string value)
        {
            Value = value;
            Index = index;
        }
        public string Value { get; set; }

        public string Index { get; set; }
    }
}
