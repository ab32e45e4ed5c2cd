/*
 * Builds SQL text from entity metadata, runs it through the DbContext, and turns the rows into
 * entity objects or typed lists of the root entity. Most list loads end in ListWhere, which joins
 * the select list from GetSqlFieldList, the FROM text from GetSqlTableList and a caller's WHERE
 * text, then adds ordering and optional paging. InternalFill reads each row back by position in
 * that same field order. Single-entity loads go through ReLoadEntity, which recursively fills each
 * relation's child list. The condition builders store the user filter in _UserFilter, and
 * GetSqlTableList reads it, so a condition must be built before its FROM text for the branch-grant
 * join to appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanteTec.Model;
using LanteTec.Dal;
using System.Reflection;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Collections;

namespace LanteTec.Bll
{
    /// <summary>
    /// 数据加载的
    /// </summary>
    internal class EntityLoader
    {
        /// <summary>
        /// Produces the join syntax for the FROM clause; every join built here, the grant join
        /// included, goes through its GetJoinTable.
        /// </summary>
        private ISqlAdapter _SqlAdapter;
        /// <summary>
        /// Metadata of the entity type being loaded: table, fields, key, user-filter columns and
        /// default ordering for every query except relation loads, which use the related class's
        /// metadata.
        /// </summary>
        EntityInfo _RootInfo;
        /// <summary>
        /// Runs the generated SQL and returns readers, scalars and blob readers.
        /// </summary>
        DbContext _DbContext;
        //用户过滤条件
        string _UserFilter;
        //排序信息
        string _OrderBy;
        //分页信息
        IPagerInfo _PagerInfo;

        /// <summary>
        /// When no ordering is passed, the root type's OrderBy attribute text becomes the default;
        /// if neither exists, _OrderBy stays null or empty and ListWhere adds no ORDER BY.
        /// </summary>
        internal EntityLoader(ISqlAdapter sqlAdapter, DbContext dbContext, EntityInfo rootInfo, IPagerInfo pagerInfo, string orderBy)
        {
            _SqlAdapter = sqlAdapter;
            _RootInfo = rootInfo;
            _DbContext = dbContext;
            _OrderBy = orderBy;
            _PagerInfo = pagerInfo;

            if (string.IsNullOrEmpty(_OrderBy))
            {
                //取特性
                OrderByAttribute orderby = Attribute.GetCustomAttribute(_RootInfo.InternalType, typeof(OrderByAttribute)) as OrderByAttribute;
                //如果有进Text赋值
                if (orderby != null)
                {
                    _OrderBy = orderby.Text;
                }
            }
        }

        /// <summary>
        /// 创建列表泛型
        /// </summary>
        /// <returns></returns>
        IList CreateList()
        {
            // Builds List<T> for the entity's runtime type, so callers can cast the result to the
            // typed list; IList.Add of an object of another type throws.
            Type listType = typeof(List<>).MakeGenericType(_RootInfo.InternalType);
            return Activator.CreateInstance(listType) as IList;
        }

        /// <summary>
        /// Orders Join attributes by alias with string.CompareTo, which is culture-sensitive, so
        /// aliases c, b, d declared in that order are chained as b, c, d.
        /// </summary>
        int CompareJoinAttr(JoinAttribute info1, JoinAttribute info2)
        {
            return info1.Alias.CompareTo(info2.Alias);
        }

        /// <summary>
        /// 获取字段列表
        /// </summary>
        /// <returns></returns>
        string GetSqlFieldList(EntityInfo info, bool full)
        {
            // Appends 'expr as Name' pairs through Common.Link with a comma separator. Fields
            // without SourceColumnExpr are never selected, and IsOnlyInfo fields only when full is
            // true: with Code (a.Code), info-only Memo (a.Memo) and Total (no expr), full false
            // gives 'a.Code as Code' and full true gives 'a.Code as Code,a.Memo as Memo'.
            // InternalFill depends on this exact order and filtering.
            string result = "";
            foreach (EntityFieldInfo field in info.Fields)
            {
                bool include = false;
                if (field.SourceColumnExpr != null)
                {
                    include = true;
                    if (!full && field.IsOnlyInfo)
                    {
                        include = false;
                    }
                }
                if (include)
                {
                    result = Common.Link(result, ",", field.SourceColumnExpr + " as " + field.Name);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取表列表
        /// </summary>
        /// <returns></returns>
        string GetSqlTableList(EntityInfo info)
        {
            string result = null;
            // A grant subquery is made only when the entity declares a user filter, that filter is
            // not multi-column, and a filter value has already been stored by a condition builder;
            // the multi-column case is written into the WHERE text instead.
            string userWhere = null;
            if (!string.IsNullOrEmpty(_RootInfo.UserFilter))
            {
                if (!_RootInfo.IsMultiUserFilter)
                {
                    if (!string.IsNullOrEmpty(_UserFilter))
                    {
                        userWhere = "(select BranchId from OperatorBranchGrant where OperId = '" + _UserFilter + "')";
                    }
                }
            }

            // Join attributes take precedence; JoinTables text is used only when the type declares
            // no Join attribute at all.
            JoinAttribute[] joins = Attribute.GetCustomAttributes(info.InternalType, typeof(JoinAttribute)) as JoinAttribute[];
            if (joins.Length == 0)
            {
                //下面是这种格式的 _MDetail a left Join _MProduct b on a.ProId = b.ProId left outer join _MProductType c on b.TypeId = c.TypeId
                JoinTablesAttribute joinTables = Attribute.GetCustomAttribute(info.InternalType, typeof(JoinTablesAttribute)) as JoinTablesAttribute;
                // The root table is always aliased 'a', which every 'a.' prefix elsewhere in this
                // class assumes.
                string mainTable = info.SourceTable + " a";

                if(userWhere != null)
                {
                    // The inner join to the grant subquery, aliased ppp, keeps only rows whose
                    // user-filter column equals a branch granted to the stored operator.
                    mainTable = _SqlAdapter.GetJoinTable("inner join ", mainTable, userWhere + " ppp", "ppp.BranchId = " + _RootInfo.UserFilter);
                }
                
                if (joinTables == null)
                {
                    result = mainTable;
                }
                else //如果又连接子表
                {
                    // The JoinTables text is appended verbatim after the aliased root table.
                    result = mainTable + " " + joinTables.Value;
                }
            }
            else
            {
                List<JoinAttribute> sortedJoins = new List<JoinAttribute>(joins);
                Comparison<JoinAttribute> compare = CompareJoinAttr;
                sortedJoins.Sort(compare);
                string mainTable = info.SourceTable + " a";
                // Each join wraps the text built so far, so a later alias can refer to earlier
                // ones in its condition.
                foreach (JoinAttribute join in sortedJoins)
                {
                    mainTable = _SqlAdapter.GetJoinTable(
                         "left outer join",
                         mainTable,
                         join.SourceTable + " " + join.Alias,
                         join.Condition);
                }

                if (userWhere != null)
                {
                    // Added after all left joins, so the user-filter column may come from a joined
                    // alias.
                    mainTable = _SqlAdapter.GetJoinTable("inner join ", mainTable, userWhere + " ppp", "ppp.BranchId = " + _RootInfo.UserFilter);
                }

                result = mainTable;
            }
            //用于解决用户的Dict
            Regex regex = new Regex(@"Dict:[\w]+");
            // Every token like Dict:ProCls in the finished FROM text is replaced by a subquery
            // over the configured dictionary table. Substring(5) drops the five-character 'Dict:'
            // prefix, so Dict:ProCls becomes (select <id field> as Id, <name field> as Name from
            // <dictionary table> where <type field> = 'ProCls'), and an alias written after the
            // token still applies.
            result = regex.Replace(result, m =>
            {
                string type = m.Value.Substring(5);
                //_MProduct a left Join (select DictId as Id,DictName as Name from _Dictionary where DictType = 'ProCls')
                //                       g on g.Id = a.ProClsId  left outer join _ProductTH TH on Th.TH_CODE=a.TH_CODE
                type = string.Format("(select {0} as Id, {1} as Name from {2} where {3} = '{4}')",
                EntityGlobal.Instance.DictIdField,
                EntityGlobal.Instance.DictNameField,
                EntityGlobal.Instance.DictSourceTable,
                EntityGlobal.Instance.DictTypeField,
                type);
                return type;
            });
            return result;
        }

        /// <summary>
        /// 从记录中填充实体
        /// </summary>
        /// <param name="info"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal object InternalFill(EntityInfo info, IDataReader reader, bool full)
        {
            Entity result = null;
            List<object> other = new List<object>();
            // If the type does not derive from Entity, result is null, values go only to the local
            // list, and null is returned.
            result = Activator.CreateInstance(info.InternalType) as Entity;

            // Reader columns are read by position, not by name, so the reader must come from a
            // select built by GetSqlFieldList with the same info and full flag. readerIndex
            // advances only for included fields: with Code and Memo selected, reader[0] fills Code
            // and reader[1] fills Memo.
            int readerIndex = -1; //用来顺序地推进
            foreach (EntityFieldInfo field in info.Fields)
            {
                bool include = false;
                if (field.SourceColumnExpr != null)
                {
                    include = true;
                    if (!full && field.IsOnlyInfo)
                    {
                        include = false;
                    }
                }
                if (include)
                {
                    object dbValue = null;
                    if (!field.IsOnlyInfo | full)
                    {
                        readerIndex++;
                        dbValue = reader[readerIndex];
                    }
                    else
                    {
                        dbValue = null;
                    }
                    if (result != null)
                    {
                        // The raw reader value, possibly DBNull, is handed to the field's
                        // SetDbValue.
                        field.SetDbValue(result, dbValue);
                    }
                    else
                    {
                        other.Add(dbValue);
                    }
                }
            }
            return result;
        }

        private Entity ReLoadEntity(EntityInfo info, IDataReader reader)
        {
            // Always reads the full field list, so the reader must come from a full select; the
            // key value for each relation query is then taken from the filled object.
            object record = InternalFill(info, reader, true);
            Entity entity = record as Entity;
            // ReLoadRelation calls back into ReLoadEntity for every child row, so children's
            // relations are loaded too, as deep as the metadata chains.
            foreach (EntityRelationInfo relation in info.Relations)
            {
                ReLoadRelation(entity, Common.GetParameter(info.PKField, record), relation);
            }
            return entity;
        }

        private void ReLoadRelation(Entity parentEntity, SqlParameter parentPKDbValue, EntityRelationInfo relationInfo)
        {
            // Builds one of three queries by relation type, then fills the parent's list property
            // from the rows.
            EntityInfo info = relationInfo.RelationClass;
            IDataReader reader = null;
            if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
            {
                // Children match on the foreign-key column of the child's 'a' alias, with the
                // parameter named after that column: foreign key OrderId gives 'where a.OrderId =
                // @OrderId'. Ordering comes only from the child type's OrderBy attribute.
                string select = "select " + GetSqlFieldList(info, true) + " from " + GetSqlTableList(info) + " where a." + relationInfo.OneToMany_FK + " = @" + relationInfo.OneToMany_FK;
                OrderByAttribute orderBy = Attribute.GetCustomAttribute(info.InternalType, typeof(OrderByAttribute)) as OrderByAttribute;
                if (orderBy != null)
                {
                    select = select + " order by " + orderBy.Text;
                }
                SqlParameter param = new SqlParameter("@" + relationInfo.OneToMany_FK, parentPKDbValue.Value);
                reader = _DbContext.GetRecordReader(select, new SqlParameter[] { param });
            }
            else if (relationInfo.RelationEnum == EntityRelationType.ManyToMany)
            {
                // Placeholders {0}, {1} and {2} are filled next with the link table's other-side
                // key, the link table and this side's key, so a child is kept when its key appears
                // in link rows whose own-side key equals the parent key.
                string select = "select " + GetSqlFieldList(info, true) + " from " + GetSqlTableList(info) + " where " + info.PKField.SourceColumnExpr + " in ( select {0} from {1} where {2} = @{2})";
                select = string.Format(select, relationInfo.ManyToMany_HisFK, relationInfo.ManyToMany_Table, relationInfo.ManyToMany_MyFK);
                SqlParameter param = new SqlParameter("@" + relationInfo.ManyToMany_MyFK, parentPKDbValue.Value);
                reader = _DbContext.GetRecordReader(select, new SqlParameter[] { param });
            }
            else
            {
                // Any other relation type loads every row of the related table with no filter.
                string select = "select " + GetSqlFieldList(relationInfo.RelationClass, true) + " from " + GetSqlTableList(relationInfo.RelationClass);
                reader = _DbContext.GetRecordReader(select, new SqlParameter[0]);
            }
            try
            {
                IList children = null;
                if (parentEntity != null)
                {
                    // The parent's collection is read by reflection; if the parent is null or the
                    // value is not an IList, rows are still read and their relations loaded, but
                    // nothing is kept.
                    children = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                }
                while (reader.Read())
                {
                    Entity son = ReLoadEntity(info, reader);
                    if (son != null && children != null)
                    {
                        children.Add(son);
                    }
                }
            }
            finally
            {
                // Closed in finally, so a failure in a nested child load still releases this
                // reader.
                reader.Close();
            }
        }

        /// <summary>
        /// 把记录转换为泛型表
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        IList ConvertReader(IDataReader reader)
        {
            // Pairs only with selects built with full false, as in ListWhere; relations are not
            // loaded, and the reader is closed even when filling fails.
            IList list = CreateList();
            try
            {
                while (reader.Read())
                {
                    Entity entity = InternalFill(_RootInfo, reader, false) as Entity;
                    if (entity != null)
                    {
                        list.Add(entity);
                    }
                }
            }
            finally
            {
                reader.Close();
            }
            return list;
        }

        string GetSqlBody()
        {
            // The same select-from text that ListWhere builds, without WHERE or ordering.
            return "select " + GetSqlFieldList(_RootInfo, false) + " from " + GetSqlTableList(_RootInfo);
        }

        /// <summary>
        /// 关键字段
        /// </summary>
        /// <returns></returns>
        string GetKeyField()
        {
            return _RootInfo.PKField.SourceColumnExpr;
        }

        string ConvertClientSql(string subSql)
        {
            // Null or empty input returns null, which callers treat as no extra filter.
            if (string.IsNullOrEmpty(subSql))
            {
                return null;
            }
            string pattern = @"@[\w]+";
            // Each @word token is replaced by that root field's column expression, so '@Code = 1'
            // becomes '<Code expr> = 1'; every token must name a field of the root entity.
            return Regex.Replace(subSql, pattern, MatchFields, RegexOptions.IgnoreCase);
        }

        string MatchFields(Match m)
        {
            string result = m.Value.Substring(1);
            // Drops the leading @ and resolves the rest through GetField on the root entity.
            return _RootInfo.GetField(result).SourceColumnExpr;
        }

        private static string GetSortDirection(string direction)
        {
            // Only 'desc' in any letter case keeps descending order; anything else, an empty word
            // included, becomes 'asc'.
            return string.Equals(direction, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
        }

        /// <summary>
        /// 按Where来加载集合
        /// </summary>
        /// <param name="where"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        IList ListWhere(string where, SqlParameter[] ps)
        {
            // where is inserted as given, so callers must pass a whole condition, '1=1' at the
            // least.
            string body = "select " + GetSqlFieldList(_RootInfo, false) + " from " + GetSqlTableList(_RootInfo) + " where " + where;
            if (!string.IsNullOrEmpty(_OrderBy))
            {
                OrderByAttribute orderBy = Attribute.GetCustomAttribute(_RootInfo.InternalType, typeof(OrderByAttribute)) as OrderByAttribute;
                //如果已有定排序 而且 客户排序 不为空
                if (orderBy != null)
                {
                    // When the caller's ordering equals the attribute text it is used unchanged;
                    // otherwise only the first two space-separated words are kept, the first
                    // mapped to a column expression and the second normalized.
                    if (orderBy.Text != _OrderBy)
                    {
                        string[] items = _OrderBy.Split(' ');
                        if (items.Length == 1)
                        {
                            // For a plain field, 'ProName' gives 'a.ProName asc' and 'ProName
                            // DESC' gives 'a.ProName desc'; a third word is dropped, and 'ProName
                            // desc' with two spaces gives an empty second word and so 'asc'.
                            _OrderBy = string.Format("{0} {1}", GetSourceColumnExpr(items[0]), "asc");
                        }
                        else
                        {
                            _OrderBy = string.Format("{0} {1}", GetSourceColumnExpr(items[0]), GetSortDirection(items[1]));
                        }
                    }
                }
                else
                {
                    //这种格式：c.ShortName desc
                    string[] items = _OrderBy.Split(' ');
                    if (items.Length == 1)
                    {
                        _OrderBy = string.Format("{0} {1}", GetSourceColumnExpr(items[0]), "asc");
                    }
                    else if (items.Length > 1)
                    {
                        _OrderBy = string.Format("{0} {1}", GetSourceColumnExpr(items[0]), GetSortDirection(items[1]));
                    }
                }
                // The rewritten value is stored back into _OrderBy and then passed through
                // ConvertClientSql, so @Field tokens in an attribute's order text are mapped too.
                body = body + " order by " + ConvertClientSql(_OrderBy);
            }
            // SqlTable carries the SQL, the parameters and the key column expression on to the
            // pager and the DbContext.
            SqlTable table = new SqlTable(body, ps, _RootInfo.PKField.SourceColumnExpr);
            if (_PagerInfo != null)
            {
                // Paging applies only when pager info was given to the constructor; AutoPagerByTop
                // rewrites the table for the requested page.
                AutoPager pager = new AutoPagerByTop(_DbContext);
                table = pager.Convert(table, _PagerInfo);
            }
            IDataReader reader = _DbContext.GetRecordReader(table);
            return ConvertReader(reader);
        }

        /// <summary>
        /// 获取列名
        /// </summary>
        /// <param name="attrName"></param>
        /// <returns></returns>
        public string GetSourceColumnExpr(string attrName)
        {
            // 如果是derive就要把实际值检查出来
            EntityFieldInfo orderByInfo = _RootInfo.Fields.Find(c => c.Name.ToLower() == attrName.ToLower());

            //如果是从其他表关联而来的：ClsName、DictName
            if (orderByInfo != null && Common.AttrExists(orderByInfo.InternalInfo, typeof(DeriveAttribute)))
            {
                // Field lookup ignores case. For a derived field an explicit ColumnOrderBy wins;
                // unknown names and non-derived fields take the else branch and get the root
                // alias, so 'Code' gives 'a.Code'.
                if (!string.IsNullOrEmpty(orderByInfo.ColumnOrderBy)) //首先查实际的排序列
                {
                    return orderByInfo.ColumnOrderBy;
                }
                else if (!string.IsNullOrEmpty(orderByInfo.SourceColumnExpr))
                {
                    // The expression is lowercased, so every value returned from this branch is
                    // lowercase.
                    string expr = orderByInfo.SourceColumnExpr.ToLower();
                    if (expr.Contains("case"))
                    {
                        // For a case expression the text inside the first isnull( is taken: 'case
                        // when x then isnull(b.Name,'''') end' gives 'b.name'. The first comma in
                        // the expression must come after that isnull(, or Substring gets a
                        // negative length and throws.
                        int first = expr.IndexOf("isnull(") + 7;
                        int second = expr.IndexOf(",");
                        return expr.Substring(first, second - first);
                    }
                    else if (expr == "''" || expr == "\"\"")
                    {
                        //针对客户档案编辑的条件设计
                        if (orderByInfo.Name.ToLower().Contains("decrypt"))  //公客户的加密解密
                        {
                            // A derived field shown as an empty literal whose name contains
                            // 'decrypt' is resolved as its lowercased name minus 'decrypt', so
                            // 'NameDecrypt' resolves as 'name'.
                            return GetSourceColumnExpr(orderByInfo.Name.ToLower().Replace("decrypt", ""));
                        }
                    }
                    
                    // Other expressions, and empty literals whose name lacks 'decrypt', are
                    // returned lowercased as they stand.
                    return expr;
                }

            }
            else
            {
                return "a." + attrName;
            }
            // Reached when a derived field has neither an order-by column nor a column expression.
            return "a." + attrName; //没有可用的列表达式时，加上表名前缀
        }

        /// <summary>
        /// 加载实体
        /// </summary>
        /// <param name="kt"></param>
        /// <returns></returns>
        internal Entity GetEntity(KeyTable kt)
        {
            Entity result = null;

            // The key table supplies both the WHERE text and its parameters; the full field list
            // is selected because ReLoadEntity reads with full set.
            string select = "select " + GetSqlFieldList(_RootInfo, true) + " from " + GetSqlTableList(_RootInfo) + " where " + kt.GetSubSql(true);
            IDataReader reader = _DbContext.GetRecordReader(select, kt.GetPs());
            try
            {
                // Only the first row is used; no row gives null.
                if (reader.Read())
                {
                    result = ReLoadEntity(_RootInfo, reader);

                }
            }
            finally
            {
                reader.Close();
            }
            return result;
        }
       

        internal bool Exists(object pkvalue)
        {
            SqlParameter param = Common.GetParameter(_RootInfo.PKField, pkvalue);
            // Queries the bare table by its raw key column, with no aliases, joins or grant join,
            // so rows count regardless of grant; any non-zero count gives true.
            string select = "select count(*) from " + _RootInfo.SourceTable + " where " + _RootInfo.PKField.SourceColumn + " = @" + _RootInfo.PKField.SourceColumn;
            return Convert.ToInt32(_DbContext.GetScalar(select, new SqlParameter[] { param })) != 0;
        }

        /// <summary>
        /// 加载指定实体
        /// </summary>
        /// <param name="pkValue"></param>
        /// <returns></returns>
        internal Entity GetEntityOf(object pkValue)
        {
            return GetEntity(new KeyTable(_RootInfo, pkValue));
        }

        /// <summary>
        /// 查询字段
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        internal object GetSearchBy(string fieldNames, object[] fieldValues)
        {
            // fieldNames is split on ';' and matched by position to fieldValues, which must have
            // at least as many items. 'Code;Type' gives '<Code expr> = @<Code column> and <Type
            // expr> = @<Type column>', and the scalar is the key of the first matching row.
            string sqlCondi = "select " + _RootInfo.PKField.SourceColumnExpr + " from " + GetSqlTableList(_RootInfo) + " where ";
            int index = -1;
            string[] items = fieldNames.Split(';');
            SqlParameter[] ps = new SqlParameter[items.Length];
            foreach (string myfieldName in items)
            {
                index++;
                if (index > 0)
                {
                    sqlCondi += " and "; //多条件处理
                }
                EntityFieldInfo field = _RootInfo.FindField(myfieldName);
                //添加参数时，只与字段名，与列名无关
                sqlCondi = sqlCondi + field.SourceColumnExpr + " = @" + field.SourceColumn;
                SqlParameter param = Common.GetParameter(field, fieldValues[index]);
                ps[index] = param;
            }
            return _DbContext.GetScalar(sqlCondi, ps);
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="list"></param>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        internal IList GetListBy(string fieldNames, object[] fieldValues)
        {
            // Starts as null; concatenation treats null as empty, so the first condition stands
            // alone.
            string condi = null;
            int index = -1;
            string[] items = fieldNames.Split(';');
            SqlParameter[] ps = new SqlParameter[items.Length];
            foreach (string myfieldName in items)
            {
                index++;
                if (index > 0)
                {
                    condi += " and "; //多条件处理
                }
                EntityFieldInfo field = _RootInfo.FindField(myfieldName);
                //添加参数时，只与字段名，与列名无关
                condi = condi + field.SourceColumnExpr + " = @" + field.SourceColumn;
                SqlParameter param = Common.GetParameter(field, fieldValues[index]);
                ps[index] = param;
            }
            //加载
            return ListWhere(condi, ps);
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="pRanges"></param>
        /// <returns></returns>
        internal IList GetListIn(object[] values)
        {
            // A null array loads every row through '1=1'.
            string condi = "1=1"; //如果无限制，这里都是返回全部
            List<SqlParameter> ps = new List<SqlParameter>();
            if (values != null)
            {
                condi = string.Empty;
                int inparamindex = 0;
                foreach (object value in values)
                {
                    // Parameters are numbered from 1 so each value gets its own name: key column
                    // ProId with values 5 and 7 gives '<key expr> in (@ProId1,@ProId2)' and two
                    // parameters.
                    inparamindex++; //1~
                    condi = Common.Link(condi, ",", "@" + _RootInfo.PKField.SourceColumn + inparamindex.ToString());
                    ps.Add(new SqlParameter("@" + _RootInfo.PKField.SourceColumn + inparamindex.ToString(), value));
                }
                condi = _RootInfo.PKField.SourceColumnExpr + " in (" + condi + ")";
            }

            //list
            return ListWhere(condi, ps.ToArray());
        }

        /// <summary>
        /// 加载、注意：本方法
        /// </summary>
        /// <param name="exmp"></param>
        /// <returns></returns>
        internal IList GetListByParams(EntityParams dynParams)
        {
            // The client SQL filter is mapped from @Field tokens to column expressions first and
            // later ANDed in front of the rest.
            string newsubSql = ConvertClientSql(dynParams.SqlFilter);
            string condi = "1=1";
            if (!string.IsNullOrEmpty(dynParams.FieldName) && !string.IsNullOrEmpty(dynParams.FieldValue))
            {
                string[] fields = dynParams.FieldName.Split(';');
                if (fields.Length == 1)
                {
                    EntityFieldInfo info = _RootInfo.GetField(dynParams.FieldName); //如果没有结果返回null
                    if (dynParams.OprMode == OprMode.EQ)
                    {
                        // Exact mode casts the column to varchar(255) and treats NULL as empty
                        // text before comparing with the quoted value; any other mode is a
                        // contains-match with % on both sides.
                        condi = "isnull( cast(" + info.SourceColumnExpr + " as varchar(255)),'') = " +
                                                      SqlUtil.GetSQLValue(dynParams.FieldValue);
                    }
                    else
                    {
                        condi = "isnull(" + info.SourceColumnExpr + ",'') like " +
                            SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                    }
                }
                else
                {
                    // Seeding with '1 = 0' makes the OR chain false when no listed field is found;
                    // 'Code;Name' with value ab gives '(1 = 0 or isnull(<Code expr>,'''') like
                    // <quoted %ab%> or ...)'. This branch uses like whatever OprMode holds.
                    string sub = "(1 = 0";
                    foreach (string myFieldName in fields)
                    {
                        EntityFieldInfo info = _RootInfo.FindField(myFieldName);
                        if (info != null)
                        {
                            sub = sub + " or isnull(" + info.SourceColumnExpr + ",'') like " + SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                        }
                    }
                    condi = sub + ")";
                }
            }

            // Single quotes are doubled because the value is spliced into quoted SQL text here and
            // in GetSqlTableList; storing it here is what turns on the grant join when ListWhere
            // later builds the FROM text.
            _UserFilter = dynParams.UserFilter == null ? null : dynParams.UserFilter.Replace("'", "''");
            if (!string.IsNullOrEmpty(_UserFilter))
            {
                // Multi-column control becomes an ORed group of grant subqueries in the WHERE
                // text; the single-column case is left to the inner join in GetSqlTableList.
                if (_RootInfo.IsMultiUserFilter) //如多字段进行控制部门权限
                {
                    //(a.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001') or  m.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001'))
                    condi += " and (";
                    int index = -1;
                    // Each ';'-separated entry of the entity's user filter adds one alternative;
                    // an entry with ':' is split by the StrUtil helpers into a column checked
                    // against grants and a condition ANDed with it.
                    foreach (string myFilter in _RootInfo.UserFilter.Split(';'))
                    {
                        index = index + 1;
                        string filter = null;
                        if (myFilter.IndexOf(":") != -1) //如 m.ByClsId:m.ProClsId
                        {
                            string singleFilter = StrUtil.GetFirstWord(myFilter, ':');
                            string parentFilter = StrUtil.GetLastWord(myFilter, ':');
                            filter = "(" + singleFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "') and " + parentFilter + ")";
                      
                        }
                        else
                        {
                            filter = myFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "')";
                        }

                        // The first alternative follows the opening parenthesis directly; later
                        // ones are joined with or.
                        if (index == 0)
                        {
                            condi = condi + filter;
                        }
                        else
                        {
                            condi = condi + " or " + filter;
                        }
                    }
                    condi = condi + " ) ";
                }
            }
            if (!StrUtil.IsEmpty(newsubSql))
            {
                // The mapped client filter comes first and is ANDed with the built condition.
                condi = newsubSql + " and " + condi;
            }
            // No parameters are passed because every value is already quoted into the text.
            return this.ListWhere(condi, null);
        }

        /// <summary>
        /// Builds the same condition as GetListByParams but runs sum aggregates instead of loading
        /// entities; the sum list is built first and the result is a DataTable.
        /// </summary>
        internal object GetStatisticsParams(EntityParams dynParams,List<StatisticsFieldModel> list)
        {
            string newsubSql = ConvertClientSql(dynParams.SqlFilter);
            string sumField = GetStatisticsField(list);
            string condi = "1=1";
            if (!string.IsNullOrEmpty(dynParams.FieldName) && !string.IsNullOrEmpty(dynParams.FieldValue))
            {
                string[] fields = dynParams.FieldName.Split(';');
                if (fields.Length == 1)
                {
                    EntityFieldInfo info = _RootInfo.GetField(dynParams.FieldName); //如果没有结果返回null
                    if (dynParams.OprMode == OprMode.EQ)
                    {
                        condi = "isnull( cast(" + info.SourceColumnExpr + " as varchar(255)),'') = " +
                                                      SqlUtil.GetSQLValue(dynParams.FieldValue);
                    }
                    else
                    {
                        condi = "isnull(" + info.SourceColumnExpr + ",'') like " +
                            SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                    }
                }
                else
                {
                    string sub = "(1 = 0";
                    foreach (string myFieldName in fields)
                    {
                        EntityFieldInfo info = _RootInfo.FindField(myFieldName);
                        if (info != null)
                        {
                            sub = sub + " or isnull(" + info.SourceColumnExpr + ",'') like " + SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                        }
                    }
                    condi = sub + ")";
                }
            }

            // Stored before GetStatisticsData calls GetSqlTableList, so the single-column grant
            // join applies to the totals as well.
            _UserFilter = dynParams.UserFilter == null ? null : dynParams.UserFilter.Replace("'", "''");
            if (!string.IsNullOrEmpty(_UserFilter))
            {
                if (_RootInfo.IsMultiUserFilter) //如多字段进行控制部门权限
                {
                    //(a.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001') or  m.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001'))
                    condi += " and (";
                    int index = -1;
                    foreach (string myFilter in _RootInfo.UserFilter.Split(';'))
                    {
                        index = index + 1;
                        string filter = null;
                        if (myFilter.IndexOf(":") != -1) //如 m.ByClsId:m.ProClsId
                        {
                              string singleFilter = StrUtil.GetFirstWord(myFilter, ':');
                            string parentFilter = StrUtil.GetLastWord(myFilter, ':');
                            filter = "(" + singleFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "') and " + parentFilter + ")";
                      
                        }
                        else
                        {
                            filter = myFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "')";
                        }

                        if (index == 0)
                        {
                            condi = condi + filter;
                        }
                        else
                        {
                            condi = condi + " or " + filter;
                        }
                    }
                    condi = condi + " ) ";
                }
            }
            if (!StrUtil.IsEmpty(newsubSql))
            {
                condi = newsubSql + " and " + condi;
            }
            return this.GetStatisticsData(condi, null, sumField);
        }

        //适配器filterKey（后端绑定字段）对应Id（前端绑定字段）不一致处理
        public List<ReportCondiItem2> GetSqlColumnFilter(EntityParams dynParams, List<ReportCondiItem2> list)
        {
            // Rewrites each item's ParamName in place from an entity field name to SQL text and
            // returns the same list; items whose key matches no field stay unchanged.
            if (list.Count > 0)
            {
                string fieldKey = string.Empty;
                foreach (var item in list)
                {
                    // FilterKey, when set, names the entity field; otherwise ParamName itself
                    // does.
                    fieldKey = !string.IsNullOrEmpty(item.FilterKey) ? item.FilterKey : item.ParamName;

                    EntityFieldInfo info = _RootInfo.FindField(fieldKey); //如果没有结果返回null
                    if (info != null)
                    {
                        //处理查询条件的表达式
                        if (info.Eexpressions != null && !string.IsNullOrEmpty(item.DefaultValue))
                        {
                            // With an expression table and a default value, number items take the
                            // expression stored under key '0' and other items the one keyed by
                            // their default value.
                            if (item.ParamType == "number")
                            {
                                item.ParamName = info.Eexpressions["0"];
                            }
                            else
                            {
                                item.ParamName = info.Eexpressions[item.DefaultValue];
                            }
                        }
                        else
                        {
                            // Without expressions, or with an empty default, the field's column
                            // expression is used.
                            item.ParamName = info.SourceColumnExpr;
                        }
                    }
                }
            }
            return list;
        }

        public string GetStatisticsField(List<StatisticsFieldModel> list)
        {
            StringBuilder sb = new StringBuilder();
            // Each key that matches a field adds 'sum(expr) as Key,' and the last comma is cut
            // off: keys Qty and Amount give 'sum(<Qty expr>) as Qty,sum(<Amount expr>) as Amount'.
            // A non-empty list needs at least one matching key, since an empty builder gives
            // Substring a length of -1 and it throws; an empty list returns empty text.
            if (list.Count > 0)
            {
                foreach (StatisticsFieldModel model in list)
                {
                    EntityFieldInfo info = _RootInfo.FindField(model.Key); //如果没有结果返回null
                    if (info != null)
                    {
                        sb.AppendFormat("sum({0}) as {1},",info.SourceColumnExpr,model.Key);
                    }
                }
                return sb.ToString().Substring(0, sb.ToString().Length - 1);
            }
            return "";
        }

        private DataTable GetStatisticsData(string where, SqlParameter[] ps,string StatisticsField)
        {
            // No ordering or paging: the aggregate rows are read straight into a DataTable.
            string body = "select " + StatisticsField + " from " + GetSqlTableList(_RootInfo) + " where " + where;
            SqlTable table = new SqlTable(body, ps, _RootInfo.PKField.SourceColumnExpr);

            IDataReader reader = _DbContext.GetRecordReader(table);
            return DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 从Reader加载，从Reader加载，不支持多对多关系加载，只支持一对多
        /// 加载时，经测试，如果只是字段顺序不同，字段名相同，则可以正确地加载
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal IList GetListFrom(IDataReader reader)
        {
            IList list = CreateList();
            // Column ordinals are looked up by field name on the first row and cached per field,
            // -1 meaning not yet resolved, so reader column order may differ from field order but
            // must stay the same for every row.
            int[] indexs = new int[_RootInfo.Fields.Count];
            for (int i = 0; i < indexs.Length; i++)
            {
                indexs[i] = -1;
            }
            try
            {
                while (reader.Read())
                {
                    Entity entity = null;
                    entity = Activator.CreateInstance(_RootInfo.InternalType) as Entity;
                    int index = -1;
                    foreach (EntityFieldInfo field in _RootInfo.Fields)
                    {
                        index++;
                        // Calculated fields are skipped; every other field needs a reader column
                        // of the same name.
                        if (!field.IsCalc)
                        {
                            if (indexs[index] == -1)
                            {
                                indexs[index] = Common.GetFieldIndex(reader, field.Name);
                            }
                            object dbValue = reader[indexs[index]];
                            field.SetDbValue(entity, dbValue);
                        }
                    }

                    list.Add(entity);
                }
            }
            finally
            {
                reader.Close();
            }
            return list;
        }

        internal IList GetListFromFree(IDataReader reader)
        {
            // Matches reader columns to public properties by exact, case-sensitive name and
            // assigns through the field metadata; unmatched columns are ignored and unmatched
            // properties keep their defaults. Unlike GetListFrom, the reader is left open.
            IList list = CreateList();
            while (reader.Read())
            {
                Entity entity = null;
                entity = Activator.CreateInstance(_RootInfo.InternalType) as Entity;
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Properties are fetched again for each column of each row, so one row costs
                    // columns times properties name comparisons.
                    foreach (PropertyInfo pro in _RootInfo.InternalType.GetProperties())
                    {
                        if (reader.GetName(i) == pro.Name)
                        {
                            // A property match is resolved again through GetField, so the property
                            // needs field metadata under the same name.
                            _RootInfo.GetField(reader.GetName(i)).SetDbValue(entity, reader.GetValue(i));
                        }
                    }
                }
                list.Add(entity);
            }

            return list;

        }

        internal IList GetListFromTable(DataTable dt)
        {
            // Wraps the table in a DataTableReader so its rows go through the same name matching.
            return GetListFromFree(new DataTableReader(dt));
        }

        internal DbBlobReader GetBlob(object pkValue, string blobField)
        {
            // Selects only the named column from the bare table by its raw key column; blobField
            // is spliced in as written.
            string select = "select {0} from {1} where {2}= @{2} ";
            select = string.Format(select, blobField, _RootInfo.SourceTable, _RootInfo.PKField.SourceColumn);
            return _DbContext.GetBlobReader(select, new SqlParameter[] { Common.GetParameter(_RootInfo.PKField, pkValue) });
        }

        #region 模糊查询方案

        private string GetDynParamsCondi(EntityParams dynParams)
        {
            // Same condition as GetListByParams except that, with several fields, EQ mode compares
            // each with = instead of like; it also stores the quoted user filter that later
            // GetSqlTableList calls read.
            string newsubSql = ConvertClientSql(dynParams.SqlFilter);
            string condi = "1=1";
            if (!string.IsNullOrEmpty(dynParams.FieldName) && !string.IsNullOrEmpty(dynParams.FieldValue))
            {
                string[] fields = dynParams.FieldName.Split(';');
                if (fields.Length == 1)
                {
                    EntityFieldInfo info = _RootInfo.GetField(dynParams.FieldName); //如果没有结果返回null
                    if (dynParams.OprMode == OprMode.EQ)
                    {
                        condi = "isnull( cast(" + info.SourceColumnExpr + " as varchar(255)),'') = " +
                                                      SqlUtil.GetSQLValue(dynParams.FieldValue);
                    }
                    else
                    {
                        condi = "isnull(" + info.SourceColumnExpr + ",'') like " +
                            SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                    }
                }
                else
                {
                    string sub = "(1 = 0";
                    foreach (string myFieldName in fields)
                    {
                        EntityFieldInfo info = _RootInfo.FindField(myFieldName);
                        if (info != null)
                        {
                            if (dynParams.OprMode == OprMode.EQ)
                            {
                                sub += " or isnull(" + info.SourceColumnExpr + ",'') = " + SqlUtil.GetSQLValue(dynParams.FieldValue);
                            }
                            else
                            {
                                sub += " or isnull(" + info.SourceColumnExpr + ",'') like " + SqlUtil.GetSQLValue("%" + dynParams.FieldValue + "%");
                            }
                        }
                    }
                    condi = sub + ")";
                }
            }

            _UserFilter = dynParams.UserFilter == null ? null : dynParams.UserFilter.Replace("'", "''");
            if (!string.IsNullOrEmpty(_UserFilter))
            {
                if (_RootInfo.IsMultiUserFilter) //如多字段进行控制部门权限
                {
                    //(a.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001') or  m.ByClsId in (select BranchId from OperatorBranchGrant where OperId = '001'))
                    condi += " and (";
                    int index = -1;
                    foreach (string myFilter in _RootInfo.UserFilter.Split(';'))
                    {
                        index = index + 1;
                        string filter = null;
                        if (myFilter.IndexOf(":") != -1) //如 m.ByClsId:m.ProClsId
                        {
                            string singleFilter = StrUtil.GetFirstWord(myFilter, ':');
                            string parentFilter = StrUtil.GetLastWord(myFilter, ':');
                            filter = "(" + singleFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "') and " + parentFilter + ")";

                        }
                        else
                        {
                            filter = myFilter + " in (select BranchId from OperatorBranchGrant {where} OperId = '" + _UserFilter + "')";
                        }

                        if (index == 0)
                        {
                            condi = condi + filter;
                        }
                        else
                        {
                            condi = condi + " or " + filter;
                        }
                    }
                    condi = condi + " ) ";
                }
            }
            if (!StrUtil.IsEmpty(newsubSql))
            {
                condi = newsubSql + " and " + condi;
            }
            return condi;
        }

        /// <summary>
        /// 加载、注意：本方法
        /// </summary>
        /// <param name="exmp"></param>
        /// <returns></returns>
        internal object SearchByParams(EntityParams dynParams)
        {
            //先采取精确查询
            dynParams.OprMode = OprMode.EQ;
            // dynParams.OprMode is overwritten, so the caller's object ends in EQ or DoubleLike
            // mode; the exact search runs first and the contains search only when it counts
            // nothing.
            string condi = GetDynParamsCondi(dynParams);
            // Uses the same FROM text as ListWhere, built after the condition so the grant join is
            // included in the count.
            string recordCountsql = "select count(*)  from " + GetSqlTableList(_RootInfo) + " where " + condi;
            int counts = Convert.ToInt32(_DbContext.GetScalar(recordCountsql, new SqlParameter[] { }));
            if (counts == 0)
            {
                //采取模糊查询
                dynParams.OprMode = OprMode.DoubleLike;
                condi = GetDynParamsCondi(dynParams);
                recordCountsql = "select count(*)  from " + GetSqlTableList(_RootInfo) + " where " + condi;
                counts = Convert.ToInt32(_DbContext.GetScalar(recordCountsql, new SqlParameter[] { }));    
            }

            // An entity is returned only for exactly one match, say exact finds 0 and the contains
            // search finds 1; zero or several matches give null. ListWhere still applies the
            // constructor's ordering and paging to that load.
            if (counts == 1)
            {
                return this.ListWhere(condi, null)[0];
            }
            else
            {
                return null;
            }            
        }

        #endregion

    }
}
