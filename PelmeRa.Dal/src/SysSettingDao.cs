/*
 * Reads and writes the SysSetting key/value table and runs related maintenance statements. Most
 * caller values are bound as NVarChar through NewParameter; the remaining queries are fixed text
 * or text supplied by the caller. SaveSetD and SavePosTrans count the Id first and then update or
 * insert the setting. SavePosTrans then replaces the TransPosLog row in POSTrancing. Other members
 * count rows in base-data tables, read single numeric settings, find the database's .mdf path and
 * rewrite report column formats from the decimal-place settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
	public class SysSettingDao:BaseDao
	{
        /// <summary>
        /// Binds a value as NVarChar, sending null as an empty string so the parameter always has a
        /// value.
        /// </summary>
        private static SqlParameter NewParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.NVarChar);
            parameter.Value = value ?? string.Empty;
            return parameter;
        }

        public IDataReader SelectNoneMatterCardBranchVip()
        {
            IDataReader dr = null;
            try
            {
                // The left joins keep every NoneMatterCardBranchVip row even when its VipCls or
                // Branch is missing; the name columns are null in that case. rtrim removes
                // trailing spaces from the returned ids.
                string sql = @"SELECT a.FlowId, 
                                    b.Name AS VipClsName,
                                    c.Name AS BranchName,
                                    rtrim(a.VipClsId) VipClsId,
                                    rtrim(a.BranchId) BranchId
                            FROM dbo.NoneMatterCardBranchVip AS a 
                                 LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                 LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                            ";
                dr = this.Context.GetRecordReader(sql);
            }
            catch (Exception e)
            { throw e; }
            return dr;
        }

        public IDataReader LoadByKeyD(string Id)
        {
            // A null or empty Id returns null instead of a reader, so callers must check the
            // result before reading it.
            if (Id != "" && !string.IsNullOrEmpty(Id))
            {
                string sql = "select * from SysSetting where Id=@Id";
                return Context.GetRecordReader(sql, new SqlParameter[] { NewParameter("@Id", Id) });
            }
            else return null;
        }

        /// <summary>
        /// 保存系统设置
        /// </summary>
        /// <param name="Id">系统参数Id</param>
        /// <param name="Name">系统参数名称</param>
        /// <param name="Value">系统参数数值</param>
        /// <param name="Description">系统参数描述</param>
        /// <param name="FuncId">系统参数对应功能id</param>
        public void SaveSetD(string Id, string Name, string Value, string Description = "", string FuncId = "")
        {
            if (Id != "" && !string.IsNullOrEmpty(Id))
            {
                string sql = "select count(*) from SysSetting where Id=@Id";
                // Upsert step: if the count is above zero, only Value and Name change. Description
                // and FuncId are written only when a new row is inserted.
                if (Convert.ToInt32(Context.GetScalar(sql, new SqlParameter[] { NewParameter("@Id", Id) }))>0) //判断是否已有此Id
                    sql = " update SysSetting set Value = @Value,Name = @Name where Id=@Id";
                else
                {
                    // A new System_Auto_CombineSplit row gets ModifiableFlag '0', and every other
                    // new Id gets '1'.
                    string ModifiableFlag = Id == "System_Auto_CombineSplit" ? "0" : "1";
                    sql = " insert into SysSetting(Id,Name,Value,ModifiableFlag,Description,FuncId) values(@Id,@Name,@Value,'"
                                                              + ModifiableFlag + "',@Description,@FuncId)";
                }
                // All five parameters are passed to either statement; the update refers only to
                // @Id, @Name and @Value.
                Context.Execute(sql, new SqlParameter[] {
                    NewParameter("@Id", Id),
                    NewParameter("@Name", Name),
                    NewParameter("@Value", Value),
                    NewParameter("@Description", Description),
                    NewParameter("@FuncId", FuncId) });
            }
        }

        
        /// <summary>
        /// 保存系统配效
        /// </summary>
        /// <param name="Id">系统参数Id</param>
        /// <param name="Name">系统参数名称</param>
        /// <param name="Value">系统参数数值</param>
        /// <param name="Description">系统参数描述</param>
        public void SavePosTrans(string Id, string Name, string Value, string Description = "")
        {
            if (Id != "" && !string.IsNullOrEmpty(Id))
            {
                string sql = "select count(*) from SysSetting where Id=@Id";
                // Same upsert as SaveSetD, but without FuncId, so new rows leave that column
                // unset.
                if (Convert.ToInt32(Context.GetScalar(sql, new SqlParameter[] { NewParameter("@Id", Id) })) > 0) //判断是否已有此Id
                    sql = " update SysSetting set Value = @Value,Name = @Name where Id=@Id";
                else
                {
                    string ModifiableFlag = Id == "System_Auto_CombineSplit" ? "0" : "1";
                    sql = " insert into SysSetting(Id,Name,Value,ModifiableFlag,Description) values(@Id,@Name,@Value,'"
                                                              + ModifiableFlag + "',@Description)";
                }
                Context.Execute(sql, new SqlParameter[] {
                    NewParameter("@Id", Id),
                    NewParameter("@Name", Name),
                    NewParameter("@Value", Value),
                    NewParameter("@Description", Description) });
                //再加入信息交换跟踪
                string deletesql = "delete from POSTrancing where TranType='TransPosLog'";
                // Deleting before inserting leaves one TransPosLog row, stamped with this save's
                // time, when nothing else writes that type in between.
                this.Context.Execute(deletesql);
                // DateTime.Now is written into the text in the current culture's format, so the
                // server has to parse that format.
                string sqlString = string.Format(@"insert into POSTrancing(TranType,OperDate) values ('TransPosLog','{0}')", DateTime.Now);
                this.Context.Execute(sqlString);
            }
        }



        public void SaveCashApp(string str)
        {
            // Deletes every setting whose Id starts with cashapp and then runs str in the same
            // batch. str is appended directly, so it must begin with a space or a separator.
            string sql = "delete from SysSetting where Id like 'cashapp%'";
            sql += str;
            Context.Execute(sql);
        }

        /// <summary>
        /// 观察中部分基础设置问题
        /// </summary>
        /// <returns></returns>
        public object IsnotBranchRegion()
        {
            // These counters return the raw scalar from GetScalar; the region queries skip Id
            // '00', while the other tables count all rows.
            string sql = "select COUNT(*) from  BranchRegion where Id<>'00'";
            return Context.GetScalar(sql);
        }
        public object IsnotItem()
        {
            string sql = "select COUNT(*) from  Item ";
            return Context.GetScalar(sql);
        }
        public object IsnotItemCls()
        {
            string sql = "select COUNT(*) from  ItemCls ";
            return Context.GetScalar(sql);
        }
        public object IsnoSupplierRegion()
        {
            string sql = "select COUNT(*) from  SupplierRegion where Id<>'00'";
            return Context.GetScalar(sql);
        }
        public object InSupplier()
        {
            string sql = "select  COUNT(*) from Supplier";
            return Context.GetScalar(sql);
        }
        public object InCustomerRegion()
        {
            string sql = "select  COUNT(*) from CustomerRegion  where Id<>'00'";
            return Context.GetScalar(sql);
        }
        public object InCustomer()
        {
            string sql = "select  COUNT(*) from Customer";
            return Context.GetScalar(sql);
        }
        public object InVipRegion()
        {
            string sql = "select  COUNT(*) from VipRegion  where Id<>'00'";
            return Context.GetScalar(sql);
        }
        public object InVip()
        {
            string sql = "select  COUNT(*) from Vip";
            return Context.GetScalar(sql);
        }

        public string selectVolume()
        {
            // Returns the Id of the first row whose Value equals this literal, converted by
            // BaseUtil.VarToStr.
            string sql = "select Id from SysSetting where Value='体积'";
            return BaseUtil.VarToStr(Context.GetScalar(sql));
        }
        public string selectWeight()
        {
            string sql = "select Id from SysSetting where Value='重量'";
            return BaseUtil.VarToStr(Context.GetScalar(sql));
        }

        public string updateByModifiableFlag(string Id, string ModifiableFlag)
        {
            string sql = "update SysSetting set ModifiableFlag=@ModifiableFlag where Id=@Id ";
            // Returns the count from Context.Execute as text.
            return BaseUtil.VarToStr(Context.Execute(sql, new SqlParameter[] { NewParameter("@ModifiableFlag", ModifiableFlag), NewParameter("@Id", Id) }));
        }
        public string update(string Id, string value)
        {
            string sql = "update SysSetting set Value=@Value where Id=@Id ";
            return BaseUtil.VarToStr(Context.Execute(sql, new SqlParameter[] { NewParameter("@Value", value), NewParameter("@Id", Id) }));
        }

        public int GetFontSize()
        {
            string sql = "select Value from SysSetting where Id='ContentFontSize'";
            // The setting is stored as text; BaseUtil.VarToInt converts it.
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }

        public bool GetValue()
        {
            string sql = "select Value from SysSetting where Id='Sales_SalesTicket_PrintTemplate'";
            // True only when BaseUtil.VarToBool reads the stored Value as true.
            if (BaseUtil.VarToBool(Context.GetScalar(sql)))
            {
                return true;
            }
            return false;
        }
        public bool GetBackUpDB(string sql)
        {
            // Sets a 600 timeout before running the caller's statement; the result is true when
            // Execute reports a non-zero count.
            Context.SetTimeout(600);
            if(Context.Execute(sql)!=0)
                return true;
            return false;
        }
         /// <summary>
        /// region层级长度		
        /// </summary>
        /// <returns></returns>
        public int getRegion_LevelLength()
        {
            // This getter and the two that follow each read one SysSetting Value by fixed Id and
            // convert it with BaseUtil.VarToInt.
            string sql = " select Value from SysSetting where Id = 'Purchase_SupplierRegion_LevelLength' ";
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }

         /// <summary>
        /// region层级 	
        /// </summary>
        /// <returns></returns>
        public int getRegion_Levels()
        {
            string sql = " select Value from SysSetting where Id = 'Purchase_SupplierRegion_Levels' ";
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }

        /// <summary>
        /// 自动编码长度		
        /// </summary>
        /// <returns></returns>
        public int getAutoId_Length()
        {
            string sql = " select Value from SysSetting where Id = 'Purchase_Supplier_AutoId_Length' ";
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }

        /// <summary>
        /// 执行赠品配送
        /// </summary>
        public void ExecPromotionSendGiftJob()
        {
            Context.Execute("EXEC Promotion_Pr_SendGift_Job");
        }

        /// <summary>
        /// 获取数据库路径
        /// </summary>
        /// <returns></returns>
        public string GetDataBasePath()
        {
            // sp_helpfile lists the current database's files. The loop returns the first filename
            // whose text after the last dot is mdf, ignoring case, and an empty string when there
            // is none.
            string sqlstring = "exec sp_helpfile ";
            DataTable dt = DbUtil.ConvertTable(Context.GetRecordReader(sqlstring));
            string path = "";
            foreach (DataRow dr in dt.Rows)
            {
                // Example: a filename ending in 'Shop.MDF' splits on '.' into parts whose last
                // part lowercases to 'mdf' and matches.
                string[] str = dr["filename"].ToString().Split('.');
                if (str[str.Length - 1].ToString().ToLower() == "mdf")
                {
                    path = dr["filename"].ToString();
                    break;
                }
            }
            return path;
        }

		
		/// <summary>
		/// 删除自定义计算列
		/// </summary>
        public void DeleteRptColumnSetting()
        {
            // Deletes report columns that are not calculated and whose primaryKey is null or
            // empty.
            string sql=" delete from SysReportSetup WHERE isCalc =0 and (primaryKey IS NULL or primaryKey ='')";
			Context.Execute(sql);
        }

        /// <summary>
        /// 获取系统设置
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public DataTable GetSysSettingByKeys(string keys)
        {
            // keys goes to the procedure as a single NVarChar value.
            string sql = "exec Sys_Sheet_Get_Settings @keys";
            return DbUtil.ConvertTable(this.Context.GetRecordReader(sql, new SqlParameter[] { NewParameter("@keys", keys) }));
        }

		/// <summary>
		/// 加载单据模版配置
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
        public DataTable LoadByKeyS(string keys)
		{
            // keys is compared with Id as one exact value.
            string sql = "select * from  SysSetting where id=@keys";
            return DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { NewParameter("@keys", keys) }));
		}

        /// <summary>
        /// 根据系统金额，单价，数量的类型更新相应报表里的格式
        /// </summary>
        /// <param name="FormatString"></param>
        public void UpdateReportFormatString(string FormatString)
        {
            // Each recognized FormatString runs its own batch, and any other value runs nothing.
            // The three checks are independent ifs, and at most one can match.
            if (FormatString == "Amt")
            {
                // Builds an 'f' format from the amount decimal setting: a missing or empty value
                // gives 'f2', and a stored '3' gives 'f3'. The first update covers decimal columns
                // whose description contains the matching character, skipping descriptions with
                // the excluded ending. Both updates skip calculated columns, keyed columns and
                // columns already set to 'P2'. The second update covers one column named exactly.
                string sql = @"declare @AmtFormatString varchar(20)
                set  @AmtFormatString= (select Value from SysSetting where id = 'System_Amount_DecimalAdjuste')
                if(@AmtFormatString is null or isnull(@AmtFormatString,'')='')
                begin
                   set @AmtFormatString='f2'
                end
                else
                begin
                   set @AmtFormatString='f'+@AmtFormatString
                end
                update SysReportSetup set FormatString=@AmtFormatString where  1=1 
                          and  ColumnDesc like '%额%' and ColumnDesc not like '%率' and DbType='decimal'  and isCalc =0 and (primaryKey IS NULL or primaryKey ='') and isnull(FormatString,'')!='P2'          
                update SysReportSetup set FormatString=@AmtFormatString where  1=1 and ColumnDesc='折让分摊' and DbType='decimal'  and isCalc =0 and (primaryKey IS NULL or primaryKey ='') and isnull(FormatString,'')!='P2'    
                ";
                this.Context.Execute(sql);
            }

            if (FormatString == "Price")
            {
                // Same scheme for price columns; a missing or empty setting gives 'f4'.
                string sql = @"declare @PriceFormatString varchar(20)
                set @PriceFormatString=(select Value from SysSetting where id = 'System_Price_DecimalAdjuste')
                if(@PriceFormatString is null or isnull(@PriceFormatString,'')='')
                begin
                   set @PriceFormatString='f4'
                end
                else
                begin
                   set @PriceFormatString='f'+@PriceFormatString
                end
                update SysReportSetup set FormatString=@PriceFormatString where  1=1 
                          and  ColumnDesc like '%价%' and DbType='decimal'  and isCalc =0 and (primaryKey IS NULL or primaryKey ='') and isnull(FormatString,'')!='P2'
                ";
                this.Context.Execute(sql);
            }

            if (FormatString == "Qty")
            {
                // Same scheme for quantity columns; a missing or empty setting gives 'f3'.
                string sql = @"declare @QtyFormatString varchar(20)
                set @QtyFormatString=(select Value from SysSetting where id = 'system_Quantity_DecimalAdjuste')
                if(@QtyFormatString is null or isnull(@QtyFormatString,'')='')
                begin
                   set @QtyFormatString='f3'
                end
                else
                begin
                   set @QtyFormatString='f'+@QtyFormatString
                end
                update SysReportSetup set FormatString=@QtyFormatString where  1=1 and  ColumnDesc like '%量%' 
                              and DbType='decimal'  and isCalc =0 and (primaryKey IS NULL or primaryKey ='') and isnull(FormatString,'')!='P2'
                ";
                this.Context.Execute(sql);
            }
        }
	}
}
