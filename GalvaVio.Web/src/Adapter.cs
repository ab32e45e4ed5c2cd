/*
 * Exposes fixed lists of strings as IListAdapter sources. Each adapter fills a private item list
 * in its constructor, then reports which item properties hold the text and the value, and returns
 * the list itself. Input comes either as separate arguments or as ';'-joined text and value
 * strings that are paired by position.
 */
using System;
using System.Web;
using System.Collections.Generic;
using VellaVio.Web;

namespace GalvaVio.Web
{
    /// <summary>
    /// 简易列表适配器。项目ItemValue属性为值，ItemText为文字。
    /// </summary>
    public class SimpleListAdapter : IListAdapter
    {
        /// <summary>
        /// GetItems hands this list out as-is, so changes a caller makes to it show up in the
        /// adapter.
        /// </summary>
        private List<SimpleItem> _Items = new List<SimpleItem>();
        /// <summary>
        /// Each argument becomes both text and value. A single string argument binds to the string
        /// overload instead, so "a;b" gets split there.
        /// </summary>
        public SimpleListAdapter(params string[] texts)
        {
            int i = -1;
            foreach (string s in texts)
            {
                i++;
                SimpleItem ex = new SimpleItem();
                ex.ItemValue = texts[i];
                ex.ItemText = texts[i];
                this._Items.Add(ex);
            }
        }

        public SimpleListAdapter(string texts)
            : this(texts, texts)
        {
        }

        /// <summary>
        /// Texts "Yes;No" with values "1;0" give the items Yes/1 and No/0. If values has fewer
        /// pieces than texts, _val[i] throws IndexOutOfRangeException, and any extra values are
        /// dropped. An empty texts string still gives one item.
        /// </summary>
        public SimpleListAdapter(string texts, string values)
        {
            string[] _text = texts.Split(';');
            string[] _val = values.Split(';');
            int i = -1;
            foreach (string s in _text)
            {
                i++;
                SimpleItem ex = new SimpleItem();
                ex.ItemValue = _val[i];
                ex.ItemText = _text[i];
                this._Items.Add(ex);
            }
        }

        /// <summary>
        /// These names must match SimpleItem members so that consumers can read items by property
        /// name.
        /// </summary>
        string IListAdapter.GetTextField()
        {
            return "ItemText";
        }

        string IListAdapter.GetValueField()
        {
            return "ItemValue";
        }

        object IListAdapter.GetItems()
        {
            return this._Items;
        }
    }

    /// <summary>
    /// 简易列表项目。
    /// </summary>
    public class DictSimpleItem
    {
        public DictSimpleItem() { }

        /// <summary>
        /// Argument order is value first, then text.
        /// </summary>
        public DictSimpleItem(string itemValue, string itemText)
        {
            this._ItemText = itemText;
            this._ItemValue = itemValue;
        }

        private string _ItemValue;
        private string _ItemText;

        public string Id
        {
            get { return _ItemValue; }
            set { _ItemValue = value; }
        }
        public string Name
        {
            get { return _ItemText; }
            set { _ItemText = value; }
        }
    }

    /// <summary>
    /// 简易列表适配器。项目Id属性为值，Name为文字。
    /// </summary>
    public class DictSimpleListAdapter : IListAdapter
    {
        private List<DictSimpleItem> _Items = new List<DictSimpleItem>();
        public DictSimpleListAdapter(params string[] texts)
        {
            int i = -1;
            foreach (string s in texts)
            {
                i++;
                DictSimpleItem ex = new DictSimpleItem();
                ex.Id = texts[i];
                ex.Name = texts[i];
                this._Items.Add(ex);
            }
        }

        public DictSimpleListAdapter(string texts)
            : this(texts, texts)
        {
        }

        /// <summary>
        /// Same pairing and length rule as SimpleListAdapter(string, string), with Id taken from
        /// values and Name from texts.
        /// </summary>
        public DictSimpleListAdapter(string texts, string values)
        {
            string[] _text = texts.Split(';');
            string[] _val = values.Split(';');
            int i = -1;
            foreach (string s in _text)
            {
                i++;
                DictSimpleItem ex = new DictSimpleItem();
                ex.Id = _val[i];
                ex.Name = _text[i];
                this._Items.Add(ex);
            }
        }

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
            return this._Items;
        }
    }
}
