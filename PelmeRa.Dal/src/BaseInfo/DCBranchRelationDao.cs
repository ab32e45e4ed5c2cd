/*
 * Maintains the unified identifiers (DCBranchId): which branches sit under each one
 * (DCBranchEntry), which items are assigned to it (DCBranchItemEntry), and the identifiers
 * themselves (DCBranchRelation). A branch list is rebuilt by calling DeleteDCBranchEntry and then
 * AddDCBranchEntry with a ';'-separated string of branch ids. The other methods are existence
 * checks returning bool and lookups returning readers or DataTables.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class DCBranchRelationDao : BaseDao
    {
        /// <summary>
        /// 统一识别码列表
        /// </summary>
        public IDataReader ListForTree3(string where="")
        {
            // The where text is appended after "where 1=1", so it must be empty or begin with "
            // and". Each identifier becomes a node with an empty ParentId and count 0.
            string strSql = @"select distinct t.DCBranchId as Id,b.Name as  Name,'' as ParentId,0 as count  from DCBranchRelation t inner join Branch b on t.DCBranchId=b.Id where 1=1 " + where;
            return this.Context.GetRecordReader(strSql);
        }

        //先删除DCBranchEntry的数据
        public void DeleteDCBranchEntry(string DCBranchId)
        {
            // Run before AddDCBranchEntry so the new branch list replaces the old one instead of
            // adding to it.
            string strSql = @"delete DCBranchEntry where DCBranchId=@DCBranchId;";
            this.Context.Execute(strSql, new SqlParameter("@DCBranchId", DCBranchId ?? ""));
        }
        public void AddDCBranchEntry(string DCBranchId, string BranchId)
        {
            // The whole list is split on ';' inside SQL by Sys_Fn_Split_By_Char, and one row is
            // inserted per SplitContent value, so "B1;B2" adds two rows under the identifier.
            string strSql = @"insert into DCBranchEntry(DCBranchId,BranchId)
                                         select @DCBranchId,SplitContent  from Sys_Fn_Split_By_Char(@BranchId, ';')  ";
            this.Context.Execute(strSql, new SqlParameter("@DCBranchId", DCBranchId ?? ""), new SqlParameter("@BranchId", BranchId ?? ""));
        }

        /// <summary>
        /// 根据统一识别码取相应的门店信息 统一识别码下的分店
        /// </summary>
        /// <param name="DCBranchId"></param>
        public DataTable GetBranchListByDCBranchId(string DCBranchId)
        {
            // The left join keeps entries whose branch has no Branch row, with BranchName null.
            string strSql = @"select t.BranchId,b.Name as BranchName  from DCBranchEntry t left join Branch b on t.BranchId=b.Id where t.DCBranchId=@DCBranchId ";
            return DbUtil.ConvertTable(this.Context.GetRecordReader(strSql, new SqlParameter("@DCBranchId", DCBranchId ?? "")));
        }

        /// <summary>
        /// 根据采购单据取商品在相应门店不存在的商品
        /// </summary>
        /// <param name="SheetId">采购单据ID</param>
        /// <param name="DCBranchId">统一识别码</param>
        public DataTable NotExistDCBranchItemByReceivingNote(string SheetId, string DCBranchId)
        {
            // Full Item rows for receiving-note lines whose item is not yet assigned to the
            // identifier; no distinct is applied, so an item on two lines comes back twice, and
            // lines with no Item row are dropped by the inner join.
            string strSql = @"select Item.*  from ReceivingNoteEntry t inner join Item  on t.ItemId=Item.Id  
                                         where t.SheetId=@SheetId and  t.ItemId  not in (select ItemId from DCBranchItemEntry where DCBranchId=@DCBranchId)";

            return DbUtil.ConvertTable(this.Context.GetRecordReader(strSql, new SqlParameter("@SheetId", SheetId ?? ""), new SqlParameter("@DCBranchId", DCBranchId ?? "")));
        }

        /// <summary>
        /// 判断是否存在统一识别码DCBranchId
        /// </summary>
        /// <param name="DCBranchId">统一识别码</param>
        /// <returns></returns>
        public bool IsExistDCBranchId(string DCBranchId)
        {
            // Checks the identifier in DCBranchRelation, not whether any branch is listed under
            // it.
            string strSql = @"select count(*) from DCBranchRelation a where a.DCBranchId=@DCBranchId";

            if (BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter("@DCBranchId", DCBranchId ?? ""))) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 判断是否存在统一识别码DCBranchId
        /// </summary>
        /// <param name="DCBranchId">统一识别码</param>
        /// <returns></returns>
        public bool IsExistDCBranIdByBranchId(string DCBranchId,string BranchId)
        {
            // True only when this exact branch is listed under this identifier in DCBranchEntry.
            string strSql = @"select count(*) from DCbranchEntry a where a.DCBranchId=@DCBranchId and a.BranchId=@BranchId";

            if (BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter("@DCBranchId", DCBranchId ?? ""), new SqlParameter("@BranchId", BranchId ?? ""))) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 判断商品id是不否已经存在门店对应的识别中
        /// </summary>
        public bool IsExistDCBranchId(string BranchId,string ItemId)
        {
            // True when any identifier containing the branch also lists the item.
            string strSql = @"SELECT Count(1)  FROM DCBranchEntry t inner JOIN DCBranchItemEntry d ON t.DCBranchId=d.DCBranchId  
                              WHERE t.BranchId=@BranchId AND d.ItemId=@ItemId ";

            if (BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter("@BranchId", BranchId ?? ""), new SqlParameter("@ItemId", ItemId ?? ""))) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //根据统一识别码获取对应的商品列表
        public DataTable getAllDCBranIdItemList(string  BranchId="",string DCBranchId="")
        {
            // A filter is added only for an argument that is not "", with quotes doubled before
            // embedding. A null argument is not "", so it filters on an empty id. With both
            // arguments left as "", items of every identifier are returned, repeated once per
            // matching branch row.
            string strSql = string.Format(@"select i.*  from DCBranchEntry t  inner JOIN DCBranchItemEntry d ON t.DCBranchId=d.DCBranchId  
                                                        inner join Item i on d.ItemId=i.Id
                                         where 1=1 ");
            if (BranchId != "")
            {
                strSql = strSql + " and t.BranchId='" + (BranchId ?? "").Replace("'", "''") + "'";
            }
            if (DCBranchId != "")
            {
                strSql = strSql + " and t.DCBranchId='" + (DCBranchId ?? "").Replace("'", "''") + "'";
            }

            return this.Context.GetDataSet(strSql).Tables[0];
        }

        //根据统一识别码获取不存在该门店对应的商品列表
        public DataTable GetAllNotDCBranchIdItemList(string DCBranhcId)
        {
            // Items that belong to at least one identifier but not to the given one; quotes in the
            // id are doubled before it is embedded.
            string strSql = string.Format(@"select i.*  from  Item i 
                                         where i.Id in (select ItemId from DCBranchItemEntry)
                                         and i.Id not in (select ItemId from DCBranchItemEntry where DCBranchId='{0}') ", (DCBranhcId ?? "").Replace("'", "''"));

            return this.Context.GetDataSet(strSql).Tables[0];
        }
    }
}
