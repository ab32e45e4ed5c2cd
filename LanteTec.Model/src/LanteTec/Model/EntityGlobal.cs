using System;
using System.Collections.Generic;

namespace LanteTec.Model
{
    /// <summary>
    /// Keeps the EntityInfo of every record type, built once from its attributes, and the shape
    /// of the shared lookup-list table. A project derives from it next to its record types; the
    /// last one constructed is Instance.
    /// </summary>
    public class EntityGlobal
    {
        internal static EntityGlobal _Instance;
        private Dictionary<Type, EntityInfo> _Infos = new Dictionary<Type, EntityInfo>();
        private string _DictSourceTable;
        private string _DictTypeField;
        private string _DictIdField;
        private string _DictNameField;

        public EntityGlobal()
        {
            EntityGlobal._Instance = this;
        }

        public static EntityGlobal Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new EntityGlobal();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The table holding every lookup list, the column that picks the list, and the code and
        /// name columns. A [DictTable] record type reads the rows whose type column holds its
        /// class name, as Id and Name.
        /// </summary>
        protected void SetDictSourceTable(string sourceTable, string typeField, string idField, string nameField)
        {
            _DictSourceTable = sourceTable;
            _DictTypeField = typeField;
            _DictIdField = idField;
            _DictNameField = nameField;
        }

        public string DictSourceTable
        {
            get
            {
                return _DictSourceTable;
            }
        }
        public string DictTypeField
        {
            get
            {
                return _DictTypeField;
            }
        }
        public string DictIdField
        {
            get
            {
                return _DictIdField;
            }
        }
        public string DictNameField
        {
            get
            {
                return _DictNameField;
            }
        }

        public EntityInfo GetEntityInfo(Type entityType)
        {
            lock (_Infos)
            {
                EntityInfo info;
                if (!_Infos.TryGetValue(entityType, out info))
                {
                    info = new EntityInfo(this, entityType);
                    _Infos[entityType] = info;
                }
                return info;
            }
        }

        /// <summary>
        /// Finds a record type of the assembly of this global by its name or full name.
        /// </summary>
        public EntityInfo FindEntityInfo(string entityType)
        {
            foreach (Type item in this.GetType().Assembly.GetTypes())
            {
                if (item.IsSubclassOf(typeof(Entity)) && (item.Name == entityType || item.FullName == entityType))
                {
                    return GetEntityInfo(item);
                }
            }
            throw new Exception("Not find EntityType " + entityType);
        }
    }
}
