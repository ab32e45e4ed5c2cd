/*
 * Reads and maintains the product category tree stored in ItemCls. A child's id begins with its
 * parent's id, and each level adds a fixed number of characters. The tree queries serve UI trees
 * in three ways: the whole tree, one parent's children at a time, or only the paths that lead to a
 * set of matching ids. For an operator without full grant, they are cut down to the categories
 * covered by that operator's OperatorItemClsGrant rows. Readers are returned open to the caller;
 * the other methods turn scalars into int, double, string or bool.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class ItemClsDao : BaseDao
    {
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="key">编号</param>
        public void Delete(string key)
        {
            // Removes only the ItemCls row; DeleteItemCls below also removes the category's
            // scope-template and operator-grant bindings.
            Context.Execute("delete from ItemCls where Id=" + SqlUtil.GetSQLValue( key));
        }

        /// <summary>
        /// 删除商品分类
        /// </summary>
        /// <param name="itemClsId">商品分类Id</param>
        public void DeleteItemCls(string itemClsId)
        {
            //删除商品分类基本信息
            Context.Execute("delete from ItemCls where Id=" + SqlUtil.GetSQLValue(itemClsId));
            //删除商品分类经营范围模版绑定表
            Context.Execute("delete from ItemClsManageScope WHERE ItemClsId=" + SqlUtil.GetSQLValue(itemClsId));
            //删除商品分类绑定操作员关系表
            Context.Execute("delete from OperatorItemClsGrant WHERE ItemClsId=" + SqlUtil.GetSQLValue(itemClsId));
        }

        /// <summary>
        /// 列表
        /// </summary>
        public IDataReader ListForTree(string OperId,string GrantItemClsFlag)
        {
          // The first row of the union is a synthetic root with Id '0' and count 1, so every
          // top-level node has a parent to hang from. Real ids must never be '0'.
          string strSql=@" select '0' Id,'商品类别' Name,'' as ParentId ,(1) as count 
                            union
                            select t.Id,t.Name,";
          // A flag other than "1" means the operator sees only granted categories: those whose id
          // starts with a granted ItemClsId (trailing spaces trimmed), i.e. each granted category
          // and all its descendants. A node whose parent is outside that set is re-parented to
          // '0', so a granted subtree still shows when its ancestors are hidden; e.g. with only
          // "0102" granted, "0102" hangs off '0' and "010201" stays under "0102".
          if (GrantItemClsFlag != "1") //不授权商品分类
          {
              strSql += string.Format(@" case when t.ParentId not in(SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant 
                            inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'
								WHERE OperatorItemClsGrant.OperId={0} ) then '0' else t.ParentId end as ParentId", SqlUtil.GetSQLValue(OperId));

          }   
          else
          {
              // With full grant, nodes whose ParentId is null or empty are attached to the
              // synthetic root '0'.
              strSql +=" case when len(isnull(ParentId,''))=0 then '0' else ParentId end  as ParentId ";
          }
          // count is the number of direct children of each category, taken from the grouped
          // subquery. Leaves get null through the left join.
          strSql+=@"  ,t.count
	                        from (
                                select
                                a.Id,
                                a.Name,                     
                                isnull(a.ParentId,'')as ParentId,
                                b.count from ItemCls a left join
                                (select isnull(ParentId,'') as ParentId,count(ParentId) as count from ItemCls  group by ParentId) b
                                on a.Id=b.ParentId where 1=1  ";
          if (GrantItemClsFlag != "1") //不授权商品分类
          { 
              // Applies the same visibility rule to the rows themselves, so hidden categories are
              // not listed at all.
              strSql += string.Format(@" and a.Id IN (SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'
										WHERE OperatorItemClsGrant.OperId={0} ) ", SqlUtil.GetSQLValue(OperId));
          }
          strSql += ") t";
            return this.Context.GetRecordReader(strSql);
        }

        /// <summary>
        ///  更到条件和父节点取下一级的节点
        /// </summary>
        public IDataReader ListForTreeAsyn(string id,string where)
        {
            // Lists the direct children of one parent for lazy loading. When where is given it
            // must be a parenthesised IN list such as "('010203')". The recursive CTE walks from
            // those ids up through ParentId to the roots and stores every id on the way in
            // #ItemCls; e.g. "010203" yields 010203, 0102 and 01. Asking then for the children of
            // "01" returns only "0102".
            string Sql ="";
            if (!string.IsNullOrEmpty(where))
            {
                Sql = string.Format(@"  ;with ItemClsTree AS
							                (
								                SELECT * from ItemCls where Id in {0}
								                UNION ALL 
								                SELECT ItemCls.* from ItemClsTree
								                JOIN ItemCls on ItemClsTree.ParentId= ItemCls.Id
							                )
							SELECT distinct id into #ItemCls from ItemClsTree ", where);
            }

            string strSql = @" 
                            select
                            a.Id,
                            '['+rtrim(a.Id)+']'+a.Name as Name,
                            isnull(a.ParentId,'')as ParentId,
                            b.count from ItemCls a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from ItemCls  group by ParentId) b
                            on a.Id=b.ParentId where a.ParentId =@ParentId ";
            if (!string.IsNullOrEmpty(Sql))
            {
                // Restricts the children to ids on the paths collected above. The temp table is
                // dropped in the same batch, after the select.
                strSql =Sql + strSql + " and  a.Id in  (  select id From #ItemCls )";
                strSql += " drop table #ItemCls ";
            }
            else
            {
                // Only the unfiltered case is ordered by Id.
                strSql += " order by a.Id ";
            }
            // A null id is sent as an empty string, so the query then matches only rows whose
            // ParentId is stored as ''.
            return this.Context.GetRecordReader(strSql, new SqlParameter("@ParentId", id ?? ""));
        }

        /// <summary>
        ///  更到条件和父节点取全部的节点
        /// </summary>
        public IDataReader ListForTreeAll(string id, string where)
        {
            // Uses the same path filter as ListForTreeAsyn but returns the nodes of every level in
            // one read, without child counts. With no where it returns the whole table; the id
            // argument is not used in the query.
            string Sql = "";
            if (!string.IsNullOrEmpty(where))
            {
                Sql = string.Format(@"  ;with ItemClsTree AS
							                (
								                SELECT * from ItemCls where Id in {0}
								                UNION ALL 
								                SELECT ItemCls.* from ItemClsTree
								                JOIN ItemCls on ItemClsTree.ParentId= ItemCls.Id
							                )
							SELECT distinct id into #ItemCls from ItemClsTree ", where);
            }

            string strSql = string.Format(@" 
                            select
                            a.Id,
                            '['+rtrim(a.Id)+']'+a.Name as Name,
                            isnull(a.ParentId,'')as ParentId
                             from ItemCls a");
            if (!string.IsNullOrEmpty(Sql))
            {
                strSql = Sql + strSql + " where  a.Id in  (  select id From #ItemCls )";
                strSql += " drop table #ItemCls ";
            }
            return this.Context.GetRecordReader(strSql);
        }

       
        /// <summary>
        /// 获取全部的商品分类ID
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllIds()
        {
            string strSql = @" select Id from ItemCls";
            return this.Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 查询商品类别统计
        /// </summary>
        /// <returns></returns>
        public IDataReader GetItemClsStat()
        {
            // For each category, gives the number of items placed directly in it and its parent's
            // name, which is '' for top-level categories.
            string strSql = @"select ic.Name,(select count(1) from item i where i.ItemClsId=ic.Id) ItemsCount,isnull((select name from ItemCls ic2 where ic2.id=ic.ParentId),'') ParentItemClsName from ItemCls ic";
            return this.Context.GetRecordReader(strSql);
        }
        public IDataReader GetItemClsId(string ItemClsId)
        {
            string strSql = @"select *  from dbo.Bi_Fn_Get_SireIdCls(" + SqlUtil.GetSQLValue(ItemClsId) + ")";
            return this.Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 获取商品分类的级数
        /// </summary>
        public int GetItemClsLevelById(string id)
        {
            // Reads the stored Level column rather than deriving it from the id length.
            string strSql = @" select Level from ItemCls where Id= @Id";
            return BaseUtil.VarToInt(this.Context.GetScalar(strSql, new SqlParameter("@Id", id ?? "")));
        }

        public IDataReader GetAllItemCls()
        {
            IDataReader reader = null;
            try
            {
                string strSql = @" SELECT Id,Name,ParentId,[Level]  FROM ItemCls  ";
                reader = this.Context.GetRecordReader(strSql);
            }
            catch (Exception e)
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// Returns a row only when the category is on a line of the given promotion sheet whose
        /// EffectFlag is '1', so callers can test for existence by reading.
        /// </summary>
        public IDataReader GetItemClsIdByPrId(string id, string itemclsid)
        {
            string strSql = @"select ItemClsId from PromotionEntry where SheetId=@SheetId and ItemClsId=@ItemClsId and EffectFlag='1' ";
            return Context.GetRecordReader(strSql, new SqlParameter("@SheetId", id ?? ""), new SqlParameter("@ItemClsId", itemclsid ?? ""));
        }

        /// <summary>
        /// Builds the next child id under a parent. With no child yet, it returns the parent
        /// followed by "1" padded to levelLength; e.g. parent "01" and length 2 give "0101".
        /// Max(Id) is a string maximum, which equals the numeric one because siblings share one
        /// length.
        /// </summary>
        public string GetMaxId(string ParentRegionNo, int levelLength)
        {
            string strSql = 
                    @" select Max(Id) 
                                            from ItemCls
                                           where ParentId=@ParentId 
                                       ";
            string sMaxNo = BaseUtil.VarToStr(Context.GetScalar(strSql, new SqlParameter("@ParentId", ParentRegionNo ?? "")));

            if (String.IsNullOrEmpty(sMaxNo)) //没有记录的第一个节点
            {
                string firstNo = "1";
                return ParentRegionNo + firstNo.PadLeft(levelLength, '0');
            }

            try
            {
                // Increments numerically and pads back to the old width; e.g. "0109" → 110 →
                // "0110". If the width grows ("9999" → "10000"), null is returned, meaning the
                // level is full. Null is also returned when the conversion throws.
                string newMaxNo = (BaseUtil.VarToInt(sMaxNo) + 1).ToString().PadLeft(sMaxNo.Length, '0');
                if (sMaxNo.Length != newMaxNo.Length)
                    return null;
                return newMaxNo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取需要重新生成的商品分类列表
        /// </summary>
        /// <returns></returns>
        public IDataReader GetParentItemCls(string Id)
        {
            // Returns the row only when its level, computed as id length divided by the per-level
            // length setting, is below the configured number of levels, i.e. the category may
            // still take children. With settings 2 and 3, "0102" (level 2) is returned and
            // "010203" (level 3) is not.
            string strSql = @" select * from ItemCls where Id=@Id and LEN(Id)/
                    (SELECT Value FROM dbo.SysSetting where id='Base_ItemCls_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting where id='Base_ItemCls_Levels')";
            return Context.GetRecordReader(strSql, new SqlParameter("@Id", Id ?? ""));
        }

        public bool UpdatePosSale(string ItemClsId,string PosSale,string StockNegative,string posKitchenPrint,string posEnquiryFlag)
        {
            string strSql = @"Update ItemCls set PosSale = @PosSale,StockNegative = @StockNegative,PosKitchenPrint = @PosKitchenPrint,EnquiryFlag = @EnquiryFlag where ParentId like @ItemClsId + '%' 
                                        select @@ROWCOUNT";
            return BaseUtil.VarToInt(Context.GetScalar(strSql,
                new SqlParameter("@PosSale", PosSale ?? ""),
                new SqlParameter("@ItemClsId", ItemClsId ?? ""),
                new SqlParameter("@StockNegative", StockNegative ?? ""),
                new SqlParameter("@PosKitchenPrint", posKitchenPrint ?? ""),
                new SqlParameter("@EnquiryFlag", posEnquiryFlag ?? ""))) > 0;
        }
        /// <summary>
        /// 根据VIP分类取相应的折扣，有一个折扣针对的是所有类别，所以按类别降序排列第一个就是要取的折扣
        /// </summary>
        public double GetVipDiscount(string VipClsId, string ItemId)
        {
            // Finds the discount type only for a VipCls row with VipClsCardFlag '0',
            // PreferentialFlag '1' and PreferentialType '1'. Type '1' matches discount rows
            // against the ids returned by Bi_Fn_Get_SireIdCls for the item's category and takes
            // the greatest ClsOrBrandId. Type '2' matches the item's brand exactly. For any other
            // type, no select runs.
            string strSql= @"declare @DiscountType char(1),
@ItemClsId varchar(20),
@ItemBrandId varchar(20)
select @DiscountType=DiscountType from VipCls where VipClsCardFlag='0' and PreferentialFlag='1' and PreferentialType='1' and Id=@VipClsId
select @ItemClsId=ItemClsId,@ItemBrandId=ItemBrandId from Item where  Id=@ItemId
if(@DiscountType='1')
	select top 1 Discount from VipClsDiscount where VipClsId=@VipClsId and ClsOrBrandId in (select id  from dbo.Bi_Fn_Get_SireIdCls(@ItemClsId))  order by ClsOrBrandId desc
if(@DiscountType='2')
	select top 1 Discount from VipClsDiscount where VipClsId=@VipClsId and ClsOrBrandId=@ItemBrandId";
            return BaseUtil.VarToFloat(Context.GetScalar(strSql, new SqlParameter("@VipClsId", VipClsId ?? ""), new SqlParameter("@ItemId", ItemId ?? "")));
        }
        /// <summary>
        /// 将授权后的商品分类显示给授权标记为全授权的操作员
        /// </summary>
        /// <param name="ItemClsId"></param>
        /// <returns></returns>
        public bool InsertOperatorGrantItemCls(string ItemClsId)
        {

            // Adds the category for each operator with GrantItemClsFlag 1 who already has at least
            // one grant row. Operators without grant rows are skipped, and the result is true when
            // any row was inserted.
            string strSql = @"insert into OperatorItemClsGrant (OperId,ItemClsId) select id ,@ItemClsId  from Operator where GrantItemClsFlag=1  and exists(select 1 from OperatorItemClsGrant where OperId=Operator.id) select @@ROWCOUNT";
            return BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter("@ItemClsId", ItemClsId ?? ""))) > 0;
        }


        /// <summary>
        /// Ids is placed verbatim inside IN (...), so callers pass a comma-separated list of quoted
        /// ids such as "'01','02'".
        /// </summary>
        public IDataReader GetItemClsByIds(string Ids)
        {
            string strSql = string.Format(@"SELECT Id,Name from ItemCls where Id in ({0})  ", Ids);
             return Context.GetRecordReader(strSql);
        }

    }
}
