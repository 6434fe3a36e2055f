/*
 * Turns indexed cell rows into objects; T needs a parameterless constructor because one object is
 * created per row.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Parser
{
    using System;
    using System.Collections.Generic;

    public interface IImportDataParser<T> where T : new()
    {
        List<T> Parse(
            List<List<ImportDataDto>> importData,
            Dictionary<string, Action<T, string, IExcelParsingUtils>> excelConfiguration);
    }
}
