/*
 * Reads and updates promotion cancel sheets (PromotionCancel) and their entry rows
 * (PromotionCancelEntry) through the Context inherited from BaseDao. listByParamsD builds a
 * filtered listing that joins approval stages and limits rows by the operator's branch grants. Its
 * paging, when requested, is handled by AutoPagerByTop. UpdateApprove marks a sheet approved, then
 * calls UpdateEffectFlag, which sets EffectFlag to '0' on the linked Promotion and PromotionEntry
 * rows. The other methods check for existing entries, insert or delete entries, and look up sheets
 * by voucher id.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 促销取消单数据访问类
    /// </summary>
    public partial class PromotionCancelDao : BaseDao
    {
        /// <summary>
        /// 取消時，更新原本有效的ＦＩＬＴＥＲ的値
        /// </summary>
        /// <param name="sheetNo">取消单号</param>
        /// <param name="VoucherId">促销单号</param>
        /// <param name="PromotionWay">促销方式</param>
        public void UpadatePEffectFlag(string sheetNo, string VoucherId, string PromotionWay = "")
        {
            // PromotionWay defaults to "", which passes this check and falls through to the ItemId
            // branch below. VoucherId must be at least two characters long for the Substring
            // prefix test to succeed.
            if (sheetNo != "" && sheetNo != null && VoucherId != "" && VoucherId != null && PromotionWay != null)
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append(" update PromotionEntry ");
                SQL.Append(" set EffectFlag = '0' ");
                // The WHERE clause ends in "and" here, so exactly one of the branches below must
                // append the condition that completes it.
                SQL.Append(" where SheetId = @VoucherId and ");
                // Vouchers whose id starts with "PJ" always match on ItemId, whatever PromotionWay
                // is. For other vouchers, "0" matches on item class, "1" matches on brand, and any
                // other value matches on ItemId.
                if (VoucherId.Substring(0, 2) == "PJ")
                {
                    SQL.Append(" ItemId in (select ItemId from PromotionCancelEntry where SheetId = @SheetNo) ");
                }
                else
                {
                    if (PromotionWay == "0")
                    {
                        SQL.Append(" ItemClsId in (select ItemClsId from PromotionCancelEntry where SheetId = @SheetNo) ");
                    }
                    else if (PromotionWay == "1")
                    {
                        SQL.Append(" BrandId in (select BrandId from PromotionCancelEntry where SheetId = @SheetNo) ");
                    }
                    else
                    {
                        SQL.Append(" ItemId in (select ItemId from PromotionCancelEntry where SheetId = @SheetNo) ");
                    }
                }

                // Only lines of promotion @VoucherId whose chosen column value appears in cancel
                // sheet @SheetNo's entries are switched off. Lines of that promotion with other
                // values keep their EffectFlag.
                this.Context.Execute(SQL.ToString(), new SqlParameter("@VoucherId", VoucherId), new SqlParameter("@SheetNo", sheetNo));
            }
        }

        //根据查询条件，返回IDataReader
        public System.Data.IDataReader listByParamsD(ZalvoRa.Core.IPagerInfo info, String fieldName, String fieldValue, String OperId, string SqlFilter)
        {
            // Parameters are gathered as the clauses are added, so the same array serves both the
            // unpaged query and the paged one.
            List<SqlParameter> parms = new List<SqlParameter>();
            StringBuilder SQL = new StringBuilder();
            SQL.Append(@"    SELECT a.Id as Id
                                  ,a.Type as Type
                                  ,a.VoucherId as VoucherId
                                  ,a.OperId as OperId
                                  ,a.OperDate as OperDate
                                  ,a.OperBranchId as OperBranchId
                                  ,a.ApproveOper as ApproveOper
                                  ,a.ApproveDate as ApproveDate
                                  ,a.ApproveFlag as ApproveFlag
                                  ,dbo.Bi_Fn_Get_BranchGroupByIds(b.BranchId) as BranchName
                                  ,a.Memo as Memo
                                  ,d.Name as OperName
                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end AS StageName
                                  ,e.Name as ApproveOperName
                              FROM PromotionCancel a ");
            SQL.Append(@"       left join Promotion b on b.Id = a.VoucherId  ");
            SQL.Append(@"       left join Operator d on d.Id = a.OperId  ");
            SQL.Append(@"       left join Operator e on e.Id = a.ApproveOper  ");
            // Resolves the current approval stage name. The template is matched on sheet type,
            // StageId and branch, where a branch with Property '9' is replaced by its ParentId.
            // Approved sheets show '已审核' instead of the stage name.
            SQL.Append(@"      left join (
                                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                                  from MultipleApproveFlow mf 
                                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                       ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (
                                                                                                                                      select case when Property = '9' then ParentId else Id end 
                                                                                                                                        from Branch 
                                                                                                                                       where Id = (select id from branch where id = a.OperBranchId)
                                                                                                                                      )");

            SQL.Append(" where  ");
            // A non-empty SqlFilter is appended verbatim right after WHERE. Otherwise " 1=1 " is
            // used so that the " and ..." clauses that follow still form valid SQL.
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                SQL.Append(SqlFilter);
            }
            else
            {
                SQL.Append(" 1=1 ");
            }
            // fieldName is pasted into the SQL as a column of alias a, so it is used only when
            // IsSafeFieldName accepts it. The value is bound as a parameter wrapped in %, e.g.
            // "PC01" becomes "%PC01%", a contains-match.
            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue) && IsSafeFieldName(fieldName))
            {
                SQL.Append("and a." + fieldName +
                     " like @FieldValue ");
                parms.Add(new SqlParameter("@FieldValue", "%" + fieldValue + "%"));
            }
            // Rows whose promotion has BranchFlag '0' are always listed. Rows with BranchFlag '1'
            // are listed only if the operator holds a grant whose trimmed BranchId occurs as a
            // substring (charindex) of the promotion's BranchId. Because Promotion is left-joined,
            // a sheet with no matching promotion has a NULL BranchFlag and is excluded.
            SQL.Append(" and (b.BranchFlag ='0' ");
            SQL.Append(" or ");
            SQL.Append(" (b.BranchFlag ='1' ");
            SQL.Append(" and (select count(1) from OperatorBranchGrant where OperId = @OperId and charindex(rtrim(ltrim(BranchId)), b.BranchId) > 0) > 0 ");
            // A null OperId is sent as DBNull. OperId = NULL never matches, so such a caller sees
            // only the BranchFlag '0' rows.
            parms.Add(new SqlParameter("@OperId", (object)OperId ?? DBNull.Value));
            SQL.Append("  ))  ");
            SQL.ToString().Replace("{WHERE}", "WHERE").Replace("{where}", "where");
            // Without pager info, the whole result is returned unpaged and without an ORDER BY.
            if (info == null)
            {
                return this.Context.GetRecordReader(SQL.ToString(), parms.ToArray());
            }
            AutoPager pager = new AutoPagerByTop(this.Context);
            // For paging, the query is wrapped as a subquery ordered by OperDate, newest first.
            // "Id" is passed as the key column for the pager's conversion.
            SqlTable table = new SqlTable("select * from (" + SQL.ToString() + ") a where 1=1 order by a.OperDate desc ",
                 parms.ToArray(), "Id");
            table = pager.Convert(table, info);

            return this.Context.GetRecordReader(table);
        }

        /// <summary>
        /// Accepts only letters, digits and underscores. An empty string returns true, but
        /// listByParamsD rejects empty names before calling this.
        /// </summary>
        private static bool IsSafeFieldName(string fieldName)
        {
            foreach (char c in fieldName)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }

        //SearchId 取得是单粒的ＰＯＳ单号或分类编号或品牌别编号
        public System.Data.IDataReader IsExistEntry(string key, string searchId)
        {
            // Finds other cancel sheets, excluding @Key so the current sheet does not match
            // itself, that are neither cancelled nor approved and already hold the search id.
            // ISNULL tries ItemId first, then ItemClsId, then BrandId. An entry with an ItemId is
            // therefore compared only by its ItemId.
            string SQL = @"SELECT  a.Id FROM    PromotionCancel a
                                JOIN PromotionCancelEntry b ON a.Id = b.SheetId
                                WHERE   1 = 1 AND a.CancelFlag = 0  AND ApproveFlag=0 
                                AND a.Id <> @Key
                                AND ISNULL(ISNULL(ItemId, ItemClsId), BrandId) = @SearchId";
            return this.Context.GetRecordReader(SQL,
                new SqlParameter("@Key", (object)key ?? DBNull.Value),
                new SqlParameter("@SearchId", (object)searchId ?? DBNull.Value));

        }

        /// <summary>
        /// Runs the caller-built SQL text exactly as given, with no parameters, and returns the
        /// affected row count from Context.Execute.
        /// </summary>
        public int AddEntry(string SQL)
        {
            int count = 0;
            try
            {
                count = Context.Execute(SQL);
            }
            catch (Exception Ex)
            {
                throw Ex;

            }
            return count;
        }

        /// <summary>
        /// 删除单据明细
        /// </summary>
        /// <param name="sheetID">单号</param>
        /// <returns>是否删除了明细</returns>
        public bool DeleteEntry(string sheetID)
        {
            bool ReturnValue = false;

            try
            {
                string strSQL = " DELETE PromotionCancelEntry WHERE SheetId=@SheetId ";

                // Returns true only when at least one entry row was deleted. A sheet with no
                // entries gives false without an error.
                ReturnValue = (Context.Execute(strSQL, new SqlParameter("@SheetId", (object)sheetID ?? DBNull.Value)) > 0);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return ReturnValue;
        }

        /// <summary>
        /// 获取明细信息By单号,查询全部
        /// </summary>
        public System.Data.IDataReader GetEntryinfoBySheetId(string sheetId)
        {
            IDataReader ReturnValue = null;
            try
            {
                // FlowId numbers the rows 1..n, ordered by ItemId, falling back to the brand id
                // and then the class id when ItemId is null. ItemId is returned right-trimmed.
                string strSQL = @"SELECT row_number() over(order by Isnull(A.ItemId,Isnull(C.Id,D.Id))) as FlowId , RTRIM(A.ItemId) as ItemId
		                                ,A.Barcode
		                                ,B.Name
                                        ,C.Id    AS Brand_Id
		                                ,C.Name	 AS Brand_Name
                                        ,D.Id	 AS Cls_Id
		                                ,D.Name	 AS Cls_Name
                                        FROM PromotionCancelEntry A
				                                LEFT JOIN Item B ON A.ItemId=B.Id
                                                LEFT JOIN ItemBrand C ON A.BrandId=C.Id  
                                                LEFT JOIN ItemCls D ON A.ItemClsId = D.Id      
                                                left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode   
				                                   WHERE A.SheetId=@SheetId ";

                // The reader is handed to the caller, who must read and dispose of it.
                ReturnValue = Context.GetRecordReader(strSQL, new SqlParameter("@SheetId", (object)sheetId ?? DBNull.Value));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ReturnValue;
        }

        /// <summary>
        /// 更新单据当前审核状态和审核人员
        /// 审核确认取消单据，把正式单相关明细的EffectFlag更新
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public virtual bool UpdateApprove(string sheetNo, string userNo)
        {
            bool ReturnValue = false;

            try
            {

                // Approval always stamps the current server time through GetDate() and sets
                // ApproveFlag to '1'.
                string strSQL = @" UPDATE PromotionCancel 
	                                                    SET  ApproveOper=@UserNo
                                                            ,ApproveDate= GetDate() 
                                                            ,ApproveFlag='1'
	                                                        WHERE Id=@SheetNo ";
                ReturnValue = (Context.Execute(strSQL,
                    new SqlParameter("@UserNo", (object)userNo ?? DBNull.Value),
                    new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value)) > 0);
                //取消时间段变为‘取消全时段’，对应销售正式单EffectFlag设为‘0’
                strSQL = @"select CancelTimeFlag from PromotionCancel where Id=@SheetNo";
                // CancelTimeFlag is read in a separate query after the approval update, using the
                // same sheet id.
                string cancelTimeFlag = Context.GetScalar(strSQL, new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value)).ToString();
                // EffectFlag changes run only if the approval update touched a row and
                // CancelTimeFlag is not '1'. Otherwise the promotion's lines stay effective after
                // approval.
                if (ReturnValue && cancelTimeFlag != "1")
                {
                    UpdateEffectFlag(sheetNo);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Reads VoucherId and CancelFlag of the cancel sheet in two separate scalar queries. It
        /// then sets EffectFlag to '0' either on the whole promotion or on selected lines.
        /// </summary>
        private void UpdateEffectFlag(string sheetNo)
        {
            string strSQL = @"select VoucherId from PromotionCancel where Id=@SheetNo";
            string Id = Context.GetScalar(strSQL, new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value)).ToString();
            strSQL = @"select CancelFlag from PromotionCancel where Id=@SheetNo";
            string cancelFlag = Context.GetScalar(strSQL, new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value)).ToString();

            //取消单消审做完标识
            strSQL = "UPDATE PromotionCancel SET UpdateEffectFlag = '1' WHERE Id=@SheetNo";
            // The sheet is marked with UpdateEffectFlag = '1' before the promotion rows are
            // changed.
            Context.Execute(strSQL, new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value));

            // CancelFlag '1' switches off the promotion header and every one of its lines, without
            // consulting the cancel entries.
            if (cancelFlag == "1")
            {
                strSQL = @"Update Promotion set EffectFlag='0' where Id=@Id    
                                                  Update PromotionEntry set EffectFlag='0' where SheetId=@Id 
                                                     ";
                Context.Execute(strSQL, new SqlParameter("@Id", Id));
            }
            else
            {
                // AND binds tighter than OR, so a line matches when its Barcode and its ItemId
                // both appear, or its ItemClsId appears, or its BrandId appears. Barcode and
                // ItemId are checked as separate sets, not as pairs from the same entry. Null and
                // empty values are dropped from each subquery, so blank columns never match.
                strSQL = @"Update PromotionEntry set EffectFlag = '0'
                                                   where SheetId=@Id and(Barcode in (select Barcode from PromotionCancelEntry where SheetId=@SheetNo and Barcode is not null and Barcode <> '' )
                                                                            and ItemId in (select ItemId from PromotionCancelEntry where SheetId=@SheetNo and ItemId is not null and ItemId <> '' )
                                                                         or ItemClsId in (select ItemClsId from PromotionCancelEntry where SheetId=@SheetNo and ItemClsId is not null and ItemClsId <> '' )
                                                                         or BrandId in (select BrandId from PromotionCancelEntry where SheetId=@SheetNo and BrandId is not null and BrandId <> '' )          
                                                    )";
                Context.Execute(strSQL, new SqlParameter("@Id", Id), new SqlParameter("@SheetNo", (object)sheetNo ?? DBNull.Value));

                //返回明细类单据中是否还存在有效的情况
                strSQL = "select count(*) from PromotionEntry where SheetId=@Id and  EffectFlag='1' and Flag='1' ";
                //如果单据的有效行已经不存在了，那么单据本身也置为无效
                if (Convert.ToInt32(Context.GetScalar(strSQL, new SqlParameter("@Id", Id))) == 0)
                {
                    strSQL = @"Update Promotion set EffectFlag='0' where Id=@Id    
                                                     ";
                    Context.Execute(strSQL, new SqlParameter("@Id", Id));
                }
            }
        }

        /// <summary>
        /// 用单据编号判断该单据是否存在
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        public bool IsExistByVoucherId(string voucherId)
        {
            // Counts cancel sheets of every approval and cancel state, so any sheet ever created
            // for the voucher makes this return true.
            string SQL = "SELECT COUNT(*) FROM PromotionCancel where VoucherId = @Id";
            SqlParameter param = new SqlParameter("@Id", voucherId);
            return BaseUtil.VarToInt(Context.GetScalar(SQL, param)) > 0;
        }

        public string GetPromotionCalcelIdByVoucherId(string voucherId)
        {
            // The query has no ORDER BY. If several cancel sheets share the voucher, the Id
            // returned depends on GetScalar's handling of the rows.
            string SQL = "SELECT Id FROM PromotionCancel where VoucherId = @Id";
            SqlParameter param = new SqlParameter("@Id", voucherId);
            return BaseUtil.VarToStr(Context.GetScalar(SQL, param));
        }
    }
}
