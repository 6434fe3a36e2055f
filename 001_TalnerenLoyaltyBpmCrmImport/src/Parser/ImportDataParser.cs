/*
 * Builds one T per row by running the configured setter for each cell whose index has one.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Parser
{
    using System;
    using System.Collections.Generic;

    public class ImportDataParser<T> : IImportDataParser<T> where T : new()
    {
        private readonly IExcelParsingUtils _parsingUtils;
        public ImportDataParser(IExcelParsingUtils parsingUtils)
        {
            _parsingUtils = parsingUtils;
        }
        /// <summary>
        /// Output keeps row order, and AddBonusService derives row numbers from list positions.
        /// Cells with no setter are ignored, a repeated index lets the later cell win, and an empty
        /// row still yields a default T.
        /// </summary>
        public List<T> Parse(
            List<List<ImportDataDto>> importData,
            Dictionary<string, Action<T, string, IExcelParsingUtils>> config)
        {
            var result = new List<T>();
            foreach (var row in importData)
            {
                var entity = new T();
                foreach (var cell in row)
                {
                    var index = cell.Index;
                    var value = cell.Value;
                    if (config.ContainsKey(index))
                    {
                        config[index].Invoke(entity, value, _parsingUtils);
                    }
                }

                result.Add(entity);
            }

            return result;
        }
    }
}
