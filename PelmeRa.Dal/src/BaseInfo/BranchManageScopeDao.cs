/*
 * Reads and maintains the links between items and store management scopes, which are
 * BranchManageScopeEntry rows pairing a ScopeId with an ItemId. It also finds stores in a scope
 * that hold stock of an item. Write paths either replace an item's whole scope set (delete, then
 * insert each scope), add one pair after an existence check, or rebuild a scope's combo-component
 * rows, and CheckBranchManageScopeRepeat thins out duplicate pairs. Readers hand back open
 * IDataReader objects or scalars from the shared Context. Null parameters are bound as empty
 * strings throughout.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using System.Collections.Generic;
using LogConfig;

namespace PelmeRa.Dal.BaseInfo
{
    public class BranchManageScopeDao:LanteTec.Dal.BaseDao
    {
        /// <summary>
        /// 根据商品ID获取有库存的门店经营范围的门店ID
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <param name="manageScope">经营范围</param>
        /// <returns>商品ID，门店ID</returns>
        public IDataReader SelectItemDetailById(string itemId, string manageScope)
        {
            // The subquery keeps only branches whose ManageScope is non-empty and equal to the
            // given scope, and only stock rows with StockQty above zero count, so a store holding
            // zero or negative stock of the item is left out.
            string sqlstr = @" select ItemId,BranchId from Stock " +
                     " where BranchId in (select Id from Branch where len(ManageScope)>0 and ManageScope is not null and ManageScope=@ManageScope) and StockQty>0 and ItemId=@ItemId ";
            return Context.GetRecordReader(sqlstr, new SqlParameter("@ManageScope", manageScope ?? ""), new SqlParameter("@ItemId", itemId ?? ""));
        }
        /// <summary>
        /// 审核门店/采购订单商品经营范围模板
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <param name="manageScopeStr">门店所作的经营范围模板数组</param>
        public void CheckManageScopeAndInsert(string itemId, List<string> manageScopeStr)
        {
            // All existing rows for the item are deleted before the inserts, so the list fully
            // replaces the item's scopes and an empty list leaves the item with none.
            string Strs = " delete BranchManageScopeEntry where ItemId=" + SqlUtil.GetSQLValue(itemId);
            Context.Execute(Strs);
            LogHelper.SetDebugLogAsync(string.Format("修改商品id:{0},经营模版：{1}",itemId, string.Join(",", manageScopeStr)));
            // One row per list entry with no duplicate check, so a scope repeated in the list
            // produces repeated pairs.
            foreach (var item in manageScopeStr)
            {
                // No column list is given, so the two values fill the table's columns in their
                // declared order.
                string Str = " insert into BranchManageScopeEntry values (@ScopeId,@ItemId)";
                Context.Execute(Str, new SqlParameter("@ScopeId", item ?? ""), new SqlParameter("@ItemId", itemId ?? ""));
            }

        }

        /// <summary>
        /// 删除商品的所有经营范围模版
        /// </summary>
        /// <param name="itemId">商品ID</param>
        public void DeleteAllManageScopeByItemId(string itemId)
        {
            string Strs = " delete BranchManageScopeEntry where ItemId=" + SqlUtil.GetSQLValue(itemId);
            Context.Execute(Strs);
            LogHelper.SetDebugLogAsync(string.Format("删除商品所对应的全部经验范围模版,商品Id:{0}", itemId));
        }
        /// <summary>
        /// 添加商品经营范围
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <param name="manageScope">经营范围</param>
        public void InsertManageScope(string itemId, string manageScope)
        {
            // Skips the insert when the pair already exists; the check and the insert run as
            // separate statements.
            if (!IsExistItemAndScopeId(itemId, manageScope))
            {
                string Str = " insert into BranchManageScopeEntry(ScopeId,ItemId) values (@ScopeId,@ItemId)";
                Context.Execute(Str, new SqlParameter("@ScopeId", manageScope ?? ""), new SqlParameter("@ItemId", itemId ?? ""));
            }
        }
        /// <summary>
        /// 根据商品id查询出所有的经营范围
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <returns></returns>
        public IDataReader GetScopeByItem(string itemId)
        {
            // The left join keeps entries whose ScopeId has no BranchManageScope row (Name comes
            // back null), and grouping collapses duplicate pairs so each scope is listed once.
            string sqlstr ="select ScopeId as Id,Name as Name from BranchManageScopeEntry b left join BranchManageScope a on b.ScopeId=a.Id where ItemId =@ItemId group by ScopeId,Name";
              
            return Context.GetRecordReader(sqlstr, new SqlParameter("@ItemId", itemId ?? ""));
        }
        /// <summary>
        /// 根据商品经营范围id查询具有此经营范围的商品
        /// </summary>
        /// <param name="scopeId">经营范围ID</param>
        /// <returns></returns>
        public IDataReader GetItemByScope(string scopeId)
        {
            // Returns raw entry rows including FlowId, so duplicate pairs appear as separate rows
            // here.
            string sqlstr = "select FlowId,ItemId,ScopeId from BranchManageScopeEntry where ScopeId=@ScopeId";
            return Context.GetRecordReader(sqlstr, new SqlParameter("@ScopeId", scopeId ?? ""));
        }
        /// <summary>
        /// 根据ItemId和ScopId查询是否存在重复记录
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <returns></returns>
        public bool IsExistItemAndScopeId(string itemId,string ScopeId)
        {
            string sqlstr = "select 1 as Name from BranchManageScopeEntry where ItemId =@ItemId and ScopeId=@ScopeId";
            // A matching row yields 1; any non-zero converted value is reported as existing.
            return BaseUtil.VarToInt(Context.GetScalar(sqlstr, new SqlParameter("@ItemId", itemId ?? ""), new SqlParameter("@ScopeId", ScopeId ?? ""))) == 0 ? false : true;
        }
        /// <summary>
        /// 处理组合菜新建时的门店经营范围问题
        /// </summary>
        /// <param name="ScopeId">经营范围的Id</param>
        public void CombineSXInsert(string ScopeId)
        {
            // First removes from this scope every item that is a component of any combo with
            // CombineSplitFlag '2', even one whose combo is not in the scope. Then, if the scope
            // holds such a combo parent, it inserts that combo's components back. Example: scope S
            // holds combo P (components X, Y) plus an old X row; X is deleted, then X and Y are
            // inserted once each thanks to distinct.
            string sqlstr = @" 
                            delete from BranchManageScopeEntry 
	                              where ScopeId = @ScopeId
	                                and ItemId in (
							            select b.ItemId 
							              from ItemCombine a 
					                 left join ItemCombineEntry b on a.ParentItemId = b.CombineId
					                     where a.CombineSplitFlag = '2' );
                            if exists(select 1 
                                        from BranchManageScopeEntry	a
                                   left join ItemCombine b on a.ItemId = b.ParentItemId and b.CombineSplitFlag = '2'
                                       where a.ScopeId = @ScopeId and b.Id is not null)
                            begin
                               insert into BranchManageScopeEntry(ScopeId,ItemId)
                                    select distinct @ScopeId as ScopeId, c.ItemId 
                                      from BranchManageScopeEntry	a
                                 left join ItemCombine b on a.ItemId = b.ParentItemId and b.CombineSplitFlag = '2'
                                 left join ItemCombineEntry c on b.ParentItemId = c.CombineId
                                   where a.ScopeId = @ScopeId and b.Id is not null 
                            end
                          ";
            Context.Execute(sqlstr, new SqlParameter("@ScopeId", ScopeId ?? ""));
        }
        /// <summary>
        /// 查询商品分类所对应的经营场景Ids
        /// </summary>
        /// <param name="ItemClsId">商品分类Id</param>
        /// <returns>经营场景Ids</returns>
        public string SelectBranchManageScopeIdsByItemCls(string ItemClsId)
        {
            // FOR XML PATH joins the class's ScopeIds in FlowId order with a trailing ';', and
            // LEFT cuts the last character: rows 'A' and 'B' give 'A;B;', then 'A;B'. A class with
            // no rows produces no row, so the scalar is empty before conversion.
            string sqlstr = @" SELECT  LEFT(ScopeId, LEN(ScopeId) - 1) AS ScopeId
            FROM ( 
	            SELECT  
	            ( 
		            SELECT  RTRIM(ScopeId)  + ';' FROM ItemClsManageScope WHERE ItemClsId = A.ItemClsId ORDER BY  FlowId FOR XML PATH('')
	            ) AS ScopeId
	            FROM ItemClsManageScope A where ItemClsId=@ItemClsId  GROUP BY  ItemClsId 
            ) B ";
            return BaseUtil.VarToStr(Context.GetScalar(sqlstr, new SqlParameter("@ItemClsId", ItemClsId ?? "")));
        }
        /// <summary>
        /// 删除重复的门店经营范围明细
        /// </summary>
        public void CheckBranchManageScopeRepeat()
        {
            // Each run deletes only the highest-FlowId row of every (ScopeId, ItemId) pair that
            // occurs more than once; a pair stored three times still has two rows after one call.
            string sqlstr = @"delete from BranchManageScopeEntry
                    where FlowId in
                    (select MAX(FlowId) from BranchManageScopeEntry
                    group by ScopeId,ItemId
                    having COUNT(*) > 1 )
                    ";
            Context.Execute(sqlstr);
        }
    }
}
