/*
 * Reads one item's stock entry for a branch and counts prints of cost price adjustment sheets.
 * Values are spliced into the SQL as quoted literals.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
using PelmeRa.Model;

namespace PelmeRa.Bll.StockManage
{
    public class CostPriceAdjustDao : BaseDao
    {
       /// <summary>
       /// Returns the item's barcode, name, size and unit, plus that branch's stock quantity and
       /// cost price as ActualPrice. The Stock branch condition in WHERE drops items with no stock
       /// row at that branch. An empty result comes back as null rather than an empty table.
       /// </summary>
       public DataTable getItemEntry(string itemId,string branchId)
        {
           string sql = string.Format(@"select a.Id as Id,a.Barcode as Barcode,a.Name as Name,a.Size as Size,a.UnitId as UnitId,rtrim(c.Name) as UnitName,b.StockQty as StockQty,b.CostPrice as ActualPrice 
                                        from Item a  
                                        left join Stock b on b.ItemId = a.Id 
                                        left join Unit c on c.Id = a.UnitId  
                                        where  a.Id ={0}  
                                        and b.BranchId ={1} "
               ,Quote(itemId),Quote(branchId));
              DataTable dbTable = this.Context.GetDataSet(sql).Tables[0];

          if (dbTable.Rows.Count > 0)
          {
              return dbTable;
          }
          return null;
        }


       /// <summary>
       /// 增加打印次数
       /// </summary>
       /// <param name="sheetId"></param>
       /// <returns></returns>
       public int AddPrintCount(string sheetId)
       {
           // The count is incremented in place in SQL, so a NULL PrintCount stays NULL.
           string sql = "update CostPriceAdjust set PrintCount=PrintCount+1 where Id=" + Quote(sheetId) + " ";
           return Context.Execute(sql, null);
       }

       private static string Quote(object value)
       {
           return "'" + Convert.ToString(value).Replace("'", "''") + "'";
       }
    }
}
