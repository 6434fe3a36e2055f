/*
 * Creates a notification for the current user about an import's outcome, with the caption built
 * from a format template and the imported file's name.
 */
namespace Talneren.Loyalty.BpmCrm.Import
{
    using System;
    using BPMSoft.Core;

    public class BpmRemindingService
    {
        private readonly UserConnection _userConnection;
        private readonly string _fileName;
        private readonly string _captionTemplate;
        public BpmRemindingService(
            UserConnection userConnection,
            string fileName,
            string captionTemplate)
        {
            _userConnection = userConnection;
            _fileName = fileName;
            _captionTemplate = captionTemplate;
        }
        /// <summary>
        /// The current user's contact is both recipient and author, and the remind time is that
        /// user's current date and time, so the notice goes to whoever ran the import. The caption
        /// fills both subject and description.
        /// </summary>
        public void CreateReminding(Guid sysEntitySchemaId, string caption)
        {
            var reminding = _userConnection
                .EntitySchemaManager.GetInstanceByName("Reminding").CreateEntity(_userConnection);
            reminding.UseAdminRights = false;
            reminding.SetDefColumnValues();
            reminding.SetColumnValue("SubjectCaption", caption);
            reminding.SetColumnValue("Description", caption);
            reminding.SetColumnValue("ContactId", _userConnection.CurrentUser.ContactId);
            reminding.SetColumnValue("AuthorId", _userConnection.CurrentUser.ContactId);
            reminding.SetColumnValue("RemindTime", _userConnection.CurrentUser.GetCurrentDateTime());
            reminding.SetColumnValue("SysEntitySchemaId", sysEntitySchemaId);
            reminding.SetColumnValue("NotificationTypeId", Constants.NotificationType.Notification);
            reminding.Save(false, true);
        }

        /// <summary>
        /// The template's placeholders are {0} for the success count, {1} for the total count and
        /// {2} for the file name. For example, "{0} of {1} ({2})" with 8, 10 and "bonus.xlsx" gives
        /// "8 of 10 (bonus.xlsx)".
        /// </summary>
        public string GenerateCaption(int successCount, int count)
        {
            return string.Format(_captionTemplate, successCount, count, _fileName);
        }

    }
}
