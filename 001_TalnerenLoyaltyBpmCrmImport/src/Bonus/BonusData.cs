/*
 * Holds one spreadsheet row of bonus input, filled column by column by the converter. The nullable
 * amount and dates stay null when a cell is missing or cannot be parsed.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Bonus
{
    using System;

    public class BonusData
    {
        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public string BrandCode { get; set; }

        public string TypeCode { get; set; }

        public double? Amount { get; set; }
        public string OperationName { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? FinishDate { get; set; }

        public DateTime? ExpenseDate { get; set; }
    }
}
