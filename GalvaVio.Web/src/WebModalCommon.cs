/*
 * Supplies list controls through VellaVio.Web.IListAdapter: each adapter names the display field
 * and the value field and returns the items. The entity adapters resolve entity and business
 * adapters from WebArchGlobal when constructed and fetch items with a SQL filter. The DataTable
 * adapter hands back the table it was given. The dictionary adapters get items from WebSoftGlobal,
 * one by calling a List method by reflection and the other through GetDictTable. SimpleItem is a
 * value and text pair for items defined in code.
 */
using System;
using System.Collections.Generic;
using VellaVio.Web;
using System.Data;
using System.Web.UI;
using GalvaVio.Web;
using System.Reflection;
using ZalvoRa.Core;

namespace GalvaVio.Web
{
    /// <summary>
    /// 自动生成List的适配器
    /// </summary>
    public class AutoListAdapter : VellaVio.Web.IListAdapter
    {
        /// <summary>
        /// Both adapters are resolved once in the constructor and reused by every call.
        /// </summary>
        IEntityAdapter _EntityAdapter = null;
        IBizAdapter _BizAdapter = null;
        string _SqlFilter = null;

        /// <summary>
        /// entityType is a name that WebArchGlobal.Adapter resolves to a Type.
        /// </summary>
        public AutoListAdapter(string entityType, string sqlFilter)
        {
            var tp = WebArchGlobal.Adapter.GetEntityType(entityType);
            _EntityAdapter = WebArchGlobal.Adapter.GetEntityAdapter(tp);
            _BizAdapter = WebArchGlobal.Adapter.GetBizAdapter(tp);
            _SqlFilter = sqlFilter;
        }
        //IListAdapter.TextField
        string IListAdapter.GetTextField()
        {
            return _EntityAdapter.GetTitleField();
        }

        //IListAdapter.ValueField
        string IListAdapter.GetValueField()
        {
            return _EntityAdapter.GetKeyField();
        }

        ////IListAdapter.GetItems()
        object IListAdapter.GetItems()
        {
            // Each call runs ListByFilter again with the stored filter.
            return _BizAdapter.ListByFilter(_SqlFilter);
        }
    }
    /// <summary>
    /// 自动生成List的适配器(内部使用泛型)
    /// </summary>
    public class AutoListAdapter<T> : VellaVio.Web.IListAdapter
    {
        IEntityAdapter _EntityAdapter = null;
        IBizAdapter _BizAdapter = null;
        string _SqlFilter = null;

        /// <summary>
        /// Resolves the adapters from typeof(T) instead of a name; a null filter is passed to
        /// ListByFilter unchanged.
        /// </summary>
        public AutoListAdapter(string sqlFilter = null)
        {
            _EntityAdapter = WebArchGlobal.Adapter.GetEntityAdapter(typeof(T));
            _BizAdapter = WebArchGlobal.Adapter.GetBizAdapter(typeof(T));
            _SqlFilter = sqlFilter;
        }
        //IListAdapter.TextField
        string IListAdapter.GetTextField()
        {
            return _EntityAdapter.GetTitleField();
        }

        //IListAdapter.ValueField
        string IListAdapter.GetValueField()
        {
            return _EntityAdapter.GetKeyField();
        }

        ////IListAdapter.GetItems()
        object IListAdapter.GetItems()
        {
            return _BizAdapter.ListByFilter(_SqlFilter);
        }
    }

    /// <summary>
    /// 将DataTable转为IListAdapter
    /// </summary>
    public class DataTableListAdapter : IListAdapter
    {
        DataTable _Data = null;
        string _TextField;
        string _ValueField;


        public DataTableListAdapter(DataTable dt, string textField, string valueField)
        {
            _Data = dt;
            _TextField = textField;
            _ValueField = valueField;
        }
        //IListAdapter.TextField
        string IListAdapter.GetTextField()
        {
            return _TextField;
        }

        //IListAdapter.ValueField
        string IListAdapter.GetValueField()
        {
            return _ValueField;
        }

        ////IListAdapter.GetItems()
        object IListAdapter.GetItems()
        {
            // Returns the same DataTable instance, so later changes to that table show up in the
            // list.
            return _Data;
        }
    }

    public class DictListAdapter : IListAdapter
    {
        public DictListAdapter(string dictName)
        {
            _DictName = dictName;
        }

        private string _DictName;    

        string IListAdapter.GetTextField()
        {
	        return "Name";
        }

        string IListAdapter.GetValueField()
        {
	        return "Id";	
        }

        object IListAdapter.GetItems()
        {
            object dictBiz = WebSoftGlobal.Adapter.GetDictBiz();
	        // Looks up a public method named "List" plus the dictionary name, for example
	        // ListColor for "Color". Invoke passes no arguments, so the method must take none.
	        MethodInfo method = dictBiz.GetType().GetMethod("List" + _DictName);
            if (method == null)
	        {
		        throw new Exception("Can't find BizMethod for dict " + _DictName);	
	        }

	        return method.Invoke(dictBiz, null);
        }
    }

    public class DictTableAdapter : IListAdapter
    {
        private string _DictType, _Filter;
	
        public DictTableAdapter(string dictType, string filter = null)
        {
            _DictType = dictType;
            _Filter = filter;
        }

	    string IListAdapter.GetTextField()
	    {		
		    return "OptionName";	
	    }
	
	    string IListAdapter.GetValueField()
	    {
            return "OptionId";
	    }

        object IListAdapter.GetItems()
        {
		
            // The filter may be null and is passed unchanged along with the dictionary type.
            return WebSoftGlobal.Adapter.GetDictTable(_DictType, _Filter);

        }	   
    }

    /// <summary>
    /// 自动创建字典的适配器
    /// </summary>
    public class DictListAdapter<T> : DictListAdapter
    {
        /// <summary>
        /// Uses the type's simple name, so DictListAdapter&lt;Color&gt; calls ListColor.
        /// </summary>
        public DictListAdapter() : base(typeof(T).Name) { }   
    }

	/// <summary>
	/// 对话框所使用到的简单类
	/// 用于字典里，或者UI元素需要暂时以代码定义时
	/// 可以使用此对象
	/// </summary>
	public class SimpleItem {

        private string _ItemValue;
        private string _ItemText;

		public SimpleItem()
		{}

		/// <summary>
		/// The parameter order is value first, then text.
		/// </summary>
		public SimpleItem(string itemValue, string itemText) {
			_ItemText = itemText;
			_ItemValue = itemValue;
		}
        /// <summary>
        ///值
        /// </summary>
		public string ItemValue {
			get {return _ItemValue;}
			set {_ItemValue = value;}
		}

        /// <summary>
        ///文本（显示值）
        /// </summary>
		public string ItemText {
			get {return _ItemText;}
			set {_ItemText = value;}
		}
	}
}
