/*
 * Manages the SysSetting key/value table and the ItemOrClsDisplay quick-bar table, and resets
 * download state in ts_t_transtype_info. Settings are read by Id, upserted after a row count, or
 * replaced in bulk from a downloaded DataTable. Settings flagged IsCanUpLoad='1' can be fetched
 * for upload. The batched writes and the resets take a transaction from GetTransaction_Base and
 * finish with CommitTransaction_Base, or with RollbackTransaction_Base when an exception occurs.
 * Quick-bar entries are kept per display type and origin type: origin '0' holds category ids, and
 * origin '1' holds item ids with barcodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Quanerel.Core;
using JalnoVo;
using VelleVel;

namespace MiraRen
{
    public class SysSettingDao : SQLiteHelper
    {
        /// <summary>
        /// Every query in this class goes through the _Base helpers, which rely on the
        /// CreateConnectionString_Base call made here.
        /// </summary>
        public SysSettingDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// 根据ID获取对应的SysSetting
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SysSetting Load(string id)
        {
            // When no row has this Id, the loop never runs and an empty SysSetting comes back. A
            // null check therefore cannot tell a missing Id apart from a row with empty columns.
            // If several rows matched, the fields from the last row read would remain.
            SysSetting sysSetting = new SysSetting();
            string sql = "select * from SysSetting where Id=@Id";
            using (IDataReader reader = ExecuteReader_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@Id", id) }))
            {
                while (reader.Read())
                {
                    sysSetting.Id = GetString(reader["Id"]);
                    sysSetting.Name = GetString(reader["Name"]);
                    sysSetting.Value = GetString(reader["Value"]);
                    sysSetting.Description = GetString(reader["Description"]);
                    sysSetting.ModifiableFlag = GetString(reader["ModifiableFlag"]);
                }
            }
            return sysSetting;
        }

        /// <summary>
        /// 将SysSetting添加入数据库
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool AddSysSetting(SysSetting obj)
        {
            string sql = @"INSERT INTO SysSetting(Id
                                                    ,Name
                                                    ,Value
                                                    ,ModifiableFlag
                                                    ,Description)
                                             VALUES (@Id,@Name,@Value,@ModifiableFlag,@Description)";
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@Id", obj.Id));
            paras.Add(new SQLiteParameter("@Name", obj.Name));
            paras.Add(new SQLiteParameter("@Value", obj.Value));
            paras.Add(new SQLiteParameter("@ModifiableFlag", obj.ModifiableFlag));
            paras.Add(new SQLiteParameter("@Description", obj.Description));
            // Success is reported as an affected-row count above zero. Errors raised by the insert
            // are not caught here and reach the caller.
            return ExecuteNonQuery_Base(sql, paras.ToArray()) > 0;
        }


        /// <summary>
        /// 根据SysSetting的ID来更新SysSetting对应的值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public void UpdateSysSetting(string Id, string value, string Name, string ModifiableFlag, string Description, bool isCanUpload = false)
        {
            // Works as a two-step upsert: count the rows with this Id, then either update Value or
            // insert a full row. Name, ModifiableFlag and Description are used only when the row
            // is new; an existing row keeps its stored values for those columns.
            string strSql = @"select count(1) from SysSetting where Id=@Id";
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@Id", Id));
            // @Id and @Value are added before the branch because both the update and the insert
            // bind them.
            paras.Add(new SQLiteParameter("@Value", value));
            // The count is compared as text. Only "0" leads to an insert; any other count,
            // duplicates included, takes the update path.
            if (ExecuteScalar_Base(strSql, new SQLiteParameter[] { new SQLiteParameter("@Id", Id) }).ToString() != "0")
            {
                // With isCanUpload true, the row is also marked IsCanUpLoad='1', which puts it
                // into the result of GetUpLoadSysSetting. With false, the update leaves any
                // existing flag as it was.
                if (!isCanUpload)
                    strSql = @"update SysSetting set Value=@Value where Id=@Id ";
                else
                    strSql = string.Format(@"update SysSetting set Value=@Value,IsCanUpLoad='{0}' where Id=@Id ", "1");
            }
            else
            {
                // These three parameters are added only on the insert path, because the update
                // statements do not mention them.
                paras.Add(new SQLiteParameter("@Name", Name));
                paras.Add(new SQLiteParameter("@ModifiableFlag", ModifiableFlag));
                paras.Add(new SQLiteParameter("@Description", Description));
                // Without isCanUpload, IsCanUpLoad is left out of the insert's column list. With
                // it, the literal '1' is written in the same statement.
                if (!isCanUpload)
                {
                    strSql = @"INSERT INTO SysSetting(Id
                                                               ,Name
                                                               ,Value
                                                               ,ModifiableFlag
                                                               ,Description )
                                                            VALUES (@Id,@Name,@Value,@ModifiableFlag,@Description)";
                }
                else
                {
                    strSql = string.Format(
                                            @"INSERT INTO SysSetting(Id
                                                               ,Name
                                                               ,Value
                                                               ,ModifiableFlag
                                                               ,Description
                                                               ,IsCanUpLoad)
                                                            VALUES (@Id,@Name,@Value,@ModifiableFlag,@Description,'{0}')",
                                             "1");
                }
            }
            // The update and the insert run without a transaction, so the count and the write are
            // two separate calls.
            ExecuteNonQuery_Base(strSql, paras.ToArray());
        }

        /// <summary>
        /// 设置最后下载零售数据时间
        /// </summary>
        /// <param name="date"></param>
        public void SetLastRetailDataTime(string date)
        {
            // Only updates an existing Pos_LastRetail_DataTime row. If that row is absent nothing
            // is written, whereas UpdateSysSetting would insert it.
            string sql = @"update SysSetting set Value=@Value  where id='Pos_LastRetail_DataTime'";
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@Value", date));
            ExecuteNonQuery_Base(sql, paras.ToArray());
        }

        /// <summary>
        /// 获取小票自提方式
        /// </summary>
        /// <returns></returns>
        public DataTable LoadPickUpType()
        {
            // The CASE maps each of the four pick-up Ids to a code from 0 to 3. That code is
            // returned as PickUpType and used for the sort. Only settings whose Value is '1' or
            // '2' are returned. For example, Retail_PickUpType_Send with Value '2' appears with
            // PickUpType '2', while the same Id with Value '0' is left out.
            string sql = string.Format(@"select Id,(case Id when 'Retail_PickUpType_Now' then '0'
                                                   when 'Retail_PickUpType_SelfTake' then '1'
                                                   when 'Retail_PickUpType_Send' then '2'
                                                   when 'Retail_PickUpType_OurSelfSend' then '3' end) as PickUpType,
                                                   Name,
                                                   Value from SysSetting 
                                                   where Id in('Retail_PickUpType_Now','Retail_PickUpType_SelfTake','Retail_PickUpType_Send','Retail_PickUpType_OurSelfSend') and Value in('1','2') order by PickUpType");
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// 设置传输状态
        /// </summary>

        public void SetTransFlag()
        {
            // Empties the two branch item tables and sets maxFlowId to -1 for the listed entity
            // types, all in one transaction. If an exception occurs, the steps are rolled back and
            // the method returns normally, with nothing returned to show the outcome.
            try
            {
                // The same transaction object is passed to each of the three statements, so
                // CommitTransaction_Base makes them take effect together.
                SQLiteTransaction tans = GetTransaction_Base();
                string sql1 = "delete from ItemBranch";
                string sql2 = "delete from ItemBarcodeUnitBranch";
                // Only the listed funname rows are changed here. ResetSqlDataInfo and
                // ResetSqlDataInfoPart instead set maxFlowId on every row.
                string sql3 = "update ts_t_transtype_info set maxFlowId=-1 where funname in ('ItemBranchEntity','ItemBarcodeUnitBranchEntity','AssistantEntity','OperatorEntity','PromotionEntity','RechargeSchemeManageEntity','EnquiryTemplateEntity') ";
                ExecuteNonQuery_Base(sql1, tans, null);
                ExecuteNonQuery_Base(sql2, tans, null);
                ExecuteNonQuery_Base(sql3, tans, null);
                CommitTransaction_Base();
            }
            catch (Exception)
            {
                RollbackTransaction_Base();
            }
        }

        /// <summary>
        /// 获取系统设置对应的Id,Value
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysSettingDt()
        {
            // The empty DataTable created here is replaced by the query result, which holds one
            // Id/value row per stored setting.
            DataTable table = new DataTable();
            string sql = " SELECT Id,value FROM SysSetting ";
            table = ExecuteDataTable_Base(sql);
            return table;
        }

        /// <summary>
        /// 点击系统设置,重置数据库
        /// </summary>
        public bool ResetSqlDataInfo()
        {
            bool flag = true;
            try
            {
                // maxFlowId -1 on every sync type forces a full download. This step runs together
                // with clearing the branch, storage and POS ids and deleting the local MAC and Evtatix
                // settings, all in one transaction. Any failure undoes every step and returns
                // false.
                string sql = " update ts_t_transtype_info set maxFlowId = -1; ";

                // The branch, storage and POS ids are blanked rather than deleted, so those rows
                // still exist for later updates by Id. The _LocalityMac row is removed outright.
                string sql1 = " update syssetting set value ='' where Id='Retail_POSBanchId'; ";

                string sql2 = " update syssetting set value ='' where Id='Retail_POSStorageId';";

                string sql3 = " update syssetting set value ='' where Id='Retail_PosId' ;";

                string sql4 = " delete from syssetting where Id='_LocalityMac' ;";

                //本地支付

                string sql5 = " update syssetting set value ='0' where Id='LocalPayment' ;";

                // Retail_IsSendYsBranchInfo is blanked like the ids above, whereas LocalPayment
                // just before it is set to '0' rather than emptied.
                string sql6 = " update syssetting set value ='' where Id='Retail_IsSendYsBranchInfo'; ";

                //新点点设置
                string sql7 = @"delete from syssetting where id in ('EvtatixCustID','EvtatixCustKey','EvtatixKey','EvtatixBranchId',
                                 'EvtatixProxyIP','EvtatixProxyPort','EvtatixDefaultType','EvtatixShowUnCheap','EvtatixTakeOut','EvtatixSetBranchId') ";

                // The transaction is opened only after all statement texts are built. The eight
                // statements then run in the order listed and are committed together.
                SQLiteTransaction ts = GetTransaction_Base();

                ExecuteNonQuery_Base(sql, ts, null);

                ExecuteNonQuery_Base(sql1, ts, null);

                ExecuteNonQuery_Base(sql2, ts, null);

                ExecuteNonQuery_Base(sql3, ts, null);

                ExecuteNonQuery_Base(sql4, ts, null);

                ExecuteNonQuery_Base(sql5, ts, null);

                ExecuteNonQuery_Base(sql6, ts, null);

                ExecuteNonQuery_Base(sql7, ts, null);

                CommitTransaction_Base();
            }
            catch (Exception)
            {
                RollbackTransaction_Base();
                // After a rollback the method returns false, unlike SetTransFlag, which gives its
                // caller no result.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 点击系统设置,重置部分数据库
        /// </summary>
        public bool ResetSqlDataInfoPart()
        {
            bool succeeded = true;
            try
            {
                // Touches only maxFlowId on every ts_t_transtype_info row and leaves all settings
                // as they are. This is the first step of ResetSqlDataInfo on its own.
                string sql = " update ts_t_transtype_info set maxFlowId = -1; ";

                SQLiteTransaction ts = GetTransaction_Base();

                ExecuteNonQuery_Base(sql, ts, null);

                CommitTransaction_Base();
            }
            catch (Exception)
            {
                RollbackTransaction_Base();
                succeeded = false;
            }
            return succeeded;
        }

        /// <summary>
        /// 根据id获取SysSetting的值
        /// </summary>
        /// <returns></returns>
        public string GetSysSettingById(string Id)
        {
            string value = "";
            string sql = "";

            sql = @" select value from SysSetting 
                                             where Id =@Id ";
            DataTable dt = ExecuteDataTable_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@Id", Id) });

            // An unknown Id gives an empty string, and so does a stored empty or null value, so
            // the two cases look the same to the caller. If several rows matched, the first row
            // returned is used.
            if (dt != null && dt.Rows.Count > 0)
            {
                value = dt.Rows[0]["value"].ToString();
            }
            return value;
        }
        /// <summary>
        /// 获取软件授权相关参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysSoftWareAuth()
        {
            // Returns one full row for each listed Id that exists. Ids not present in SysSetting
            // are simply absent from the table, which can therefore have fewer than five rows.
            string sql = " select * from SysSetting where Id in ('CustStatus','ExpireDate','SoftCustId','SoftCustName','ReSellerId')";
            DataTable dt = ExecuteDataTable_Base(sql);
            return dt;
        }
        /// <summary>
        /// 根据类型获取商品和分类的数据
        /// </summary>
        /// <param name="disPlayType">显示区类型</param>
        /// <param name="regionType">区域类型</param>
        /// <returns></returns>
        public DataTable GetItemOrClsDisplay(string disPlayType, string regionType)
        {
            string sql = string.Empty;
            // A regionType of "0" reads category entries and takes each name from itemcls. Any
            // other value, such as "2", reads the orginType '1' item entries. Those take the
            // barcode-specific name from ItemBarcodeUnit and fall back to Item.name through
            // ifnull. The left joins keep entries whose item or category is missing, with a null
            // name. The constant 0 and '0' columns hand the caller pre-filled selection and flow
            // columns.
            if ("0".Equals(regionType))
            {
                sql = @"  select 0 AS IsSelectCls,a.ID AS ClsId,'0' as FlowClsId,b.name as ClsName from ItemOrClsDisplay a   
                        left join itemcls b on a.id=b.id where disPalyType=@disPalyType and orginType='0' order by a.ID";
            }
            else
            {
                sql = @"  select 0 AS IsSelectItem,a.ID AS ItemId,'0' as FlowItemId,a.Barcode,ifnull(c.BarcodeName,b.name) as ItemName from ItemOrClsDisplay a   
                        left join Item b on a.id=b.id and a.Barcode =b.Barcode left join ItemBarcodeUnit c on a.id=c.ItemId and a.Barcode =c.Barcode where disPalyType=@disPalyType and orginType='1' order by a.ID";
            }
            return ExecuteDataTable_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@disPalyType", disPlayType) });
        }
        /// <summary>
        /// 插入快捷栏
        /// </summary>
        /// <param name="disPlayType"></param>
        /// <param name="regionType"></param>
        /// <param name="listDisPlay"></param>
        /// <returns></returns>
        public bool InsertItemOrClsDisplay(string disPlayType, string regionType, List<ItemDisplay> listDisplay)
        {
            // The transaction is opened before the try, so an exception raised by
            // GetTransaction_Base itself reaches the caller without a rollback call.
            SQLiteTransaction ts = GetTransaction_Base();
            try
            {
                // A null list commits an empty transaction and still returns true. Existing
                // entries are never removed first, so calling this twice with the same list stores
                // the entries twice.
                if (listDisplay != null)
                {
                    string sql = string.Empty;
                    List<SQLiteParameter> paras = new List<SQLiteParameter>();
                    for (int i = 0; i < listDisplay.Count; i++)
                    {
                        // All rows are joined into one SQL text of numbered inserts, executed in a
                        // single call. Each row's parameters carry its index as a suffix; for
                        // example, row 2 binds @disPalyType2, @orginType2, @ID2 and @Barcode2, so
                        // no two rows share a name.
                        sql += string.Format(@"insert into ItemOrClsDisplay(disPalyType,orginType,ID,Barcode)
                                                          values(@disPalyType{0},@orginType{0},@ID{0}
                                                                ,@Barcode{0});", i);
                        paras.Add(new SQLiteParameter(string.Format("@disPalyType{0}", i), disPlayType));
                        paras.Add(new SQLiteParameter(string.Format("@orginType{0}", i), regionType));
                        paras.Add(new SQLiteParameter(string.Format("@ID{0}", i), listDisplay[i].Id));
                        paras.Add(new SQLiteParameter(string.Format("@Barcode{0}", i), listDisplay[i].Barcode));
                    }
                    int re = ExecuteNonQuery_Base(sql, ts, paras.ToArray());
                }
                CommitTransaction_Base();
            }
            catch (Exception err)
            {
                RollbackTransaction_Base();
                // The rollback runs before the exception is rethrown, so the caller sees the error
                // and no row from the batch is kept.
                throw err;
            }
            // This method only ever returns true; any failure surfaces as an exception instead.
            return true;
        }

        /// <summary>
        /// 获取所有的分类和商品缓存表的数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetItemOrClsDisplayALL()
        {
            // SQLite column names are not case-sensitive, so DispalyType and OrginType read the
            // same columns that the inserts write as disPalyType and orginType.
            // InsertItemOrClsDisplayALL reads these exact column names back.
            string sql = string.Format(@"  select DispalyType,OrginType,Id,Barcode from ItemOrClsDisplay ");
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// 缓存表的所有数据
        /// </summary>
        /// <param name="dtDisplay"></param>
        /// <returns></returns>
        public bool InsertItemOrClsDisplayALL(DataTable dtDisplay)
        {
            // Replaces the whole table: the batch starts by deleting every row and then adds one
            // insert per DataTable row. Everything runs in one call inside the transaction, so a
            // failure leaves the previous contents in place. A null DataTable skips the delete as
            // well, and the table stays unchanged.
            SQLiteTransaction ts = GetTransaction_Base();
            try
            {
                if (dtDisplay != null)
                {
                    string sql = string.Empty;
                    sql += string.Format(@" delete from ItemOrClsDisplay; ");
                    List<SQLiteParameter> paras = new List<SQLiteParameter>();
                    for (int i = 0; i < dtDisplay.Rows.Count; i++)
                    {
                        sql += string.Format(@"insert into ItemOrClsDisplay(disPalyType,orginType,ID,Barcode)
                                                          values(@disPalyType{0},@orginType{0},@ID{0}
                                                                ,@Barcode{0});", i);
                        paras.Add(new SQLiteParameter(string.Format("@disPalyType{0}", i), BaseUtil.VarToStr(dtDisplay.Rows[i]["DispalyType"])));
                        paras.Add(new SQLiteParameter(string.Format("@orginType{0}", i), BaseUtil.VarToStr(dtDisplay.Rows[i]["OrginType"])));
                        paras.Add(new SQLiteParameter(string.Format("@ID{0}", i), BaseUtil.VarToStr(dtDisplay.Rows[i]["Id"])));
                        paras.Add(new SQLiteParameter(string.Format("@Barcode{0}", i), BaseUtil.VarToStr(dtDisplay.Rows[i]["Barcode"])));
                    }
                    int re = ExecuteNonQuery_Base(sql, ts, paras.ToArray());
                }
                CommitTransaction_Base();
            }
            catch (Exception err)
            {
                RollbackTransaction_Base();
                throw err;
            }
            return true;
        }
        /// <summary>
        /// 删除快捷栏
        /// </summary>
        /// <param name="disPlayType"></param>
        /// <param name="regionType"></param>
        /// <param name="listDelete"></param>
        /// <returns></returns>
        public bool DeleteItemOrClsDisplay(string disPlayType, string regionType, List<string> listDelete, bool isDeleteAll = false)
        {
            try
            {
                List<SQLiteParameter> paras = new List<SQLiteParameter>();
                paras.Add(new SQLiteParameter("@disPalyType", disPlayType));
                paras.Add(new SQLiteParameter("@orginType", regionType));
                // With isDeleteAll, every entry for this display and origin type is removed and
                // listDelete is not read.
                if (isDeleteAll)
                {
                    string sql = @"delete from ItemOrClsDisplay where disPalyType=@disPalyType and orginType=@orginType";
                    int re = ExecuteNonQuery_Base(sql, paras.ToArray());
                }
                else
                {
                    // Each id gets its own numbered placeholder inside the IN list. For example,
                    // ids A and B produce id in (@Id0,@Id1), with @Id0 bound to A and @Id1 bound
                    // to B.
                    List<string> idNames = new List<string>();
                    for (int i = 0; i < listDelete.Count; i++)
                    {
                        idNames.Add(string.Format("@Id{0}", i));
                        paras.Add(new SQLiteParameter(string.Format("@Id{0}", i), listDelete[i]));
                    }
                    string sqlstr = string.Join(",", idNames);
                    string sql = string.Format(@"delete from ItemOrClsDisplay where disPalyType=@disPalyType and orginType=@orginType and id in ({0})", sqlstr);
                    int re = ExecuteNonQuery_Base(sql, paras.ToArray());
                }
                return true;
            }
            catch (Exception err)
            {
                // The catch only rethrows, so a failed delete surfaces as an exception. Because
                // the statement runs outside a transaction, there is nothing to roll back.
                throw err;
            }
        }
        /// <summary>
        /// 清楚当前类型的数据
        /// </summary>
        /// <param name="disPlayType"></param>
        /// <param name="regionType"></param>
        /// <returns></returns>
        public bool ClearItemOrClsDisplay(string disPlayType, string regionType)
        {
            try
            {
                // Has the same effect as DeleteItemOrClsDisplay with isDeleteAll set.
                string sql = @"delete from ItemOrClsDisplay where disPalyType=@disPalyType and orginType=@orginType";
                int re = ExecuteNonQuery_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@disPalyType", disPlayType), new SQLiteParameter("@orginType", regionType) });
                return true;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 清空整张表
        /// </summary>
        /// <returns></returns>
        public bool ClearAllItemOrClsDisplay()
        {
            try
            {
                string sql = string.Format(@"delete from ItemOrClsDisplay ");
                // Empties the whole table in one statement without a transaction, unlike the
                // delete at the start of InsertItemOrClsDisplayALL.
                int re = ExecuteNonQuery_Base(sql);
                return true;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取可以上传到会员中心的系统参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetUpLoadSysSetting()
        {
            string sql = string.Empty;
            // Within this class, IsCanUpLoad='1' is written by UpdateSysSetting when isCanUpload
            // is true and by DownLoadSyssetting for every row it stores.
            sql = string.Format(@" select * from SysSetting where IsCanUpLoad='1'");
            DataTable dt = ExecuteDataTable_Base(sql);

            return dt;
        }

        /// <summary>
        /// 保存下传的系统参数
        /// </summary>
        /// <param name="downLoadInfo"></param>
        public bool DownLoadSyssetting(DataTable downLoadInfo)
        {
            SQLiteTransaction ts = GetTransaction_Base();
            try
            {
                // A null or empty table commits without changes and returns true.
                if (downLoadInfo != null && downLoadInfo.Rows.Count > 0)
                {
                    string sql1 = string.Empty;
                    List<SQLiteParameter> paras = new List<SQLiteParameter>();
                    int i = 0;
                    foreach (DataRow dr in downLoadInfo.Rows)
                    {
                        // Each downloaded row becomes a delete-then-insert pair keyed by the
                        // trimmed Id. The setting is replaced as a whole and marked
                        // IsCanUpLoad='1', while settings absent from the download stay untouched.
                        // The delete compares Trim(Id) with the trimmed incoming Id, so a stored '
                        // X ' is replaced by the downloaded 'X'.
                        sql1 += string.Format(@" delete from SysSetting where Trim(Id)=@Id{0}; ", i);
                        sql1 += string.Format(@" insert into SysSetting(Id,Name,Value,ModifiableFlag,Description,IsCanUpLoad) 
                                                   values(@Id{0},@Name{0},@Value{0},@ModifiableFlag{0},@Description{0},'1' );", i);
                        paras.Add(new SQLiteParameter(string.Format("@Id{0}", i), BaseUtil.VarToStr(dr["Id"], "").Trim()));
                        paras.Add(new SQLiteParameter(string.Format("@Name{0}", i), BaseUtil.VarToStr(dr["Name"], "").Trim()));
                        paras.Add(new SQLiteParameter(string.Format("@Value{0}", i), BaseUtil.VarToStr(dr["Value"], "").Trim()));
                        paras.Add(new SQLiteParameter(string.Format("@ModifiableFlag{0}", i), BaseUtil.VarToStr(dr["ModifiableFlag"], "").Trim()));
                        paras.Add(new SQLiteParameter(string.Format("@Description{0}", i), BaseUtil.VarToStr(dr["Description"], "").Trim()));
                        i++;
                    }
                    // All pairs run as one SQL text inside the transaction. If any statement
                    // fails, the rollback below undoes every pair, and the exception is rethrown.
                    ExecuteNonQuery_Base(sql1, ts, paras.ToArray());
                }
                CommitTransaction_Base();
            }
            catch (Exception ex)
            {
                RollbackTransaction_Base();
                throw ex;
            }
            return true;
        }

    }
}
