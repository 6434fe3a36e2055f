// Stand-in for the CRM platform's user connection: a PostgreSQL connection string and the current user.
namespace BPMSoft.Core
{
    using System;
    using BPMSoft.Core.DB;
    using BPMSoft.Core.Entities;

    public class UserConnection
    {
        private readonly string _connectionString;

        public UserConnection(string connectionString, Guid contactId)
        {
            _connectionString = connectionString;
            CurrentUser = new UserInfo(contactId);
        }

        public EntitySchemaManager EntitySchemaManager { get; } = new EntitySchemaManager();

        public UserInfo CurrentUser { get; }

        public DBExecutor EnsureDBConnection()
        {
            return new DBExecutor(_connectionString);
        }
    }

    public class UserInfo
    {
        public UserInfo(Guid contactId)
        {
            ContactId = contactId;
        }

        public Guid ContactId { get; }

        /// <summary>
        /// Machine local time here; the platform returns the current time in the user's time zone.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }
    }
}
