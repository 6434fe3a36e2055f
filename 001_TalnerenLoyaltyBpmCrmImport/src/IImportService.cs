/*
 * Contract for an importer that takes parsed rows, each a list of indexed cells.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    using System.Collections.Generic;
    using Talneren.Loyalty.BpmCrm.Import.Parser;

    public interface IImportService
    {
        ImportResult Import(List<List<ImportDataDto>> importData);
    }
}
