using System;

namespace LanteTec.Model
{
    /// <summary>
    /// Caption of a record type or field, shown by the pages and written into change logs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DescAttribute : Attribute
    {
        private string _Script;
        public DescAttribute(string script)
        {
            _Script = script;
        }
        public string Script
        {
            get
            {
                return _Script;
            }
        }
    }

    /// <summary>
    /// Table a record type is stored in. Without it the class name is taken.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class TableAttribute : Attribute
    {
        private string _SourceTable;
        public TableAttribute(string sourceTable)
        {
            _SourceTable = sourceTable;
        }
        public string SourceTable
        {
            get
            {
                return _SourceTable;
            }
        }
    }

    /// <summary>
    /// A lookup list kept in the shared dictionary table: the class name picks the list, see
    /// EntityGlobal.SetDictSourceTable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class DictTableAttribute : Attribute
    {
    }

    /// <summary>
    /// Tables joined to the main table (alias a), given as SQL text, e.g.
    /// " left join Item b on b.Id = a.ItemId". "Dict:Name" stands for a lookup list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class JoinTablesAttribute : Attribute
    {
        private string _Value;
        public JoinTablesAttribute(string value)
        {
            _Value = value;
        }
        public string Value
        {
            get
            {
                return _Value;
            }
        }
    }

    /// <summary>
    /// One left outer join to the main table (alias a). Several may stand on a class; they are
    /// joined in the order of their aliases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class JoinAttribute : Attribute
    {
        private string _SourceTable;
        private string _Alias;
        private string _Condition;
        public JoinAttribute(string sourceTable, string alias, string condition)
        {
            _SourceTable = sourceTable;
            _Alias = alias;
            _Condition = condition;
        }
        public string SourceTable
        {
            get
            {
                return _SourceTable;
            }
        }
        public string Alias
        {
            get
            {
                return _Alias;
            }
        }
        public string Condition
        {
            get
            {
                return _Condition;
            }
        }
    }

    /// <summary>
    /// Default sort of a record type, SQL text such as " a.OperDate desc ".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class OrderByAttribute : Attribute
    {
        private string _Text;
        public OrderByAttribute(string text)
        {
            _Text = text;
        }
        public string Text
        {
            get
            {
                return _Text;
            }
        }
    }

    /// <summary>
    /// Branch columns that limit the rows to the branches granted to the user. Several columns
    /// are separated by ';', and "column:condition" adds a condition to one of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class UserFilterAttribute : Attribute
    {
        private string _Text;
        public UserFilterAttribute(string text)
        {
            _Text = text;
        }
        public string Text
        {
            get
            {
                return _Text;
            }
        }
    }

    /// <summary>
    /// Key field. Several key fields make a composite key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class PKAttribute : Attribute
    {
    }

    /// <summary>
    /// A field read through a SQL expression over the joined tables, e.g. "b.Name". It is not
    /// written back, except a key field, which keeps its column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DeriveAttribute : Attribute
    {
        private string _Text;
        public DeriveAttribute(string text)
        {
            _Text = text;
        }
        public string Text
        {
            get
            {
                return _Text;
            }
        }
    }

    /// <summary>
    /// Column name of a field when it differs from the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        private string _Name;
        public ColumnAttribute(string name)
        {
            _Name = name;
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }
    }

    /// <summary>
    /// SQL expression to sort a derived field by, in place of its Derive expression.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ColumnOrderByAttribute : Attribute
    {
        private string _Text;
        public ColumnOrderByAttribute(string text)
        {
            _Text = text;
        }
        public string Text
        {
            get
            {
                return _Text;
            }
        }
    }

    /// <summary>
    /// A value worked out in code: no column, neither read nor written. On a class it keeps the
    /// class out of the change log.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class CalcAttribute : Attribute
    {
    }

    /// <summary>
    /// A bool kept in a character column as '1' or '0'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class CharBoolAttribute : Attribute
    {
    }

    /// <summary>
    /// The field that names a record next to its key, as in "[key] title".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class TitleAttribute : Attribute
    {
    }

    /// <summary>
    /// A field loaded only with a single record, not in lists.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class OnlyInfoAttribute : Attribute
    {
    }

    /// <summary>
    /// A field written by updates and left out of inserts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class OnlyUpdateAttribute : Attribute
    {
    }

    /// <summary>
    /// A nullable field that keeps a NULL column as null; without it NULL reads as 0.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class AllowNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Decimal places a number is shown with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class PrecisionAttribute : Attribute
    {
        private int _Digits;
        public PrecisionAttribute(int digits)
        {
            _Digits = digits;
        }
        public int Digits
        {
            get
            {
                return _Digits;
            }
        }
    }

    /// <summary>
    /// A child list: the children's rows carry the parent key in the column named here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class OneToManyAttribute : Attribute
    {
        private string _FK;
        public OneToManyAttribute(string fk)
        {
            _FK = fk;
        }
        public string FK
        {
            get
            {
                return _FK;
            }
        }
    }
}
