/*
 * Turns raw rows into BonusData by mapping column letters to properties, then checks the whole
 * result and returns null if any row fails.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Bonus
{
    using System;
    using System.Collections.Generic;
    using Talneren.Loyalty.BpmCrm.Import.Parser;

    public class ImportDataToBonusDataConverter
    {
        /// <summary>
        /// Keys are the cell indexes A to I, and the parser ignores cells with other indexes.
        /// Amount and dates go through the parsing utils, so text that cannot be parsed leaves them
        /// null.
        /// </summary>
        private readonly Dictionary<string, Action<BonusData, string, IExcelParsingUtils>> _excelConfig =
            new Dictionary<string, Action<BonusData, string, IExcelParsingUtils>>()
            {
                {"A", (BonusData bonus, string value, IExcelParsingUtils _) => bonus.MobilePhone = value},
                {"B", (BonusData bonus, string value, IExcelParsingUtils _) => bonus.Email = value},
                {"C", (BonusData bonus, string value, IExcelParsingUtils _) => bonus.BrandCode = value},
                {"D", (BonusData bonus, string value, IExcelParsingUtils _) => bonus.TypeCode = value},
                {"E", (BonusData bonus, string value, IExcelParsingUtils _) => bonus.OperationName = value},
                {"F", (BonusData bonus, string value, IExcelParsingUtils utils) => bonus.Amount = utils.GetDouble(value)},
                {"G", (BonusData bonus, string value, IExcelParsingUtils utils) => bonus.StartDate = utils.GetDateTime(value)},
                {"H", (BonusData bonus, string value, IExcelParsingUtils utils) => bonus.FinishDate = utils.GetDateTime(value)},
                {"I", (BonusData bonus, string value, IExcelParsingUtils utils) => bonus.ExpenseDate = utils.GetDateTime(value)},
            };
        public List<BonusData> GetBonuses(List<List<ImportDataDto>> importData)
        {
            var parser = new ImportDataParser<BonusData>(new ExcelParsingUtils());
            var bonuses = parser.Parse(importData, _excelConfig);
            if (!Validate(bonuses))
            {
                return null;
            }

            return bonuses;
        }

        /// <summary>
        /// One bad row rejects the whole list. A row passes when Amount parsed and at least one of
        /// the three dates is set; whether that date fits the operation is not checked here. For
        /// example, an amount cell reading "abc" yields null, and the file is rejected.
        /// </summary>
        private bool Validate(List<BonusData> bonuses)
        {
            if (bonuses == null || bonuses.Count == 0)
            {
                return false;
            }

            foreach (var item in bonuses)
            {
                if (item.Amount == null ||
                    (item.StartDate == null && item.FinishDate == null && item.ExpenseDate == null))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
