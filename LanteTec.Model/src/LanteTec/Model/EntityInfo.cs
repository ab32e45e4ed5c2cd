using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanteTec.Model
{
    /// <summary>
    /// What the data layer knows of one record type, read from its attributes: table, fields,
    /// key fields, child lists and the user branch filter.
    /// </summary>
    public class EntityInfo
    {
        private Type _InternalType;
        private string _SourceTable;
        private string _UserFilter;
        private List<EntityFieldInfo> _Fields = new List<EntityFieldInfo>();
        private List<EntityRelationInfo> _Relations = new List<EntityRelationInfo>();
        private List<EntityFieldInfo> _PKFields = new List<EntityFieldInfo>();

        internal EntityInfo(EntityGlobal global, Type entityType)
        {
            _InternalType = entityType;

            // A lookup list reads from the shared dictionary table; the loader turns "Dict:Name"
            // into the select of that list.
            TableAttribute table = Attribute.GetCustomAttribute(entityType, typeof(TableAttribute)) as TableAttribute;
            if (table != null)
            {
                _SourceTable = table.SourceTable;
            }
            else if (Attribute.GetCustomAttribute(entityType, typeof(DictTableAttribute)) != null)
            {
                _SourceTable = "Dict:" + entityType.Name;
            }
            else
            {
                _SourceTable = entityType.Name;
            }

            UserFilterAttribute userFilter = Attribute.GetCustomAttribute(entityType, typeof(UserFilterAttribute)) as UserFilterAttribute;
            if (userFilter != null)
            {
                _UserFilter = userFilter.Text;
            }

            // The properties of Entity itself (PageName, EncodedTitle...) are not columns. A
            // property hidden with "new" is taken once, the most derived first.
            List<string> names = new List<string>();
            foreach (PropertyInfo pi in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.DeclaringType == typeof(Entity) || pi.GetIndexParameters().Length > 0
                    || pi.GetGetMethod() == null || names.Contains(pi.Name))
                {
                    continue;
                }
                names.Add(pi.Name);
                OneToManyAttribute oneToMany = Attribute.GetCustomAttribute(pi, typeof(OneToManyAttribute)) as OneToManyAttribute;
                if (oneToMany != null)
                {
                    _Relations.Add(new EntityRelationInfo(global, this, pi, EntityRelationType.OneToMany, oneToMany.FK));
                }
                else if (IsScalar(pi.PropertyType))
                {
                    EntityFieldInfo field = new EntityFieldInfo(pi);
                    _Fields.Add(field);
                    if (field.IsPK)
                    {
                        _PKFields.Add(field);
                    }
                }
            }
        }

        private static bool IsScalar(Type type)
        {
            return type.IsValueType || type == typeof(string) || type == typeof(byte[]);
        }

        public Type InternalType
        {
            get
            {
                return _InternalType;
            }
        }
        public Type EntityType
        {
            get
            {
                return _InternalType;
            }
        }
        public string SourceTable
        {
            get
            {
                return _SourceTable;
            }
        }
        public string UserFilter
        {
            get
            {
                return _UserFilter;
            }
        }
        /// <summary>
        /// Several branch columns, separated by ';', are checked with "in" conditions instead of
        /// one join.
        /// </summary>
        public bool IsMultiUserFilter
        {
            get
            {
                return _UserFilter != null && _UserFilter.IndexOf(';') != -1;
            }
        }
        public List<EntityFieldInfo> Fields
        {
            get
            {
                return _Fields;
            }
        }
        public List<EntityRelationInfo> Relations
        {
            get
            {
                return _Relations;
            }
        }

        /// <summary>
        /// The first key field. A record type without [PK] can be read from a reader, but no SQL
        /// can be built for it.
        /// </summary>
        public EntityFieldInfo PKField
        {
            get
            {
                return GetPKFields()[0];
            }
        }
        public EntityFieldInfo[] GetPKFields()
        {
            if (_PKFields.Count == 0)
            {
                throw new Exception("Entity " + _InternalType.FullName + " has no PK field!");
            }
            return _PKFields.ToArray();
        }

        /// <summary>
        /// The field of that name, ignoring case, or null.
        /// </summary>
        public EntityFieldInfo FindField(string name)
        {
            foreach (EntityFieldInfo field in _Fields)
            {
                if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return field;
                }
            }
            return null;
        }
        public EntityFieldInfo GetField(string name)
        {
            EntityFieldInfo field = FindField(name);
            if (field == null)
            {
                throw new Exception("Entity " + _InternalType.Name + " has no field " + name + "!");
            }
            return field;
        }
    }
}
