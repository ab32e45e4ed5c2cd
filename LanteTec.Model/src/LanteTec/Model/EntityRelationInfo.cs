using System.Reflection;

namespace LanteTec.Model
{
    /// <summary>
    /// A child list of a record type: the List&lt;T&gt; property holding it and the column that
    /// links the children to the owner's key.
    /// </summary>
    public class EntityRelationInfo
    {
        private EntityGlobal _Global;
        private EntityInfo _Owner;
        private PropertyInfo _InternalInfo;
        private EntityRelationType _RelationEnum;
        private string _OneToMany_FK;

        internal EntityRelationInfo(EntityGlobal global, EntityInfo owner, PropertyInfo pi, EntityRelationType relationEnum, string fk)
        {
            _Global = global;
            _Owner = owner;
            _InternalInfo = pi;
            _RelationEnum = relationEnum;
            _OneToMany_FK = fk;
        }

        public EntityInfo Owner
        {
            get
            {
                return _Owner;
            }
        }
        public PropertyInfo InternalInfo
        {
            get
            {
                return _InternalInfo;
            }
        }
        public EntityRelationType RelationEnum
        {
            get
            {
                return _RelationEnum;
            }
        }
        public string OneToMany_FK
        {
            get
            {
                return _OneToMany_FK;
            }
        }

        /// <summary>
        /// The children's record type, looked up when first needed so that types may refer to
        /// each other.
        /// </summary>
        public EntityInfo RelationClass
        {
            get
            {
                return _Global.GetEntityInfo(_InternalInfo.PropertyType.GetGenericArguments()[0]);
            }
        }

        /// <summary>
        /// Many-to-many lists are read and written through a link table, named here with the
        /// owner's and the child's key columns. No attribute declares one, so these stay null.
        /// </summary>
        public string ManyToMany_Table
        {
            get
            {
                return null;
            }
        }
        public string ManyToMany_MyFK
        {
            get
            {
                return null;
            }
        }
        public string ManyToMany_HisFK
        {
            get
            {
                return null;
            }
        }
    }
}
