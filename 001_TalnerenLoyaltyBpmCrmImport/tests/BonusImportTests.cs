/*
 * Runs the whole bonus import through BonusImportStarter on a real PostgreSQL database. Each test
 * seeds lookup codes and contacts with raw SQL through Query, builds sheet rows as lettered cells
 * through Import, and then reads SmrBonusMovement, Reminding and ExcelImportLog back. Reminders
 * and log lines are fetched through WaitFor, which polls for up to 30 s, so the checks do not
 * depend on those rows being there the moment Import returns. The last test calls
 * ExcelParsingUtils with no database.
 */
namespace Talneren.Loyalty.BpmCrm.Import.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using BPMSoft.Core;
    using Npgsql;
    using Talneren.Loyalty.BpmCrm.Import.Parser;
    using Xunit;

    /// <summary>
    /// Runs the import through BonusImportStarter against the database that test.sh makes. Every
    /// test uses its own codes, contacts, user and file name, so tests do not see each other's rows.
    /// </summary>
    public class BonusImportTests
    {
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("LOYALTY_DB")
            ?? "Host=localhost;Username=loyalty;Password=loyalty;Database=loyalty";
        /// <summary>
        /// xUnit makes a new instance for each test, so these values are fresh every time; the
        /// reminder query matches _userId, the Guid given to UserConnection.
        /// </summary>
        private readonly Guid _userId = Guid.NewGuid();
        private readonly string _fileName = Guid.NewGuid() + ".xlsx";
        private readonly string _key = Guid.NewGuid().ToString("N");

        [Fact]
        public void ImportSavesGoodRowsLogsFailingRowAndReminds()
        {
            var brandId = AddCode("SmrBrand", "brand" + _key);
            var typeId = AddCode("SmrBonusType", "type" + _key);
            var contactId = AddContact(brandId, "phone" + _key, "mail" + _key);

            var result = Import(
                new[] { "phone" + _key, "mail" + _key, "brand" + _key, "type" + _key, "Начисление", "100", "2026-01-01", "2026-12-31", "2026-06-01" },
                new[] { "phone" + _key, "mail" + _key, "brand" + _key, "type" + _key, "Expense", "40", "2026-01-01", null, "2026-02-01" },
                new[] { "unknown" + _key, null, "brand" + _key, "type" + _key, "Accrual", "5", "2026-01-01" });

            Assert.True(result.Success);
            // The starter's caption template filled with 2 saved rows, 3 total rows and the file
            // name.
            Assert.Equal($"Импорт бонусов из файла {_fileName}: добавлено 2 из 3 записей", WaitForReminder());
            var movements = Query("SELECT \"TypeId\", \"MovementOperationId\", \"Amount\", \"StartDate\", \"FinishDate\", \"ExpenseDate\" " +
                "FROM \"SmrBonusMovement\" WHERE \"ContactId\" = $1 ORDER BY \"Amount\"", contactId);
            Assert.Equal(new object[] { typeId, Constants.BonusMovementOperation.Expense, 40.0, DBNull.Value, DBNull.Value, new DateTime(2026, 2, 1) }, movements[0]);
            Assert.Equal(new object[] { typeId, Constants.BonusMovementOperation.Accrual, 100.0, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), DBNull.Value }, movements[1]);
            // Each log line starts with the sheet row: the header is row 1, so the third data row
            // is row 4.
            Assert.Equal(new[] { "4: Запись не добавлена", "4: Контакт не найден." }, Logs());
        }

        [Theory]
        [InlineData("F")]
        [InlineData("GHI")]
        [InlineData(null)]
        public void WrongTemplateIsRefusedAndNothingSaved(string emptyColumns)
        {
            var contactId = AddContact(Constants.DefaultBrand.Id, "phone" + _key, null);
            AddCode("SmrBonusType", "type" + _key);
            var good = new[] { "phone" + _key, null, null, "type" + _key, "Accrual", "10", "2026-01-01", "2026-12-31", "2026-06-01" };
            // Clears the cells whose letters appear in emptyColumns, e.g. "GHI" clears indexes 6
            // to 8, the three dates; Import then drops those cells entirely.
            var bad = good.Select((value, i) => emptyColumns?.Contains((char)('A' + i)) == true ? null : value).ToArray();

            // null sends a sheet with no rows; otherwise a good row goes next to the broken one,
            // and the whole file must still be refused.
            var result = emptyColumns == null ? Import() : Import(good, bad);

            Assert.False(result.Success);
            Assert.Equal("Выбран некорректный шаблон", result.Message);
            // Gives a late write time to land before asserting that neither the good row's
            // movement nor a reminder was saved.
            Thread.Sleep(500);
            Assert.Empty(Query("SELECT \"Id\" FROM \"SmrBonusMovement\" WHERE \"ContactId\" = $1", contactId));
            Assert.Empty(Query("SELECT \"Id\" FROM \"Reminding\" WHERE \"ContactId\" = $1", _userId));
        }

        [Fact]
        public void ContactIsFoundByPhoneOrByEmailAloneAndEmptyBrandMeansDefault()
        {
            var brandId = AddCode("SmrBrand", "brand" + _key);
            AddCode("SmrBonusType", "type" + _key);
            var byPhone = AddContact(Constants.DefaultBrand.Id, "phone" + _key, "mail" + _key);
            // Both contacts share one email and differ only in brand, so the second row, with no
            // phone and this brand, must land on byEmail.
            var byEmail = AddContact(brandId, "other" + _key, "mail" + _key);

            // The first row's email matches nobody and its brand cell is empty, so it must reach
            // byPhone through the phone under the default brand.
            Import(
                new[] { "phone" + _key, "changed" + _key, null, "type" + _key, "Accrual", "10", "2026-01-01" },
                new[] { null, "mail" + _key, "brand" + _key, "type" + _key, "Accrual", "20", "2026-01-01" });

            Assert.Equal($"Импорт бонусов из файла {_fileName}: добавлено 2 из 2 записей", WaitForReminder());
            Assert.Equal(10.0, Query("SELECT \"Amount\" FROM \"SmrBonusMovement\" WHERE \"ContactId\" = $1", byPhone).Single()[0]);
            Assert.Equal(20.0, Query("SELECT \"Amount\" FROM \"SmrBonusMovement\" WHERE \"ContactId\" = $1", byEmail).Single()[0]);
            Assert.Empty(Logs());
        }

        [Fact]
        public void RowsWithUnknownLookupsOrNoContactKeysAreLoggedAndSkipped()
        {
            AddCode("SmrBonusType", "type" + _key);
            var contactId = AddContact(Constants.DefaultBrand.Id, "phone" + _key, null);

            Import(
                new[] { "phone" + _key, null, null, "type" + _key, "Accrual", "10", "2026-01-01" },
                new[] { "phone" + _key, null, "nobrand" + _key, "type" + _key, "Accrual", "10", "2026-01-01" },
                new[] { "phone" + _key, null, null, "notype" + _key, "Accrual", "10", "2026-01-01" },
                new[] { "phone" + _key, null, null, "type" + _key, "Refund", "10", "2026-01-01" },
                new[] { null, null, null, "type" + _key, "Accrual", "10", "2026-01-01" });

            Assert.Equal($"Импорт бонусов из файла {_fileName}: добавлено 1 из 5 записей", WaitForReminder());
            Assert.Single(Query("SELECT \"Id\" FROM \"SmrBonusMovement\" WHERE \"ContactId\" = $1", contactId));
            // The unknown brand on row 3 also yields a contact-not-found line, and each failing
            // row adds one not-added line; only row 2 is saved.
            var expected = new[]
            {
                $"3: Бренд с кодом nobrand{_key} не найден.", "3: Контакт не найден.",
                $"4: Тип с кодом notype{_key} не найден.", "5: Операция с названием Refund не найдена.",
                "6: Не заполнены поля Email и Мобильный телефон",
            }.Concat(new[] { 3, 4, 5, 6 }.Select(row => row + ": Запись не добавлена"));
            Assert.Equal(expected.OrderBy(line => line, StringComparer.Ordinal), Logs());
        }

        [Fact]
        public void DuplicateLookupCodeFailsTheRunAndIsLogged()
        {
            AddCode("SmrBonusType", "type" + _key);
            // The same code twice is expected to fail the run with a single log line naming the
            // code, rather than either row being picked.
            AddCode("SmrBonusType", "type" + _key);
            try
            {
                Import(new[] { "phone" + _key, null, null, "type" + _key, "Accrual", "10", "2026-01-01" });

                Assert.Contains("type" + _key, WaitFor(Logs).Single());
            }
            finally
            {
                Query("DELETE FROM \"SmrBonusType\" WHERE \"Code\" = $1", "type" + _key);
            }
        }

        [Fact]
        public void ExcelParsingUtilsReadsNumbersDatesAndDateSerials()
        {
            var utils = new ExcelParsingUtils();

            Assert.Equal(150.0, utils.GetDouble("150"));
            Assert.Null(utils.GetDouble("abc"));
            Assert.Equal(new DateTime(2026, 3, 1), utils.GetDateTime("2026-03-01"));
            // A bare number is read as an Excel date serial: day 45000 is 15 March 2023.
            Assert.Equal(new DateTime(2023, 3, 15), utils.GetDateTime("45000"));
            Assert.Null(utils.GetDateTime("abc"));
            // A phone-sized number lies past any date serial and gives null rather than throwing.
            Assert.Null(utils.GetDateTime("79990001122"));
        }

        private ImportResult Import(params string[][] rows)
        {
            // Index i becomes the letter 'A' + i (0 is A, 5 is F); null values are dropped, so a
            // null stands for an empty cell.
            var importData = rows.Select(row => row
                .Select((value, i) => new ImportDataDto(((char)('A' + i)).ToString(), value))
                .Where(cell => cell.Value != null)
                .ToList()).ToList();
            return new BonusImportStarter(new UserConnection(ConnectionString, _userId)).Import(_fileName, importData);
        }

        private string WaitForReminder()
        {
            return (string)WaitFor(() => Query("SELECT \"SubjectCaption\" FROM \"Reminding\" WHERE \"ContactId\" = $1", _userId))[0][0];
        }

        /// <summary>
        /// Up to 300 reads 100 ms apart, about 30 s in all, returning the first non-empty result.
        /// </summary>
        private static List<T> WaitFor<T>(Func<List<T>> read)
        {
            for (var i = 0; i < 300; i++)
            {
                var rows = read();
                if (rows.Count > 0)
                {
                    return rows;
                }

                Thread.Sleep(100);
            }

            throw new TimeoutException("Nothing within 30 s");
        }

        private List<string> Logs()
        {
            return Query("SELECT \"MessageText\" FROM \"ExcelImportLog\" WHERE \"Name\" = $1", _fileName)
                .Select(row => (string)row[0]).OrderBy(line => line, StringComparer.Ordinal).ToList();
        }

        private Guid AddCode(string table, string code)
        {
            var id = Guid.NewGuid();
            Query($"INSERT INTO \"{table}\" (\"Id\", \"Code\") VALUES ($1, $2)", id, code);
            return id;
        }

        private Guid AddContact(Guid brandId, string phone, string email)
        {
            var id = Guid.NewGuid();
            Query("INSERT INTO \"Contact\" (\"Id\", \"BrandId\", \"MobilePhone\", \"Email\") VALUES ($1, $2, $3, $4)",
                id, brandId, phone, (object)email ?? DBNull.Value);
            return id;
        }

        private static List<object[]> Query(string sql, params object[] values)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            // Unnamed parameters bind by position, so values[0] fills $1 and so on; INSERT and
            // DELETE simply return an empty list.
            command.Parameters.AddRange(values.Select(value => new NpgsqlParameter { Value = value }).ToArray());
            using var reader = command.ExecuteReader();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }

            return rows;
        }
    }
}
