namespace Talneren.Loyalty.BpmCrm.Import
{
    using System.Collections.Generic;
    using BPMSoft.Core;
    using Talneren.Loyalty.BpmCrm.Import.Bonus;
    using Talneren.Loyalty.BpmCrm.Import.Parser;

    /// <summary>
    /// The class the CRM host calls with an imported sheet. It joins the logger, the reminding
    /// service and the bonus services for that one file.
    /// </summary>
    public class BonusImportStarter
    {
        /// <summary>
        /// {0} = rows saved, {1} = total rows, {2} = file name.
        /// </summary>
        private const string CaptionTemplate = "Импорт бонусов из файла {2}: добавлено {0} из {1} записей";
        private readonly UserConnection _userConnection;

        public BonusImportStarter(UserConnection userConnection)
        {
            _userConnection = userConnection;
        }

        public ImportResult Import(string fileName, List<List<ImportDataDto>> importData)
        {
            var logger = new DbLogger(_userConnection, fileName);
            var remindingService = new BpmRemindingService(_userConnection, fileName, CaptionTemplate);
            var addBonusService = new AddBonusService(_userConnection, remindingService, logger);
            return new BonusImportService(addBonusService).Import(importData);
        }
    }
}
