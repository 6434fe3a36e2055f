/*
 * Saves bonus movement records for a list of parsed bonus rows and reports the outcome. AddBonuses
 * loads three code-to-id lookups once (bonus types, brands and operations), then runs AddBonus on
 * each row. AddBonus resolves the type, operation and contact, and calls InsertBonus only when all
 * three are found. _rowNumber holds the current row and is read by GenerateLogMessage, so it is
 * set before each row's lookups run. A row that fails is logged and skipped, and a reminder with
 * success and total counts ends the run.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Bonus
{
    using System;
    using System.Collections.Generic;
    using BPMSoft.Core;
    using BPMSoft.Core.DB;
    using Talneren.Loyalty.BpmCrm.Import.Extension;
    public class AddBonusService
    {
        private readonly UserConnection _userConnection;
        private readonly BpmRemindingService _remindingService;
        private readonly IImportLogger _logger;

        /// <summary>
        /// Filled by FillDictionaries at the start of each AddBonuses call, and read by the
        /// Get...Id methods, so they must be filled before any row is processed.
        /// </summary>
        private Dictionary<string, Guid> _bonusTypes;
        private Dictionary<string, Guid> _brands;
        private Dictionary<string, Guid> _operations;
        /// <summary>
        /// Position of the row being processed, offset by two from its list index, and prefixed to
        /// each message by GenerateLogMessage.
        /// </summary>
        private int _rowNumber;

        public AddBonusService(UserConnection userConnection,
            BpmRemindingService remindingService,
            IImportLogger logger)
        {
            _userConnection = userConnection;
            _remindingService = remindingService;
            _logger = logger;
        }

        /// <summary>
        /// Returns success once the loop finishes, even when some rows were skipped; each row's
        /// outcome reaches the user only through the log and the reminder counts. It returns
        /// failure only when something throws outside a row's own handling, such as loading the
        /// lookups or saving the reminder.
        /// </summary>
        public ImportResult AddBonuses(List<BonusData> bonuses)
        {
            try
            {
                // The lookups are loaded once per run. Duplicate codes or names in the tables make
                // Add throw, and then the whole run fails before any row is saved. A failed run is
                // logged, with no row number.
                FillDictionaries();
                int successAddBonusesCount = 0;
                var bonusesCount = bonuses.Count;
                for (int i = 0; i < bonusesCount; i++)
                {
                    // For example, the first bonus (i = 0) is logged as row 2 and the fifth (i =
                    // 4) as row 6.
                    _rowNumber = i + 2;
                    if (AddBonus(bonuses[i]))
                    {
                        successAddBonusesCount++;
                    }
                }

                // For example, 10 rows with 8 saved sends a reminder whose caption is built from 8
                // and 10.
                SendReminding(successAddBonusesCount, bonusesCount);
                return new ImportResult(true);
            }
            catch (Exception ex)
            {
                _logger.Write(ex.Message, ex.StackTrace);
                return new ImportResult(false, ex.Message);
            }
        }
        private string GenerateLogMessage(string text)
        {
            return $"{_rowNumber}: {text}";
        }
        private void FillDictionaries()
        {
            _bonusTypes = GetBonusTypes();
            _brands = GetBrands();
            _operations = GetOperations();
        }
        private void SendReminding(int successAddBonusesCount, int bonusesCount)
        {
            var caption =
                _remindingService.GenerateCaption(successAddBonusesCount, bonusesCount);
            _remindingService.CreateReminding(Constants.RemindingType.Bonus, caption);
        }
        /// <summary>
        /// All three lookups run even if an earlier one fails, so a row with several problems logs
        /// each reason before the generic not-added message. A null type code or operation name
        /// makes ContainsKey throw; the catch takes it and logs it with the exception message.
        /// </summary>
        private bool AddBonus(BonusData bonus)
        {
            string logMessage = GenerateLogMessage("Запись не добавлена");
            try
            {
                Guid bonusTypeId = GetBonusTypeId(bonus.TypeCode);
                Guid operationId = GetOperationId(bonus.OperationName);
                Guid contactId = GetContact(bonus.MobilePhone, bonus.Email, bonus.BrandCode);
                if (bonusTypeId != Guid.Empty && operationId != Guid.Empty && contactId != Guid.Empty)
                {
                    InsertBonus(bonus, contactId, bonusTypeId, operationId);
                    return true;
                }
                _logger.Write(logMessage);
            }
            catch (Exception e)
            {
                _logger.Write(logMessage, e.Message);
            }

            return false;
        }
        /// <summary>
        /// Only the Accrual operation stores StartDate and FinishDate, and only Expense stores
        /// ExpenseDate. Any other operation saves no dates, whatever the row holds, while Amount is
        /// written for all.
        /// </summary>
        private void InsertBonus(BonusData bonus, Guid contactId, Guid typeId, Guid operationId)
        {
            var bonusMovement = 
                _userConnection.EntitySchemaManager.GetInstanceByName("SmrBonusMovement").CreateEntity(_userConnection);
            bonusMovement.UseAdminRights = false;
            bonusMovement.SetDefColumnValues();
            bonusMovement.SetColumnValue("ContactId", contactId);
            bonusMovement.SetColumnValue("TypeId", typeId);
            bonusMovement.SetColumnValue("MovementOperationId", operationId);
            if (operationId == Constants.BonusMovementOperation.Accrual)
            {
                bonusMovement.SetColumnValue("StartDate", bonus.StartDate);
                bonusMovement.SetColumnValue("FinishDate", bonus.FinishDate);
            }

            if (operationId == Constants.BonusMovementOperation.Expense)
            {
                bonusMovement.SetColumnValue("ExpenseDate", bonus.ExpenseDate);
            }

            bonusMovement.SetColumnValue("Amount", bonus.Amount);
            bonusMovement.Save(false, true);
        }
        /// <summary>
        /// An empty or null brand code falls back to the default brand. An unknown code returns
        /// Guid.Empty, and the contact queries then filter on BrandId equal to that empty id.
        /// </summary>
        private Guid GetBrandId(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return Constants.DefaultBrand.Id;
            }

            if (_brands.ContainsKey(code))
            {
                return _brands[code];
            }

            _logger.Write(GenerateLogMessage("Бренд с кодом " + code + " не найден."));
            return Guid.Empty;
        }

        private Guid GetBonusTypeId(string code)
        {
            if (_bonusTypes.ContainsKey(code))
            {
                return _bonusTypes[code];
            }

            _logger.Write(GenerateLogMessage("Тип с кодом " + code + " не найден."));
            return Guid.Empty;
        }
        /// <summary>
        /// Reads every bonus type into a map keyed by its Code column, so the match in
        /// GetBonusTypeId is exact and case-sensitive under the default string comparer.
        /// </summary>
        private Dictionary<string, Guid> GetBonusTypes()
        {
            Dictionary<string, Guid> result = new Dictionary<string, Guid>();
            Select select = new Select(_userConnection)
                .Column("Code").Column("Id")
                .From("SmrBonusType");
            select.SpecifyNoLockHints();
            using (DBExecutor executor = _userConnection.EnsureDBConnection())
            {
                using (var dr = select.ExecuteReader(executor))
                {
                    while (dr.Read())
                    {
                        var code = dr.GetString(0);
                        var id = dr.GetGuid(1);
                        result.Add(code, id);
                    }
                }
            }

            return result;
        }

        private Dictionary<string, Guid> GetBrands()
        {
            Dictionary<string, Guid> result = new Dictionary<string, Guid>();
            Select select = new Select(_userConnection)
                .Column("Code").Column("Id")
                .From("SmrBrand");
            select.SpecifyNoLockHints();
            using (DBExecutor executor = _userConnection.EnsureDBConnection())
            {
                using (var dr = select.ExecuteReader(executor))
                {
                    while (dr.Read())
                    {
                        var code = dr.GetString(0);
                        var id = dr.GetGuid(1);
                        result.Add(code, id);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Merges two sources into one name-to-id map: custom operations by Name and Id, then
        /// localized names by Name and RecordId, so any localized name of an operation resolves to
        /// that operation's id. A name present in both sources makes the second Add throw and fails
        /// the whole run.
        /// </summary>
        private Dictionary<string, Guid> GetOperations()
        {
            Dictionary<string, Guid> result = new Dictionary<string, Guid>();
            Select selectCustomOperations = new Select(_userConnection)
                .Column("Name").Column("Id")
                .From("SmrBonusMovementOperation");
            selectCustomOperations.SpecifyNoLockHints();
            using (DBExecutor executor = _userConnection.EnsureDBConnection())
            {
                using (var dr = selectCustomOperations.ExecuteReader(executor))
                {
                    while (dr.Read())
                    {
                        var name = dr.GetString(0);
                        var id = dr.GetGuid(1);
                        result.Add(name, id);
                    }
                }
            }

            Select selectStandardOperations = new Select(_userConnection)
                .Column("Name").Column("RecordId")
                .From("SysSmrBonusMovementOperationLcz");
            selectStandardOperations.SpecifyNoLockHints();
            using (DBExecutor executor = _userConnection.EnsureDBConnection())
            {
                using (var dr = selectStandardOperations.ExecuteReader(executor))
                {
                    while (dr.Read())
                    {
                        var name = dr.GetString(0);
                        var id = dr.GetGuid(1);
                        result.Add(name, id);
                    }
                }
            }

            return result;
        }
        private Guid GetOperationId(string name)
        {
            if (_operations.ContainsKey(name))
            {
                return _operations[name];
            }

            _logger.Write(GenerateLogMessage("Операция с названием " + name + " не найдена."));
            return Guid.Empty;
        }
        /// <summary>
        /// Tries three queries within the row's brand and stops at the first hit: phone and email
        /// together, then phone alone, then email alone. For example, if the phone matches contact
        /// A and the email matches contact B, the combined query finds nothing and the phone query
        /// returns A. Each query takes only the top row, so with several matches the result is
        /// whichever row the database yields first. Guid.Empty from a query is treated as no match.
        /// </summary>
        private Guid GetContact(string mobilePhone, string email, string brandCode)
        {
            if (string.IsNullOrEmpty(mobilePhone) && string.IsNullOrEmpty(email))
            {
                _logger.Write(GenerateLogMessage("Не заполнены поля Email и Мобильный телефон"));
                return Guid.Empty;
            }

            var brandId = GetBrandId(brandCode);
            // AddFilter skips only null values, so an empty-string phone or email in this combined
            // query still adds an equality filter on an empty value.
            var contactId = GetContactSelect(brandId).AddMobilePhoneFilter(mobilePhone)
                .AddEmailFilter(email).ExecuteScalar<Guid>();
            if (contactId != Guid.Empty)
            {
                return contactId;
            }

            if (!string.IsNullOrEmpty(mobilePhone))
            {
                contactId = GetContactSelect(brandId).AddMobilePhoneFilter(mobilePhone).ExecuteScalar<Guid>();
                if (contactId != Guid.Empty)
                {
                    return contactId;
                }
            }

            if (!string.IsNullOrEmpty(email))
            {
                contactId = GetContactSelect(brandId).AddEmailFilter(email).ExecuteScalar<Guid>();
            }

            if (contactId == Guid.Empty)
            {
                _logger.Write(GenerateLogMessage("Контакт не найден."));
                return Guid.Empty;
            }

            return contactId;
        }

        /// <summary>
        /// A new Select is built for every query because the filter extensions append conditions to
        /// the object they receive; reusing one would stack filters from earlier attempts.
        /// </summary>
        private Select GetContactSelect(Guid brandId)
        {
            return new Select(_userConnection)
                .Top(1)
                .Column("Id")
                .From("Contact")
                .Where("BrandId")
                .IsEqual(Column.Parameter(brandId)) as Select;
        }
    }
}
