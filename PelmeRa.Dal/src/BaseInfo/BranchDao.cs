/*
 * Reads and updates the Branch table and the tables that hang off it: the branch tree, lookups of
 * single branches, the data a POS loads at login, dashboard totals and the item list kept per
 * branch. Each method builds a SQL string, runs it once through the Context that BaseDao supplies
 * (GetRecordReader, GetScalar or Execute) and returns the reader or converted scalar. Nothing is
 * kept between calls, so the methods can be called in any order. Values go in as SqlParameters
 * made by CreateParameter or through SqlUtil.GetSQLValue, while filter strings from callers are
 * spliced in as SQL text. Across the queries, Property '0' marks the row treated as head branch
 * and '9' marks rows that sit under a parent branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// Branch queries built on BaseDao; every member works through this.Context and none keeps its
    /// own fields.
    /// </summary>
    public class BranchDao : BaseDao
    {
        /// <summary>
        /// Turns a null value into an empty string, so a null id is compared with '' instead of
        /// NULL; for example GetBranchName(null) searches for Id = ''.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <param name="strSQL">根据类型过滤</param>
        public IDataReader ListForTree(string strSQL = null)
        {
            // MO adds the operators belonging to the branch with RequireValidateMacAddr '0' to the
            // approved SysMacAddr rows for that branch. The b subquery counts rows per ParentId,
            // so b.count is the number of direct children; a branch with no children gets NULL
            // from the left join. WHERE 1=1 lets the appended filter start with "and".
            string sql = @"select
                            a.Id,
                            (select COUNT(*) from Operator where Operator.AuthBelongBranchId =a.Id and RequireValidateMacAddr='0') + (select COUNT(*) from SysMacAddr where SysMacAddr.OperBranchId =a.Id and ApproveFlag='1') AS MO,
                            a.Name,
                            a.Property,                     
                            isnull(a.ParentId,'') as ParentId,
                            b.count from Branch a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from Branch group by ParentId) b
                            on a.Id=b.ParentId  WHERE 1=1  ";
            // An empty or null filter leaves the tree unfiltered.
            if (strSQL != null && !string.IsNullOrEmpty(strSQL))
                sql = sql + strSQL;
            return this.Context.GetRecordReader(sql);
        }

        /// <param name="strSQL">根据类型过滤</param>
        public IDataReader ListForTree2(string strSQL = null)
        {
            // The anchor keeps the branches that match the filter, and the recursive part climbs
            // to each parent but does not add a parent whose Property is '0'. This pulls in the
            // ancestors a tree needs to show its matches. UNION ALL can return one ancestor once
            // per matching descendant, so the join below uses SELECT DISTINCT Id. The same strSQL
            // text goes both into the anchor and after the outer WHERE, so it must be valid
            // against alias A in the first place and alias a in the second. A null strSQL
            // concatenates as empty text.
            string sql = @";WITH BranchCTE
                            AS
                            (
	                            SELECT Id,Name,ParentId FROM dbo.Branch A WHERE 1=1 " + strSQL + @" UNION ALL
	                            SELECT B.Id,B.Name,B.ParentId 
	                            FROM BranchCTE A 
	                            INNER JOIN Branch B ON B.Id = A.ParentId
	                            WHERE B.Property<>'0' 
                            )

                            select
                            a.Id,
                            (select COUNT(*) from Operator where Operator.AuthBelongBranchId =a.Id and RequireValidateMacAddr='0') + (select COUNT(*) from SysMacAddr where SysMacAddr.OperBranchId =a.Id and ApproveFlag='1') AS MO,
                            a.Name,
                            a.Property,                     
                            case isnull(a.Property,'') when '0' then '' else isnull(a.ParentId,'') end as ParentId,
                            b.count from Branch a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from Branch group by ParentId) b
                            on a.Id=b.ParentId 
                            INNER JOIN (SELECT DISTINCT Id FROM BranchCTE) BranchCTE ON A.Id = BranchCTE.Id WHERE 1=1  " + strSQL;
            // ParentId is sent back as '' for a Property '0' row so it shows as a root even when
            // its ParentId is set.
            return this.Context.GetRecordReader(sql);
        }

        #region 编辑功能
        /// <summary>
        /// 根据branchId删除门店信息
        /// </summary>
        public void Delete(String key)
        {
            // Removes only the Branch row; rows in other tables that point at this Id are left as
            // they are.
            this.Context.Execute("delete from Branch where Id=" + SqlUtil.GetSQLValue(key));
        }
        #endregion
        /// <summary>
        /// 系统Id编码
        /// </summary>
        public string getSystemId()
        {
            // Returns the SystemId that sorts highest by the column's own ordering, not the
            // SystemId of a particular branch (see GetSystemId).
            string sql = "select top 1 SystemId from Branch order by SystemId desc";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql));
        }

        /// <summary>
        /// 根据指定的多个机构，获取下面的所有子机构。多个机构时，用分号分开。
        /// </summary>
        public string GetAllChildByBranchs(string BranchIds)
        {
            // Returns the Ids of in-use branches whose Relation text holds any given Id enclosed
            // in backslashes, joined as "Id;Id;", which is the same shape as the input.
            StringBuilder Sql = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            Sql.Append( @"select Id
		                     From Branch
		                    where UseFlag = '1'
                              and ( ");
            string[] BranchIdArr = BranchIds.Split(';');
            
            // Stops one short of the last element, so the input must end with ';': "B01;B02;"
            // splits into "B01", "B02", "" and only the first two become conditions.
            for ( int i = 0 ; i < BranchIdArr.Length - 1 ; i++ )
            {
                if ( i > 0 )
                    Sql.Append(" or ");
                // Each Id gets its own parameter @BranchId0, @BranchId1 and so on, and the
                // conditions are joined with OR, so a branch matching several given Ids is still
                // returned once.
                Sql.Append( " charindex('\\'+@BranchId" + i + "+'\\',Relation) > 0 ");
                parameters.Add(CreateParameter("@BranchId" + i, BranchIdArr[i]));
            }
            Sql.Append(" ) ");
            string result = "";
            DataTable dt = DbUtil.ConvertTable( this.Context.GetRecordReader(Sql.ToString(), parameters.ToArray() ) ) ;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Every Id is followed by ';', including the last, so an empty result is "" and
                // one match gives for example "B03;".
                result += dt.Rows[i][0].ToString() + ";";
            }

            return result;
        }

        /// <summary>
        /// 返回门店选项
        /// </summary>
        public string GetMainBranch(string Branch)
        {
            // A Property '9' row resolves to its ParentId and any other row resolves to its own
            // Id; for example a '9' row W01 under B01 gives "B01", and B01 gives "B01".
            string sql = " select case when Property ='9' then ParentId else Id end  from Branch where Id=@BranchId ";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@BranchId", Branch) }));
        }
        public string GetHeadBranch()
        {
            // GetScalar takes the first column of the first row, so if several rows have Property
            // '0', one of them is returned.
            string sql = " select Id from Branch where Property='0' ";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql));
        }

        public string GetHeadBranchName()
        {
            string sql = " select Name from Branch where Property='0' ";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql));
        }

        #region 销售统计报表
        /// <summary>
        /// 获取周围门店ID集
        /// </summary>
        public IDataReader getBranchByAround(string aroundBranchId,string filter ,IPagerInfo pagerInfo)
        {
            // The filter is formatted into both {0} places, so it must be a bare boolean
            // expression ("1=1" when there is nothing to filter). The union adds the branch itself
            // to its configured surrounding branches and removes duplicate rows. Through the right
            // join, a setting row whose aroundBranchId matches no Branch returns NULL Id and Name.
            string sql = @"select b.Id,b.Name from Branch b right join  AroundBranchSetting a on a.aroundBranchId=b.Id where a.BranchId=@BranchId and ({0}) union select Id,Name from  Branch where Id=@BranchId and ({0})";
            sql = string.Format(sql,filter);
            SqlParameter[] parameters = new SqlParameter[] { CreateParameter("@BranchId", aroundBranchId) };
            AutoPager pager = new AutoPagerByTop(this.Context);
            // The union is wrapped as a derived table with WHERE 1=1 so the pager can rewrite it,
            // with Id as the key column; Convert returns the SqlTable that is then executed.
            SqlTable sqlTable = new SqlTable("select * from (" + sql + ") a where 1=1", parameters, "Id");
            sqlTable = pager.Convert(sqlTable, pagerInfo);
            return this.Context.GetRecordReader(sqlTable);
        }
        #endregion
        #region 新POS登录 保存base数据到本地

        public IDataReader getRetailBranch(string OperId)
        {
            // Returns the branches granted to the operator that are not Property '9', have POSFlag
            // '1' and UseFlag '1'. Because b.UseFlag is tested in WHERE, grants with no matching
            // Branch row drop out even though the join is a left join.
            string sql = "select a.BranchId,b.Name,b.ReceiptPrintFlag,b.PosPrintTemplate,b.DefaultPOSStorage from OperatorBranchGrant a  left join Branch b on a.BranchId=b.Id where a.OperId=@OperId and a.BranchId in (select c.Id from Branch c where c.Property<>'9' and c.POSFlag='1' ) and b.UseFlag='1'";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@OperId", OperId) });
        }

        public IDataReader getRetailBranchById(string BranchId)
        {
            // Returns the same columns as getRetailBranch, for one Id, with the same Property,
            // POSFlag and UseFlag conditions.
            string sql = "select Id as BranchId ,Name,ReceiptPrintFlag,PosPrintTemplate,DefaultPOSStorage from Branch  where Id=@BranchId and Property<>'9' and POSFlag='1' and UseFlag='1'";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
        }

        public IDataReader getPOSStorageById(string BranchId)
        {
            // AND binds tighter than OR, so the branch itself (Id = @BranchId) is always returned
            // whatever its flags. It comes with its Property '9' children that have POSFlag,
            // UseFlag and InOutStockFlag all '1'. Id and Name are trimmed on both sides.
            string sql = "select RTriM(LTRIM(Id)) as POSStorageId,RTriM(LTRIM(Name))  as POSStorageName from Branch  where ParentId=@BranchId  and Property='9' and POSFlag='1' and UseFlag='1'  and InOutStockFlag='1' or (Id=@BranchId)";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
        }


        public IDataReader getSnSettingByBranch(string BranchId)
        {
            // The join to Branch adds no columns or conditions, so this returns every
            // CardWriterSetting row for the branch.
            string sql = "select a.Id,a.BranchId,a.Memo,a.Name,a.Port,a.Series,a.Type from CardWriterSetting a  left join Branch b on a.BranchId=b.Id where a.BranchId=@BranchId";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
        }
       public IDataReader getSnSettingByBranchByIC(string BranchId)
        {
            // Same query as getSnSettingByBranch, limited to rows whose type is '1'.
            string sql = "select a.Id,a.BranchId,a.Memo,a.Name,a.Port,a.Series,a.Type from CardWriterSetting a  left join Branch b on a.BranchId=b.Id where a.BranchId=@BranchId and a.type='1'";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
        }
        #endregion



        public int GetOperCount()
        {
            // Counts every Operator row, with no branch or flag filter.
            string sql = @"select count(1) from Operator  ";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql));
        }
        


        public int GetBranchCount()
        {
            // Adds in-use branches whose Property is not '0', '9' or '6' to in-use Property '6'
            // branches that are not the parent of any Property '8' row. A NULL UseFlag counts as
            // not in use. For example, 3 ordinary stores and two '6' rows, one of which has a '8'
            // child, give 4.
            string sql = @"SELECT (select count(1) from Branch c 
                            where c.Property not in('0','9','6') 
                            and isnull(c.UseFlag,'0')='1')
                            +
                            (SELECT COUNT(1) FROM Branch 
                            WHERE Property='6' 
                            AND Id not IN (SELECT ParentId FROM Branch WHERE Property='8')
                            and isnull(UseFlag,'0')='1') ";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql));
        }

        public IDataReader GetAccountSettle(IPagerInfo info, string sqlFilter)
        {
            StringBuilder passengerFlowSql = new StringBuilder();

            // PropertyName is looked up in DictTable entries of type 'Property'; the region name
            // comes from BranchRegion, and both are left joins, so branches with no match still
            // appear with NULL names.
            passengerFlowSql.Append(
                            @"select b.Name PropertyName,a.Id Id,a.Name Name,c.Name BranchRegionName from Branch a
                            left join BranchRegion c on  c.Id=a.BranchRegion
                            left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property') b
                            on a.Property=b.Id  where 1=1 ");
            // sqlFilter is added after " and ", so it must be a condition without a leading AND.
            if (!string.IsNullOrEmpty(sqlFilter))
                passengerFlowSql.Append(" and " + sqlFilter);

            // With no pager info the whole unpaged result is returned.
            if (info == null)
                return Context.GetRecordReader(passengerFlowSql.ToString());

            AutoPager pager = new AutoPagerByTop(this.Context);
            SqlTable sqlTable = new SqlTable("select * from (" + passengerFlowSql.ToString() + ") a where 1=1", null, "Id");
            sqlTable = pager.Convert(sqlTable, info);

            return Context.GetRecordReader(sqlTable);
        }

        public IDataReader GetDestBranch(IPagerInfo info, string sqlFilter, string OperId)
        {
            StringBuilder passengerFlowSql = new StringBuilder();
            // This array is used only by the unpaged path; the paged path below builds its own
            // @OperId parameter.
            SqlParameter[] parameters = new SqlParameter[] { CreateParameter("@OperId", OperId) };

            if (string.IsNullOrWhiteSpace(OperId))
            {
                // With no operator, every branch is listed except those whose Property maps to
                // dictionary option '0'. Since b.Id != '0' sits in WHERE, branches with no
                // dictionary entry (b.Id NULL) are also left out.
                passengerFlowSql.Append(
                        @"select b.Name PropertyName,a.Id Id,a.Name Name from Branch a
                            left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property') b
                            on a.Property=b.Id  where 1=1  AND b.Id!='0' ");
            }
            else
            {
                // With an operator, the inner join to Sys_Fn_Select_OperatorBranch keeps only the
                // branch Ids that function returns for @OperId.
                passengerFlowSql.Append("select b.Name PropertyName,a.Id Id,a.Name Name from Branch a" +
                                        " inner join  Sys_Fn_Select_OperatorBranch(@OperId) as OperatorBranch on OperatorBranch.branchid=a.Id" +
                                        @" left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property') b
                            on a.Property=b.Id  where 1=1  AND b.Id!='0' ");
                
            }

            if (!string.IsNullOrEmpty(sqlFilter))
                passengerFlowSql.Append(" and " + sqlFilter);

            if (info == null)
                return Context.GetRecordReader(passengerFlowSql.ToString(), parameters);

            AutoPager pager = new AutoPagerByTop(this.Context);
            SqlTable sqlTable = new SqlTable("select * from (" + passengerFlowSql.ToString() + ") a where 1=1", new SqlParameter[] { CreateParameter("@OperId", OperId) }, "Id");
            sqlTable = pager.Convert(sqlTable, info);

            return Context.GetRecordReader(sqlTable);
        }

        public IDataReader GetCustBranchList()
        {
            StringBuilder sql = new StringBuilder();

            // The comma joins are inner joins, so only branches with both a matching region and a
            // matching parent row are listed. A branch with no ParentId, or whose parent is
            // missing, does not appear. The BranchProperty name is a left join and may be NULL.
            sql.Append(@"
select t.*,bp.Name BranchPropertyName from(
(select b.Property,b.Name BranchName,b2.Name ParentBranchName,br.name BranchRegionName
  from Branch b, BranchRegion br,Branch b2
where b.BranchRegion=br.Id and b.ParentId=b2.Id)) as t left join BranchProperty bp
on t.Property=bp.Id
");
            return this.Context.GetRecordReader(sql.ToString());
        }

        public string GetSystemId(string POSBranchId)
        {
            // Returns the SystemId of one given branch, unlike getSystemId, which returns the
            // highest one.
            string sql = @" select SystemId from Branch where Id = " + SqlUtil.GetSQLValue(POSBranchId) ;
            return BaseUtil.VarToStr(this.Context.GetScalar(sql));
        }

        /// <summary>
        /// 0是店，1是配送中心（总部发货，店铺叫配送中心）
        /// </summary>
        public int IsDelivery(string BranchId)
        {
            // The DeliveryFlag value is converted by BaseUtil.VarToInt and returned as is.
            string sql = @" select DeliveryFlag from Branch where Id = " + SqlUtil.GetSQLValue(BranchId);
            return BaseUtil.VarToInt(this.Context.GetScalar(sql));
        }

        public string getIdBy_BranchGroup(string BranchGroupId)
        {
            // Returns the Id back only when such a branch exists and its Property is not '9', so
            // it works as a lookup that screens out '9' rows.
            string sql = "select Id from Branch where  1=1  and Property<>'9' and Id=@BranchGroupId";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@BranchGroupId", BranchGroupId) }));
        }

        /// <summary>
        /// 根据机构Id得到机构名称
        /// </summary>
        public string GetBranchName(string BranchId)
        {
            string sql = "select Name from Branch where Id=@BranchId";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) }));
        }
        /// <summary>
        /// 根据机构Id得到仓库
        /// </summary>
        public IDataReader GetWarehouse(string BranchId)
        {
            IDataReader dr = null;
            try
            {
                // Returns the branch itself plus its Property '9' children, each labelled
                // "[Id]Name" with Id right-trimmed; for example Id "W01 " and Name "Main" give
                // "[W01]Main".
                string sql = @"SELECT Id,'['+rtrim(Id)+']'+Name as Name FROM Branch 
	                                          WHERE (ParentId =@BranchId
		                                                AND Property='9')
		                                            or Id=@BranchId";
                dr = Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
        /// <summary>
        /// 获取有仓库管理范围的机构
        /// </summary>
        public IDataReader GetStoreBranch(string BranchId)
        {
            IDataReader dr = null;
            try
            {
                // Only '9' children with a non-empty ManageScope are returned; a NULL ManageScope
                // counts as empty through isnull.
                string sql = @"SELECT Id as BranchId,ManageScope as ScopeId FROM Branch 
	                                          WHERE ParentId =@BranchId
		                                                AND Property='9' and LEN(isnull(ManageScope,''))>0 ";
                dr = Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        public double GetLeagueUnpaidAccount(string branchId)
        {
            // Takes open sheets (PayStatus '0' or '1') for the shop and subtracts the total paid
            // from the total billed; sheets of 500 and 300 with 200 and 0 paid give 600.
            string sql = string.Format(@"SELECT SUM(SheetAmt)-SUM(PaidAmt) UnpaidAccount FROM dbo.AlliedShopSheetStatus WHERE AlliedShopId={0} AND PayStatus IN ( '0', '1' )", SqlUtil.GetSQLValue(branchId));
            return BaseUtil.VarToFloat(this.Context.GetScalar(sql));
        }

        /// <summary>
        /// 通过操作员Id 获取所属机构  处理查询已经过期的门店 退货单
        /// </summary>
        public IDataReader GetBranchByOperId(string OperId)
        {
            // Uses the direct grants in OperatorBranchGrant, not Sys_Fn_Select_OperatorBranch as
            // the statistics methods below do.
            string sql = "select Id,Name from Branch where  Id IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = @OperId)";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@OperId", OperId) });
        }

        //数据统计
        //零售统计
        public IDataReader GetRetailInfoByTime(string beginDate, string endDate, string branchId, string operId, string type = "")
        {
            // branchId "" or "all" widens the query to every branch Sys_Fn_Select_OperatorBranch
            // returns for the operator; any other value limits it to that single branch. Both
            // @OperId and @BranchId are always passed, whichever filter is chosen.
            string branchWhere = branchId == "" || branchId == "all" ? " and  a.BranchId in (select * from Sys_Fn_Select_OperatorBranch(@OperId))" : " and a.branchid=@BranchId ";
            SqlParameter[] parameters = new SqlParameter[] { CreateParameter("@OperId", operId), CreateParameter("@BranchId", branchId), CreateParameter("@BeginDate", beginDate), CreateParameter("@EndDate", endDate) };

            string sql = string.Empty;
            // An empty type, or "2" or "3", groups by day, using style 120 cut to 10 characters
            // (yyyy-mm-dd). BETWEEN includes both ends, so if endDate has no time part, only sales
            // at exactly midnight of that last day are counted.
            if (string.IsNullOrEmpty(type))
                sql = "select  CONVERT(varchar(10),OperDate,120) OperDate,SUM(Amount) Amount from  Retail a  where a.OperDate between @BeginDate and @EndDate " + branchWhere + " group by CONVERT(varchar(10),OperDate,120)  order by  CONVERT(varchar(10),OperDate,120) asc ";
            else
            {
                switch (type)
                {
                    // Type "1" sums by hour of day (0–23), merging all days in the range into the
                    // same 24 buckets.
                    case "1":
                        sql = string.Format(@"select SUM(Amount) as Amount, DATEPART(HH,OperDate) as OperDate
                                from retail a
                                where 1=1 {0} and a.OperDate between @BeginDate and @EndDate
                                group by DATEPART(HH,OperDate)
                                order by DATEPART(HH,OperDate) asc", branchWhere);
                        break;
                    case "2":
                    case "3":
                        sql = string.Format(@"select  CONVERT(varchar(10),OperDate,120) OperDate,SUM(Amount) Amount 
                                from  Retail a 
                                where 1=1 {0} and a.OperDate between @BeginDate and @EndDate 
                                group by CONVERT(varchar(10),OperDate,120) 
                                order by  CONVERT(varchar(10),OperDate,120) asc ", branchWhere);
                        break;
                    // Type "4" sums by month number only (1–12), so the same month in two
                    // different years falls into one row.
                    case "4":
                        sql = string.Format(@"select distinct SUM(Amount) as Amount,(datepart(month,convert(varchar(10),OperDate,120))) as OperDate 
                                from retail a
                                where 1=1 {0} and a.OperDate between @BeginDate and @EndDate
                                group by datepart(month,convert(varchar(10),OperDate,120))
                                order by datepart(month,convert(varchar(10),OperDate,120)) asc", branchWhere);
                        break;                                  
                }
            }
            // Any type other than "", "1" to "4" leaves sql as an empty string, and that is what
            // is passed on.
            return Context.GetRecordReader(sql, parameters);
        }


        //销售
        public IDataReader GetPassengerFlow(string beginDate, string endDate, string branchId, string type)
        {
            string sql = string.Empty;
            SqlParameter[] parameters = new SqlParameter[] { CreateParameter("@BranchId", branchId), CreateParameter("@BeginDate", beginDate), CreateParameter("@EndDate", endDate) };
            // Counts PhotoGraphEntity rows for one branch, by hour ("1"), by day ("2", "3") or by
            // month number ("4"), using the same buckets as GetRetailInfoByTime. There is no "all"
            // option, and any other type leaves sql empty.
            switch (type)
            {
                case "1":
                    sql = @"select COUNT(1) as Amount,DATEPART(HH,PhotographDate) as OperDate  
                                            from PhotoGraphEntity
                                            where BranchId=@BranchId and PhotographDate between @BeginDate and @EndDate
                                            group by DATEPART(HH,PhotographDate)
                                            order by DATEPART(HH,PhotographDate) asc";
                    break;
                case "2":
                case "3":
                    sql = @"select  COUNT(1) as Amount, CONVERT(varchar(10),PhotographDate,120) OperDate 
                                            from  PhotoGraphEntity a 
                                            where a.BranchId= @BranchId and a.PhotographDate between @BeginDate and @EndDate 
                                            group by CONVERT(varchar(10),PhotographDate,120) 
                                            order by  CONVERT(varchar(10),PhotographDate,120) asc ";
                    break;
                case "4":
                    sql = @"select COUNT(1) as Amount,
                                            (datepart(month,convert(varchar(10),PhotographDate,120))) as OperDate  
                                            from PhotoGraphEntity
                                            where BranchId=@BranchId and PhotographDate between @BeginDate and @EndDate
                                            group by datepart(month,convert(varchar(10),PhotographDate,120))
                                            order by datepart(month,convert(varchar(10),PhotographDate,120)) asc";
                    break;
            }
            return Context.GetRecordReader(sql, parameters);
        }


        //采购
        public IDataReader GetPurchaseInfoByTime(string beginDate, string endDate, string branchId, string operId)
        {
            // Same branch choice as GetRetailInfoByTime; the result is daily PurchaseOrder totals
            // over an inclusive date range.
            string branchWhere = branchId == "" || branchId == "all" ? " and  a.branchid in (select * from Sys_Fn_Select_OperatorBranch(@OperId))" : " and a.branchid=@BranchId ";

            string sql = string.Format(@"select  CONVERT(varchar(10),OperDate,120) OperDate,SUM(Amount) Amount from  PurchaseOrder a 
                          where a.OperDate between @BeginDate and @EndDate {0}
                         group by CONVERT(varchar(10),OperDate,120) 
                         order by  CONVERT(varchar(10),OperDate,120) asc ", branchWhere);
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@OperId", operId), CreateParameter("@BranchId", branchId), CreateParameter("@BeginDate", beginDate), CreateParameter("@EndDate", endDate) });
        }


        //库存
        public IDataReader GetStockInfoByNum(string num, string branchId, string operId)
        {
            string branchWhere = branchId == "" || branchId == "all" ? "   a.branchid in (select * from Sys_Fn_Select_OperatorBranch(@OperId))" : "  a.branchid=@BranchId ";

            // num goes through BaseUtil.VarToInt before it reaches TOP, so only an integer is
            // formatted into the SQL. The rows are the stock lines with the highest StockQty, and
            // Name is NULL where the Item row is missing.
            string sql = string.Format(@"select top {0} Name,StockQty from Stock a 
                          left join Item b on a.ItemId=b.Id 
                          where {1}
                          order by  StockQty desc ", BaseUtil.VarToInt(num), branchWhere);
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@OperId", operId), CreateParameter("@BranchId", branchId) });
        }

        public IDataReader GetBranchesByIds(string branchIds)
        {
            // Takes either plain Ids ("B01,B02") or quoted SQL literals ("'B01','B02'"); each
            // piece is trimmed and turned into its own parameter @BranchId0, @BranchId1 and so on,
            // in the IN list.
            string[] idArr = branchIds.Split(',');
            List<string> names = new List<string>();
            List<SqlParameter> parameters = new List<SqlParameter>();
            for (int i = 0; i < idArr.Length; i++)
            {
                string id = idArr[i].Trim();
                // The Length > 1 check keeps a lone "'" from being stripped; inside quotes a
                // doubled quote is reduced, so "'A''B'" becomes A'B.
                if (id.Length > 1 && id.StartsWith("'") && id.EndsWith("'"))
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                names.Add("@BranchId" + i);
                parameters.Add(CreateParameter("@BranchId" + i, id));
            }
            string sql = string.Format(@"SELECT Id,Name from Branch where Id in ({0})  ", string.Join(",", names.ToArray()));
            return this.Context.GetRecordReader(sql, parameters.ToArray());
        }

        /// <summary>
        /// 更新流向（POS标识）
        /// </summary>
        /// <param name="POSFlag">POS标识</param>
        /// <param name="ParentId">门店Id</param>
        public void UpdateChildInfo(bool POSFlag, string ParentId, string Relation)
        {
            // Sets POSFlag to '1' or '0' on every Property '9' child of ParentId in one statement;
            // the parent row itself is not changed.
            string sql = @"update Branch set POSFlag='" + (POSFlag ? "1" : "0") + "' where Property='9' and ParentId=@ParentId";
            this.Context.Execute(sql, new SqlParameter[] { CreateParameter("@ParentId", ParentId) });
        }

        public IDataReader GetBranchesByIdAndName(string branchIdName)
        {
            // One value is compared with both Id and Name, so a branch whose Name equals another
            // branch's Id returns both rows.
            string sql = @"SELECT Id,Name from Branch where Id = @BranchIdName or Name = @BranchIdName  ";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchIdName", branchIdName) });
        }

        /// <summary>
        /// 获取操作员授权机构树
        /// </summary>
        public IDataReader GetOperBranch(string operId,string SuperGrantFlag)
        {
            string sql = "";
            // SuperGrantFlag "1" returns every Branch row; any other value, including null, limits
            // the list to branches from Sys_Fn_Select_OperatorBranch. @OperId is passed in both
            // cases.
            if (SuperGrantFlag == "1")
            {
                sql = @"select * from branch ";
            }
            else
            {
                sql = @"select * from branch where branch.id in (select BranchId from Sys_Fn_Select_OperatorBranch(@OperId))";
            }
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@OperId", operId) });
        }

        /// <summary>
        /// 获取优树门店商品
        /// </summary>
        public IDataReader GetYouShuItem(string BranchId)
        {
            // The left joins keep YouShuBranchItem rows whose item or unit is missing, with NULL
            // barcode, name or unit.
            string sql =  @" select YouShuBranchItem.FlowId,YouShuBranchItem.ItemId,Item.BarCode as ItemBarcode,Item.Name as ItemName,Unit.Name as UnitName
                              from YouShuBranchItem 
                         left join Item on YouShuBranchItem.ItemId=Item.Id
                         left join Unit on Item.UnitId=Unit.Id
                             where  YouShuBranchItem.BranchId=@BranchId ";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@BranchId", BranchId) });
        }
        /// <summary>
        /// 保存优树门店商品
        /// </summary>
        public void SaveYouShuItem(string BranchId, string ItemIdStr)
        {
            // Replaces the branch's whole item list: the delete and all inserts are sent as one
            // batch in a single Execute.
            StringBuilder sql = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(CreateParameter("@BranchId", BranchId));
            sql.Append("  delete from  YouShuBranchItem where BranchId=@BranchId;");

            string[] strArray = ItemIdStr.Split(',');
            if (strArray.Length != 0)
            {
                // Like GetAllChildByBranchs, the last piece is skipped, so the list must end with
                // ','. "I1,,I2," inserts I1 and I2, since empty pieces are skipped too. An empty
                // string only deletes.
                for (int i = 0; i < strArray.Length - 1; i++)
                {
                    if (strArray[i] != "")
                    {
                        sql.Append(@" insert into YouShuBranchItem(BranchId,ItemId) 
                                    values(@BranchId,@ItemId" + i + "); ");
                        // Parameter names keep the loop index, so skipped pieces leave gaps
                        // (@ItemId0, @ItemId2), and each name still matches its insert.
                        parameters.Add(CreateParameter("@ItemId" + i, strArray[i].ToString()));
                    }
                }
            }
            this.Context.Execute(sql.ToString(), parameters.ToArray());
        }

        /// <summary>
        /// 获取指定多个门店的名字
        /// </summary>
        public string GetBranchNames(string branchIds)
        {
            // The list and each right-trimmed Id are wrapped in commas, so only whole Ids match
            // ("B1" does not match inside "B10"). Ordering by the same position gives names in
            // input order, and FOR XML PATH('') joins them into "NameA;NameB;". Characters such as
            // & come back escaped as XML.
            string sql = "select rtrim(Name)+';' from Branch where charindex(','+Rtrim(Id)+',',','+@BranchIds+',') > 0 order by charindex(','+Rtrim(Id)+',',','+@BranchIds+',')  for xml path('')";
            // Semicolons are turned into commas, so either separator works; for example "B02;B01"
            // is matched against ",B02,B01,".
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@BranchIds", branchIds.Replace(";", ",")) }));
        }


    }

}
