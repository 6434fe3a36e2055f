// Stand-in for the CRM platform's entities: an entity is one new row of the table named by its schema.
namespace BPMSoft.Core.Entities
{
    using System;
    using System.Collections.Generic;
    using BPMSoft.Core.DB;

    public class EntitySchemaManager
    {
        public EntitySchema GetInstanceByName(string name)
        {
            return new EntitySchema(name);
        }
    }

    public class EntitySchema
    {
        private readonly string _name;

        public EntitySchema(string name)
        {
            _name = name;
        }

        public Entity CreateEntity(UserConnection userConnection)
        {
            return new Entity(userConnection, _name);
        }
    }

    public class Entity
    {
        private readonly UserConnection _userConnection;
        private readonly string _schemaName;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity(UserConnection userConnection, string schemaName)
        {
            _userConnection = userConnection;
            _schemaName = schemaName;
        }

        public bool UseAdminRights { get; set; }

        public void SetDefColumnValues()
        {
            _values["Id"] = Guid.NewGuid();
        }

        public void SetColumnValue(string columnName, object value)
        {
            _values[columnName] = value;
        }

        /// <summary>
        /// Both flags are ignored and UseAdminRights is never read; the row is inserted straight
        /// away, while the platform's Save checks required columns when validateRequired is true.
        /// </summary>
        public bool Save(bool validateRequired, bool useMetadata)
        {
            var insert = new Insert(_userConnection).Into(_schemaName);
            foreach (var column in _values)
            {
                insert.Set(column.Key, Column.Parameter(column.Value));
            }

            return insert.Execute() == 1;
        }
    }
}
