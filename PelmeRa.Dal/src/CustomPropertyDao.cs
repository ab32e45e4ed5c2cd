/*
 * Manages user-defined properties. A CustomProperty row describes each property, and the
 * property's Id is also a physical column in the table named by TableName. Defining a property
 * therefore takes insertCustomProperty plus AddColumn, and DelRow drops both. Values live in one
 * row per entity in VipProInfo, ItemProInfo, PurchaseProInfo, SalesProInfo and BranchProInfo. The
 * matching Insert method must create that row first, since the Update methods only run UPDATE;
 * they validate number values in .NET and then build one UPDATE with a bracketed column and a
 * parameter per property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Data;
using PelmeRa.Model;
using Newtonsoft.Json;
using LanteTec.Dal;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Dal
{
    /// <summary>
    /// Holds no state of its own; every method sends its statements through Context.
    /// </summary>
    public class CustomPropertyDao:BaseDao
    {
        /// <summary>
        /// 获取全部信息
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllInfo()
        {
            IDataReader dr = null;
            // Returns every property of every table in OrderNum order; GetAllInfoByTable returns
            // the same columns restricted to one table.
            string sql = @"select Id,Name,TableName,MaxLength,DataType,DefaultValue 
                                from CustomProperty
                            order by OrderNum
                             ";
            try
            {
                dr = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 根据表名查询对应的特色属性
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetAllInfoByTable(string TableName)
        {
            IDataReader dr = null;
            // Only properties whose TableName matches are returned; a null name is bound as an
            // empty string.
            string sql = @"select Id,Name,TableName,MaxLength,DataType,DefaultValue 
                                from CustomProperty
                                where TableName = @TableName    
                            order by OrderNum ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@TableName", TableName ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }


        /// <summary>
        /// 根据表名查询对应的特色属性
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetTableInfo(string TableName)
        {
            IDataReader dr = null;
            // Value starts as the default only for the 文本 (text) and 数字 (number) types. Every
            // other type, such as the 日期 date type handled in UpdatePurchaseProInfo, starts empty.
            string sql = @"select Id,Name,MaxLength,DataType,DefaultValue
                                                   ,(case when DataType = '文本' or DataType = '数字' then DefaultValue else '' end) as Value 
                                              from CustomProperty
                                             where TableName = @TableName    
                                          order by OrderNum
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@TableName", TableName ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 查询会员特色属性
        /// </summary>
        /// <param name="VipId">会员ID</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetVipInfo(string VipId)
        {
            IDataReader dr = null;
            // Returns the member's whole value row: VipId plus whatever property columns AddColumn
            // has added to the table.
            string sql = @"select *
                                              from VipProInfo
                                             where VipId = @VipId    
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 插入会员ID
        /// </summary>
        /// <param name="VipId">会员id</param>
        public void InsertVipInfo(string VipId)
        {
            // Creates the empty value row that UpdateVipInfo later fills; without it that update
            // changes nothing.
            string sql = @"insert VipProInfo(VipId)
                                            values (@VipId)";
            try
            {
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 插入自定义属性
        /// </summary>
        public void insertCustomProperty(string Id,string Name,string TableName,string DataType,string DefaultValue)
        {
            // MaxLength is fixed at 25, IsNullAble at 0 and OrderNum at 12, whatever GetMaxOrder
            // would return. The physical column is added separately through AddColumn.
            string sql = @"insert into CustomProperty (Id,Name,TableName,MaxLength,IsNullAble,DataType,DefaultValue,OrderNum) 
                                              values (@Id,@Name,@TableName,25,0,@DataType,@DefaultValue,12)";
            try
            {
                Context.Execute(sql, new SqlParameter[] {
                    new SqlParameter("@Id", Id ?? string.Empty),
                    new SqlParameter("@Name", Name ?? string.Empty),
                    new SqlParameter("@TableName", TableName ?? string.Empty),
                    new SqlParameter("@DataType", DataType ?? string.Empty),
                    new SqlParameter("@DefaultValue", DefaultValue ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 会员特色属性插入赋值
        /// </summary>
        /// <param name="VipId">会员Id</param>
        /// <param name="listInfo">界面赋值</param>
        public void UpdateVipInfo(string VipId,List<CustomProperty> listInfo)
        {
            // Builds a statement of the form " update VipProInfo set [A]=@p0, [B]=@p1 where VipId
            // = @VipId;". Each property Id becomes a bracketed column name with any ] doubled.
            // Each value goes in a parameter numbered by the running parameter count.
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update VipProInfo set ");
            foreach(CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    // An empty number value is stored as 0, and this writes back into the caller's
                    // CustomProperty object. A null value is not equal to "", so it fails TryParse
                    // below and throws.
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        // Validation happens inside the loop, before any SQL runs, so one
                        // non-numeric value aborts the whole update with nothing written. TryParse
                        // follows the current culture.
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }
                // Text longer than 25 characters is rejected before anything is written; other
                // types have no length check here.
                if (item.DataType == "文本" && !string.IsNullOrEmpty(item.Value) && BaseUtil.VarToStr(item.Value).Length > 25)
                {
                    throw new Exception("文本类型自定义属性最多允许输入50个字符(25个汉字)");
                }

                string paramName = "@p" + parameters.Count;
                // Only the column name is spliced into the text, so item.Id must name an existing
                // column of VipProInfo; a null Id throws NullReferenceException here.
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            // Drops the trailing comma of the last assignment. With an empty list it drops the
            // space after "set" instead, so the statement has no assignments and the database
            // rejection surfaces as the exception below.
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where VipId = @VipId;");
            parameters.Add(new SqlParameter("@VipId", VipId ?? string.Empty));
            try
            {
                // All assignments run as one UPDATE and are applied together. A member without a
                // VipProInfo row is matched by no row and raises no error.
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                 // Any database failure, such as an unknown column or a value the column type
                 // refuses, is replaced by this generic number-input message, and the original
                 // exception is not kept.
                 throw new Exception("数字类型自定义属性输入错误");  
            }
        }

        /// <summary>
        /// 查询商品特色属性
        /// </summary>
        /// <param name="ItemId">商品id</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetItemInfo(string ItemId)
        {
            IDataReader dr = null;
            // Returns the item's whole value row, with ItemId plus the property columns of
            // ItemProInfo.
            string sql = @"select *
                                              from ItemProInfo
                                             where ItemId = @ItemId    
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 插入商品ID
        /// </summary>
        /// <param name="ItemId">商品id</param>
        public void InsertItemInfo(string ItemId)
        {
            // Must run before UpdateItemInfo for a new item, since that update cannot create the
            // row.
            string sql = @"insert ItemProInfo(ItemId)
                                            values (@ItemId)";
            try
            {
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 商品特色属性插入赋值
        /// </summary>
        /// <param name="ItemId">商品Id</param>
        /// <param name="listInfo">界面赋值</param>
        public void UpdateItemInfo(string ItemId, List<CustomProperty> listInfo)
        {
            // Builds the same statement as UpdateVipInfo against ItemProInfo keyed by ItemId, but
            // without the 25-character limit on text values.
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update ItemProInfo set ");
            foreach (CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    // Empty numbers become 0 in the caller's object; non-numeric ones throw before
                    // the statement runs.
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }

                // Parameters @p0, @p1 and so on follow the list order; @ItemId is added after the
                // loop, last.
                string paramName = "@p" + parameters.Count;
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            // An empty list again leaves "set" with no assignments, and the failure is reported
            // through the generic message below.
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where ItemId = @ItemId;");
            parameters.Add(new SqlParameter("@ItemId", ItemId ?? string.Empty));
            try
            {
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                throw new Exception("数字类型自定义属性输入错误");
            }
        }

        /// <summary>
        /// 修改自定义属性
        /// </summary>
        /// <param name="Name">显示名称</param>
        /// <param name="DefaultValue">默认值</param>
        /// <param name="Id">id</param>
        public void UpdateInfo(string Name, string DefaultValue, string Id)
        {
            // Changes only the display name and default value. TableName, DataType and the
            // physical column stay as they are.
            string sql = @"update CustomProperty
                                                set Name = @Name,
                                                    DefaultValue = @DefaultValue
                                              where Id = @Id ";
            try
            {
                Context.Execute(sql, new SqlParameter[] {
                    new SqlParameter("@Name", Name ?? string.Empty),
                    new SqlParameter("@DefaultValue", DefaultValue ?? string.Empty),
                    new SqlParameter("@Id", Id ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 获取当前表排序的最大值
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>排序的最大值</returns>
        public int GetMaxOrder(string tableName)
        {
            // Max is NULL when the table has no properties yet, and the result is then whatever
            // VarToInt makes of that value.
            string sql = @" select Max(OrderNum)
                                               from CustomProperty
                                              where TableName = @TableName ";
            return BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@TableName", tableName ?? string.Empty) }));
        }

        /// <summary>
        /// 增加列
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <param name="ColumnName">列名</param>
        /// <param name="Length">长度</param>
        /// <param name="dbType">列数据类型</param>
        public void AddColumn(string TableName, string ColumnName, string Length, string dbType)
        {
            string sql;
            // The sys.columns check makes a repeat call for an existing column do nothing,
            // whichever type is requested.
            if (dbType == "数字")
            {
                // Number properties become decimal with precision Length and scale 4, so SQL
                // Server only accepts a Length from 4 to 38; "25" gives decimal(25,4).
                sql = string.Format(@"if not exists(select 1 from sys.columns where object_id=object_id('{0}') and name='{1}') alter table {0} add {1} decimal({2},4);",
                    TableName, ColumnName, BaseUtil.VarToInt(Length));
            }
            else
            {
                // Other types become varchar of twice Length, so "25" gives varchar(50).
                sql = string.Format(@"if not exists(select 1 from sys.columns where object_id=object_id('{0}') and name='{1}') alter table {0} add {1} varchar({2});",
                    TableName, ColumnName, BaseUtil.VarToInt(Length) * 2);
            }

            try
            {
                Context.Execute(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="Id">自定义属性Id(列名)</param>
        public void DelRow(string Id)
        {
            #region
            string query = @"select TableName
                                              from CustomProperty
                                             where Id = @Id    
                             ";
            // Convert.ToString gives an empty string for null or DBNull, so an unknown Id skips
            // the drop entirely.
            string tableName = Convert.ToString(Context.GetScalar(query, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) }));
            if (tableName != "")
            {
                // One batch drops the physical column if it exists and then deletes the metadata
                // row, so the definition is removed even when the column was already gone.
                // Dropping the column discards every stored value for that property.
                query = string.Format(@"if exists(select 1 from sys.columns where object_id=object_id('{0}') and name='{1}') 
                                         alter table {0} drop column {1}  ;
                                         delete from CustomProperty where Id = '{1}' ;", tableName, Id);

                try
                {
                    Context.Execute(query);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            #endregion
        }

        /// <summary>
        /// 更新会员的年龄
        /// </summary>
        /// <param name="VipId">会员ID</param>
        /// <param name="Age">年龄</param>
        public void UpdateVipAge(string VipId, string Age)
        {
            // Writes the member's BabyAge column directly; the statement needs VipProInfo to have
            // a BabyAge column.
            string sql = @"update VipProInfo
                                                set BabyAge = @Age 
                                              where VipId = @VipId ";
            try
            {
                Context.Execute(sql, new SqlParameter[] {
                    new SqlParameter("@Age", Age ?? string.Empty),
                    new SqlParameter("@VipId", VipId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询供应商特色属性
        /// </summary>
        /// <param name="SupplierId">供应商ID</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetPurchaseProInfo(string SupplierId)
        {
            IDataReader dr = null;
            // Returns the supplier's whole value row from PurchaseProInfo.
            string sql = @"select *
                                              from PurchaseProInfo
                                             where SupplierId = @SupplierId    
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SupplierId", SupplierId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 插入供应商ID
        /// </summary>
        /// <param name="VipId">供应商id</param>
        public void InsertPurchaseProInfo(string VipId)
        {
            // The argument named VipId is bound as the SupplierId of the new row.
            string sql = @"insert PurchaseProInfo(SupplierId)
                                            values (@SupplierId)";
            try
            {
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@SupplierId", VipId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 供应商特色属性插入赋值
        /// </summary>
        /// <param name="VipId">供应商Id</param>
        /// <param name="UpdateStr">界面赋值(JSON)</param>
        public void UpdatePurchaseProInfo(string VipId, string UpdateStr)
        {
            // Values arrive as a JSON array of CustomProperty objects. They are then processed
            // like UpdateVipInfo against PurchaseProInfo keyed by SupplierId, without the text
            // length limit.
            List<CustomProperty> listInfo = JsonConvert.DeserializeObject<List<CustomProperty>>(UpdateStr);
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update PurchaseProInfo set ");
            foreach (CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }
                else if (item.DataType == "日期")
                {
                    // A 日期 (date) value that parses is rewritten in yyyy-MM-dd form. Empty or
                    // unparsable text is stored unchanged, and the initial DateTime.Now is only a
                    // placeholder for the out argument.
                    DateTime test = DateTime.Now;
                    if (!string.IsNullOrEmpty(item.Value) && DateTime.TryParse(item.Value, out test))
                    {
                        item.Value = test.ToString("yyyy-MM-dd");
                    }
                }
                string paramName = "@p" + parameters.Count;
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            // An empty array leaves no assignments and ends in the generic error below.
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where SupplierId = @SupplierId;");
            parameters.Add(new SqlParameter("@SupplierId", VipId ?? string.Empty));
            try
            {
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                throw new Exception("数字类型自定义属性输入错误");
            }
        }

        /// <summary>
        /// 查询客户特色属性
        /// </summary>
        /// <param name="CustomerId">客户ID</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetSalesProInfo(string CustomerId)
        {
            IDataReader dr = null;
            string sql = @"select *
                                              from SalesProInfo
                                             where CustomerId = @CustomerId    
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@CustomerId", CustomerId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 插入客户ID
        /// </summary>
        /// <param name="CustomerId">客户id</param>
        public void InsertSalesProInfo(string CustomerId)
        {
            // Creates the customer's empty value row that UpdateSalesProInfo and
            // UpdateSalesProInfo2 fill.
            string sql = @"insert SalesProInfo(CustomerId)
                                            values (@CustomerId)";
            try
            {
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@CustomerId", CustomerId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 客户特色属性插入赋值
        /// </summary>
        /// <param name="CustomerId">客户Id</param>
        /// <param name="UpdateStr">界面赋值(JSON)</param>
        public void UpdateSalesProInfo(string CustomerId, string UpdateStr)
        {
            // Handles SalesProInfo keyed by CustomerId the way UpdatePurchaseProInfo handles
            // suppliers, but with no date rewriting and no text length limit.
            List<CustomProperty> listInfo = JsonConvert.DeserializeObject<List<CustomProperty>>(UpdateStr);
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update SalesProInfo set ");
            foreach (CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }
                string paramName = "@p" + parameters.Count;
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where CustomerId = @CustomerId;");
            parameters.Add(new SqlParameter("@CustomerId", CustomerId ?? string.Empty));
            try
            {
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                throw new Exception("数字类型自定义属性输入错误");
            }
        }

        /// <summary>
        /// Builds the same statement as UpdateSalesProInfo, but takes a list that is already
        /// deserialized instead of JSON text.
        /// </summary>
        public void UpdateSalesProInfo2(string CustomerId, List<CustomProperty> listInfo)
        {
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update SalesProInfo set ");
            foreach (CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }
                string paramName = "@p" + parameters.Count;
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where CustomerId = @CustomerId;");
            parameters.Add(new SqlParameter("@CustomerId", CustomerId ?? string.Empty));
            try
            {
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                throw new Exception("数字类型自定义属性输入错误");
            }
        }

        /// <summary>
        /// 查询门店特色属性
        /// </summary>
        /// <param name="BranchId">门店ID</param>
        /// <returns>IDataReader</returns>
        public IDataReader GetBranchProInfo(string BranchId)
        {
            IDataReader dr = null;
            // Returns the branch's whole value row from BranchProInfo.
            string sql = @"select *
                                              from BranchProInfo
                                             where BranchId = @BranchId    
                             ";
            try
            {
                dr = Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 插入门店ID
        /// </summary>
        /// <param name="BranchId">门店id</param>
        public void InsertBranchProInfo(string BranchId)
        {
            string sql = @"insert BranchProInfo(BranchId)
                                            values (@BranchId)";
            try
            {
                // Creates the branch's value row; UpdateBranchProInfo only updates it.
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 门店特色属性插入赋值
        /// </summary>
        /// <param name="BranchId">门店Id</param>
        /// <param name="listInfo">界面赋值</param>
        public void UpdateBranchProInfo(string BranchId, List<CustomProperty> listInfo)
        {
            // Uses the same checks and statement as UpdateItemInfo, applied to BranchProInfo keyed
            // by BranchId.
            StringBuilder strUpdate = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            strUpdate.Append(" update BranchProInfo set ");
            foreach (CustomProperty item in listInfo)
            {
                //数字验证
                if (item.DataType == "数字")
                {
                    if (item.Value == "")
                    {
                        item.Value = "0";
                    }
                    else
                    {
                        decimal test;
                        if (!decimal.TryParse(item.Value, out test))
                        {
                            throw new Exception(string.Format("特色属性{0}只能输入数字", item.Name));
                        }
                    }
                }
                string paramName = "@p" + parameters.Count;
                strUpdate.Append(" [" + item.Id.Replace("]", "]]") + "]=" + paramName + ",");
                parameters.Add(new SqlParameter(paramName, item.Value ?? string.Empty));
            }
            strUpdate.Remove(strUpdate.Length - 1, 1);
            strUpdate.Append(" where BranchId = @BranchId;");
            parameters.Add(new SqlParameter("@BranchId", BranchId ?? string.Empty));
            try
            {
                Context.Execute(strUpdate.ToString(), parameters.ToArray());
            }
            catch
            {
                throw new Exception("数字类型自定义属性输入错误");
            }
        }
    }
}
