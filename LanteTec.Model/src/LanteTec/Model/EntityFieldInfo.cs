using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace LanteTec.Model
{
    /// <summary>
    /// One field of a record type: where it is read from (SourceColumnExpr, in the select over
    /// the main table "a" and its joins), where it is written (SourceColumn, null for derived and
    /// calculated fields), and how its value turns into a column value and back.
    /// </summary>
    public class EntityFieldInfo
    {
        private PropertyInfo _InternalInfo;
        private string _SourceColumn;
        private string _SourceColumnExpr;
        private string _ColumnOrderBy;
        private bool _IsPK;
        private bool _IsCalc;
        private bool _IsCharBool;
        private bool _IsTitle;
        private bool _IsOnlyInfo;
        private bool _IsOnlyUpdate;
        private bool _IsAllowNull;

        internal EntityFieldInfo(PropertyInfo pi)
        {
            _InternalInfo = pi;
            _IsPK = Attribute.GetCustomAttribute(pi, typeof(PKAttribute)) != null;
            _IsCalc = Attribute.GetCustomAttribute(pi, typeof(CalcAttribute)) != null;
            _IsCharBool = Attribute.GetCustomAttribute(pi, typeof(CharBoolAttribute)) != null;
            _IsTitle = Attribute.GetCustomAttribute(pi, typeof(TitleAttribute)) != null;
            _IsOnlyInfo = Attribute.GetCustomAttribute(pi, typeof(OnlyInfoAttribute)) != null;
            _IsOnlyUpdate = Attribute.GetCustomAttribute(pi, typeof(OnlyUpdateAttribute)) != null;
            _IsAllowNull = Attribute.GetCustomAttribute(pi, typeof(AllowNullAttribute)) != null;

            ColumnOrderByAttribute orderBy = Attribute.GetCustomAttribute(pi, typeof(ColumnOrderByAttribute)) as ColumnOrderByAttribute;
            if (orderBy != null)
            {
                _ColumnOrderBy = orderBy.Text;
            }

            if (!_IsCalc)
            {
                ColumnAttribute column = Attribute.GetCustomAttribute(pi, typeof(ColumnAttribute)) as ColumnAttribute;
                string columnName = column != null ? column.Name : pi.Name;
                DeriveAttribute derive = Attribute.GetCustomAttribute(pi, typeof(DeriveAttribute)) as DeriveAttribute;
                if (derive != null)
                {
                    _SourceColumnExpr = derive.Text;
                    // A derived key still needs a column for its where clause and parameter.
                    if (_IsPK)
                    {
                        _SourceColumn = columnName;
                    }
                }
                else
                {
                    _SourceColumn = columnName;
                    _SourceColumnExpr = "a." + columnName;
                }
            }
        }

        public string Name
        {
            get
            {
                return _InternalInfo.Name;
            }
        }
        public PropertyInfo InternalInfo
        {
            get
            {
                return _InternalInfo;
            }
        }
        public string SourceColumn
        {
            get
            {
                return _SourceColumn;
            }
        }
        public string SourceColumnExpr
        {
            get
            {
                return _SourceColumnExpr;
            }
        }
        public string ColumnOrderBy
        {
            get
            {
                return _ColumnOrderBy;
            }
        }
        /// <summary>
        /// Expressions a report filter uses in place of the column, keyed by the filter value.
        /// No attribute sets them, so they stay null and the column is used.
        /// </summary>
        public Dictionary<string, string> Eexpressions
        {
            get;
            set;
        }
        public bool IsPK
        {
            get
            {
                return _IsPK;
            }
        }
        public bool IsCalc
        {
            get
            {
                return _IsCalc;
            }
        }
        public bool IsCharBool
        {
            get
            {
                return _IsCharBool;
            }
        }
        public bool IsTitle
        {
            get
            {
                return _IsTitle;
            }
        }
        public bool IsOnlyInfo
        {
            get
            {
                return _IsOnlyInfo;
            }
        }
        public bool IsOnlyUpdate
        {
            get
            {
                return _IsOnlyUpdate;
            }
        }
        /// <summary>
        /// A property without a public setter is read but never set from a row or updated.
        /// </summary>
        public bool IsOnlyRead
        {
            get
            {
                return _InternalInfo.GetSetMethod() == null;
            }
        }

        /// <summary>
        /// The column value of this field. Given a record, its property is read first; any other
        /// value is taken as the field's value. Null and an unset DateTime (MinValue) give
        /// DBNull, and a CharBool gives "1" or "0".
        /// </summary>
        public object GetDbValue(object value)
        {
            if (value is Entity)
            {
                value = _InternalInfo.GetValue(value, null);
            }
            if (value == null)
            {
                return DBNull.Value;
            }
            if (_IsCharBool && value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime && (DateTime)value == DateTime.MinValue)
            {
                return DBNull.Value;
            }
            return value;
        }

        /// <summary>
        /// Sets the property from a column value, converted to its type. A property without a
        /// setter is left alone.
        /// </summary>
        public void SetDbValue(object entity, object dbValue)
        {
            if (_InternalInfo.GetSetMethod() == null)
            {
                return;
            }
            _InternalInfo.SetValue(entity, ConvertDbValue(dbValue), null);
        }

        private object ConvertDbValue(object dbValue)
        {
            Type pType = _InternalInfo.PropertyType;
            Type baseType = Nullable.GetUnderlyingType(pType) ?? pType;
            // NULL, and an empty text for a number or date (a Derive("''") field), give the
            // type's default; a nullable field marked AllowNull keeps null.
            if (dbValue == null || dbValue == DBNull.Value
                || (baseType.IsValueType && dbValue is string && ((string)dbValue).Trim() == ""))
            {
                if (pType != baseType && _IsAllowNull)
                {
                    return null;
                }
                return baseType.IsValueType ? Activator.CreateInstance(baseType) : null;
            }
            if (baseType.IsInstanceOfType(dbValue))
            {
                return dbValue;
            }
            if (baseType == typeof(bool))
            {
                string s = Convert.ToString(dbValue, CultureInfo.InvariantCulture).Trim();
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (baseType == typeof(string))
            {
                return Convert.ToString(dbValue, CultureInfo.InvariantCulture);
            }
            if (baseType.IsEnum)
            {
                return Enum.ToObject(baseType, dbValue);
            }
            return Convert.ChangeType(dbValue, baseType, CultureInfo.InvariantCulture);
        }
    }
}
