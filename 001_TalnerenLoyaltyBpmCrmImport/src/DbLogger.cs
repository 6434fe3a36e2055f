/*
 * Writes import log entries as rows of the ExcelImportLog table, each tagged with the imported
 * file's name.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    using BPMSoft.Core;
    using BPMSoft.Core.DB;
    using BPMSoft.Core.Entities;

    public class DbLogger : IImportLogger
    {
        private readonly UserConnection _userConnection;
        private readonly string _fileName;
        public DbLogger(UserConnection userConnection, string fileName)
        {
            _userConnection = userConnection;
            _fileName = fileName;
        }

        /// <summary>
        /// Each call inserts one row at once. StackTrace is set only when given; callers pass
        /// either a stack trace or, in AddBonus, an exception message through it.
        /// </summary>
        public void Write(string text, string stackTrace = null)
        {
            var insert = new Insert(_userConnection)
                .Into("ExcelImportLog")
                .Set("MessageText", Column.Parameter(text))
                .Set("Name", Column.Parameter(_fileName));
            if (stackTrace != null)
            {
                insert.Set("StackTrace", Column.Parameter(stackTrace));
            }

            insert.Execute();
        }
    }
}
