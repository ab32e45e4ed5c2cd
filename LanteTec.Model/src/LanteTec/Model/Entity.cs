/*
 * Base class for serializable model objects. It holds a page name, a new-entity flag, an id to
 * copy from, a helper object and a name-keyed store of child lists that is created on first use.
 * EncodedTitle joins the primary key's database value with a title. That title comes from
 * GetEncodeTitle or, when that returns an empty string, from the first field flagged as title in
 * the type's EntityInfo from EntityGlobal. EntityUtil stores the DataRow an entity was filled from
 * as its helper object.
 */
using System;
using System.Collections.Generic;
using ZalvoRa.Core;

namespace LanteTec.Model
{
    [Serializable]
    public class Entity
    {
        private bool isNewEntity = false;
        public string PageName
        {
            get;
            set;
        }
        public bool IsNewEntity
        {
            get
            {
                return isNewEntity;
            }
            set
            {
                isNewEntity = value;
            }
        }
        public string CopyOldId
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by child-collection name. It stays null until GetChildren or SetChildren first
        /// runs, so GetChildrenList can return null.
        /// </summary>
        private Dictionary<string,object> _ChildrenList;

        public Dictionary<string, object> GetChildrenList()
        {
            return _ChildrenList;
        }

        private void EnsureChildrenList()
        {
            if (this._ChildrenList == null)
            {
                this._ChildrenList = new Dictionary<string, object>();
            }
        }

        protected virtual string GetEncodeTitle() { return ""; }
        /// <summary>
        /// Returns the object stored under name and creates and stores an empty List&lt;T&gt; on
        /// first access, so later calls hand back the same instance. If SetChildren stored
        /// something that is not a List&lt;T&gt;, the as cast yields null.
        /// </summary>
        protected List<T> GetChildren<T>(string name) where T:Entity {
            EnsureChildrenList();
            object children = null;
            if (!this._ChildrenList.TryGetValue(name, out children))
            {
                children =Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(T)));
                this._ChildrenList[name] = children;
            }
            return children as List<T>;
        }
        /// <summary>
        /// Replaces any entry already stored under the same name.
        /// </summary>
        protected void SetChildren(string name,object obj) {
            EnsureChildrenList();
            this._ChildrenList[name] = obj;
        }
        
        /// <summary>
        /// A non-empty override of GetEncodeTitle wins. Otherwise the first IsTitle field is used,
        /// and if no field has IsTitle the title stays "".
        /// </summary>
        public string EncodedTitle{
            get {
                string title = this.GetEncodeTitle();
                EntityInfo info = EntityGlobal.Instance.GetEntityInfo(this.GetType());

                if (title == "")
                {
                    foreach (EntityFieldInfo efi in info.Fields)
                    {
                        if (efi.IsTitle )
                        {
                            title = BaseUtil.VarToStr(efi.GetDbValue(this));
                            break;
                        }
                    }
                }
                return BaseUtil.EncodeKey(info.PKField.GetDbValue(this), title);
            }
        }
        /// <summary>
        /// EntityUtil.Fill sets this to the source DataRow, and SyncEntityListToTable reads it
        /// back.
        /// </summary>
        private object _HelpObj;

        public void SetHelpObj(object value) {
            this._HelpObj = value;
        }
        public object GetHelpObj() 
        {
            return this._HelpObj;
        }
    }
}
