/*
 * Converts cell text to numbers and dates, returning null when the text cannot be parsed.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Parser
{
    using System;

    public interface IExcelParsingUtils
    {
        double? GetDouble(string input);
        DateTime? GetDateTime(string input);
    }
}
