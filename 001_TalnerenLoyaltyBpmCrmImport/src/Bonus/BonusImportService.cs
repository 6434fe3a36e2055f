/*
 * Entry point for a bonus import: converts the raw rows, rejects an invalid template and starts
 * the save in the background.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Bonus
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Parser;

    public class BonusImportService : IImportService
    {
        private readonly AddBonusService _addBonusService;
        public BonusImportService(AddBonusService addBonusService)
        {
            _addBonusService = addBonusService;
        }

        public ImportResult Import(List<List<ImportDataDto>> importData)
        {
            try
            {
                var converter = new ImportDataToBonusDataConverter();
                List<BonusData> bonuses = converter.GetBonuses(importData);
                // Null means the converter's validation rejected the data, which is reported as a
                // wrong template.
                if (bonuses == null)
                {
                    return new ImportResult(false, "Выбран некорректный шаблон");
                }

                StartImport(bonuses);
                return new ImportResult(true);
            }
            catch (Exception e)
            {
                return new ImportResult(false, e.Message);
            }
        }

        private void StartImport(List<BonusData> bonuses)
        {
            // The task is not awaited, so Import reports success as soon as the run starts; the
            // outcome of saving reaches the user only through AddBonuses' log entries and
            // reminder.
            Task.Run(() => _addBonusService.AddBonuses(bonuses));
        }
    }
}
