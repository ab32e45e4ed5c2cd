/*
 * Stores recommended items in ItemCommend with their pictures, and records in itemviewstatus which
 * operator has viewed which item. The listing methods return open readers over on-shelf
 * recommendations. View rows are used to put unviewed items first or to filter viewed items out.
 * Deleting a recommendation removes its ItemPictures rows before its ItemCommend row, and a
 * trivial query serves as a database reachability probe.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class ItemCommendDao : BaseDao
    {
        public void InsertItemCommend(string ItemId,object fileFullPathName,string ContentDetail)
        {
            string strSql="";
                strSql = "INSERT INTO ItemCommend (ItemId,PicNames,ContentDetail) VALUES ("
                    + SqlUtil.GetSQLValue(ItemId) + "," +
                    SqlUtil.GetSQLValue(fileFullPathName)+ ","
                    + SqlUtil.GetSQLValue(ContentDetail) + ")";
                Context.Execute(strSql);
        }
        public string LoadImage(string pic_id)
        {
            // The argument is matched against ItemId, and the first column of the first row is
            // returned as a string through VarToStr.
            string msql = "select ItemPicture from ItemPictures where ItemId=@ItemId ";
            SqlParameter[] parm = new SqlParameter[]
                {
                    new SqlParameter("@ItemId", SqlDbType.NVarChar)
                };
            parm[0].Value = pic_id ?? string.Empty;
            return BaseUtil.VarToStr(Context.GetScalar(msql, parm));
        }
        /// <summary>
        /// 用於主頁中的藍牌區新品促銷顯示。
        /// </summary>
        /// <returns></returns>
        public IDataReader GetNewItemswork(string UserID)
        {
            try
            {
                // The INNER JOIN drops recommendations whose Item row is missing. The OperId test
                // sits in the ON clause so unviewed items survive with a null FlowId. The CASE
                // sorts those as '0' before viewed ones as '1', then by Item.Id, so if A is viewed
                // and B is not, B comes first.
                string strSql = @"SELECT  Item.Id
                                      ,Item.Name
                                      ,I_s.FlowId FROM ItemCommend I_c
	                                    INNER JOIN Item ON Item.Id=I_c.ItemId
	                                    LEFT JOIN itemviewstatus I_s ON I_c.ItemId=I_s.ItemId AND I_s.OperId=@UserID
	                                        WHERE OnShelfFlag='1'
	                                        ORDER BY (CASE WHEN I_s.FlowId IS NULL  THEN '0' ELSE '1' END ) ,Item.Id";//显示没有查看过的商品
                SqlParameter[] parm = new SqlParameter[]
                    {
                        new SqlParameter("@UserID",SqlDbType.NVarChar)
                    };
                parm[0].Value = UserID;
                return Context.GetRecordReader(strSql, parm);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        public IDataReader GetNewItems()
        {
            // Starting from ItemCommend with left joins returns a recommendation even when its
            // Item, category, brand or unit is missing, with those columns null. OnShelfFlag is
            // read from ItemCommend, not Item.
            string strSql = @"select b.Id as Id,b.Name Name,b.Barcode Barcode,c.Name ItemclsName,
                        d.Name ItemBrandName,f.Name UnitName,b.Size Size,
                        b.RetailPrice RetailPrice from ItemCommend a 
                            left join Item b on a.ItemId=b.Id 
                            left join ItemCls c on c.Id =b.ItemClsId
                            left join ItemBrand d on d.Id=b.ItemBrandId
                            left join Unit f on f.Id=b.UnitId
                           where a.OnShelfFlag='1'";
            return Context.GetRecordReader(strSql);
        }
        /// <summary>
        /// 获取未被当前操作员浏览过的商品
        /// </summary>
        /// <param name="operId">操作员ID：inoperator.OperId</param>
        /// <returns></returns>
        public IDataReader GetNotVisitedItemCommends(string operId)
        {
            // Same columns as GetNewItems, minus any item that has a view row for this operator.
            string strSql = @"select b.Id as Id,b.Name Name,b.Barcode Barcode,c.Name ItemclsName,
                        d.Name ItemBrandName,f.Name UnitName,b.Size Size,
                        b.RetailPrice RetailPrice from ItemCommend a 
                            left join Item b on a.ItemId=b.Id 
                            left join ItemCls c on c.Id =b.ItemClsId
                            left join ItemBrand d on d.Id=b.ItemBrandId
                            left join Unit f on f.Id=b.UnitId
                           where a.OnShelfFlag='1' 
                        and b.id not in (select itemid from ItemViewStatus where  operid="+SqlUtil.GetSQLValue(operId)+")";
            return Context.GetRecordReader(strSql);
        }
        public void DeleteItemCommend(string ItemId)
        {
            // Pictures are removed first, then the recommendation, as two separate statements.
            string delsql2 = "delete from ItemPictures where ItemId=" + SqlUtil.GetSQLValue(ItemId);
            Context.Execute(delsql2);
            string delsql1= "delete from ItemCommend where ItemId=" + SqlUtil.GetSQLValue(ItemId);
            Context.Execute(delsql1);
        }
        /// <summary>
        /// 变更查看状态
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="operId"></param>
        public void AddItemViewStatus(string itemId,string operId)
        {
            // The existence check keeps one row per item and operator pair, so repeated calls add
            // nothing. operDate takes the database server's time.
            string strSql = @"if not exists(select 1 from itemviewstatus where itemid="+SqlUtil.GetSQLValue(itemId)+
                                      " and operid="+SqlUtil.GetSQLValue(operId)+")"+
                                      " insert into Itemviewstatus(itemid,operid,operDate) values("+
                                      SqlUtil.GetSQLValue(itemId)+","+SqlUtil.GetSQLValue(operId)+",getdate())";
            Context.Execute(strSql);
        }
        public void DeleteItemViewStatus(string itemId)
        {
            // Clears the view rows of every operator, so the item counts as unviewed again in both
            // listing queries.
            string strSql = @"DELETE FROM itemviewstatus WHERE ItemId="+SqlUtil.GetSQLValue(itemId);
            Context.Execute(strSql);
        }
        public bool IsExistsItemCommend(string itemId)
        {
            bool result = false;
            string sqlstr="SELECT ItemId FROM dbo.ItemCommend WHERE ItemId="+SqlUtil.GetSQLValue(itemId);
            IDataReader rd = Context.GetRecordReader(sqlstr);
            // Any returned row sets the result, and the reader is closed only if it is still open.
            while (rd.Read())
            {
                result = true;
            }
            if (!rd.IsClosed)
            {
                rd.Close();
                rd.Dispose();
            }
            return result;
        }


        public int SqlServierIsCanUse()
        {
            // Returns 1 when the statement runs against the database.
            string sql = " select 1 ";
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
    }
   
}
