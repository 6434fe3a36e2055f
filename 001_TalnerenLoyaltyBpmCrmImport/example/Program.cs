// Does the CRM host's part of a bonus import: reads a sheet saved as CSV (';'-separated, first line
// the header), runs the import, then prints the reminder of this run and the log lines of the file.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BPMSoft.Core;
using BPMSoft.Core.DB;
using Talneren.Loyalty.BpmCrm.Import;
using Talneren.Loyalty.BpmCrm.Import.Parser;

var connectionString = Environment.GetEnvironmentVariable("LOYALTY_DB")
    ?? "Host=localhost;Username=loyalty;Password=loyalty;Database=loyalty";
var userConnection = new UserConnection(connectionString, Guid.NewGuid());
var fileName = Path.GetFileName(args[0]);
var rows = File.ReadLines(args[0]).Skip(1)
    .Select(line => line.Split(';')
        .Select((value, i) => new ImportDataDto(((char)('A' + i)).ToString(), value))
        .Where(cell => cell.Value != "")
        .ToList())
    .ToList();

var result = new BonusImportStarter(userConnection).Import(fileName, rows);
Console.WriteLine($"Success: {result.Success}; message: {result.Message}");
if (!result.Success)
{
    return;
}

var reminderSelect = new Select(userConnection).Column("SubjectCaption").From("Reminding")
    .Where("ContactId").IsEqual(Column.Parameter(userConnection.CurrentUser.ContactId)) as Select;
string caption = null;
for (var i = 0; i < 60 && caption == null; i++)
{
    Thread.Sleep(500);
    caption = reminderSelect.ExecuteScalar<string>();
}

Console.WriteLine($"Reminder: {caption ?? "none within 30 s"}");
var logSelect = new Select(userConnection).Column("MessageText").Column("StackTrace").From("ExcelImportLog")
    .Where("Name").IsEqual(Column.Parameter(fileName)) as Select;
using (var executor = userConnection.EnsureDBConnection())
using (var reader = logSelect.ExecuteReader(executor))
{
    while (reader.Read())
    {
        Console.WriteLine($"Log: {reader.GetString(0)} {reader.GetString(1)}");
    }
}
